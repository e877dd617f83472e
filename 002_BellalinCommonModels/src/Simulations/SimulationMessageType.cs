namespace Bellalin.Common.Models.Simulations
{
    /// <summary>
    /// Kinds of message shown over a simulation
    /// </summary>
    public enum SimulationMessageType
    {
        ResetPuzzle,
        DropOut,
        PickUpAndPlay,
        WaitForRound,
        InfinipuzzleSegment,
        ChallengeCompleted,
        PersonalBest,
        ModifierNotification
    }
}
