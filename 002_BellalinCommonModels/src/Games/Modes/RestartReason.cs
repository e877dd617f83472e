namespace Bellalin.Common.Models.Games.Modes
{
    /// <summary>
    /// Why a simulation is stopped before it starts again.
    /// </summary>
    public enum RestartReason
    {
        Restarting,
        GameLost,
        PlayerDropped,
        PuzzleReset
    }
}
