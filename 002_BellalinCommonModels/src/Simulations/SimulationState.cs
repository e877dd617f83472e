namespace Bellalin.Common.Models.Simulations
{
    /// <summary>
    /// Where a simulation is in a match
    /// </summary>
    public enum SimulationState
    {
        Configuring,
        WaitingToJoin,
        WaitingForPlayer,
        WaitingToStart,
        WaitingForData,
        PreBegin,
        Playing,
        Cruising,
        Paused,
        Respawning,
        PreEnd,
        Defeated,
        GameOverScreen,
        WaitingToLeave,
        WaitingToBeRemoved
    }
}
