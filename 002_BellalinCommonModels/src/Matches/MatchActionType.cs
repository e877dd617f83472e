namespace Bellalin.Common.Models.Matches
{
    /// <summary>
    /// What a match action does. SwapSimulations and SwapSimulationsLeft are also the requests a
    /// client sends to the host to move its player right or left in the lobby; the host answers
    /// with SwapSimulations carrying the target slot.
    /// </summary>
    public enum MatchActionType
    {
        AddRow,
        AddPuzzleSegment,
        BonusCheckpoint,
        Defeat,
        DefeatAll,
        GameState,
        HasData,
        ShowSimulation,
        SwapSimulations,
        SwapSimulationsLeft
    }
}
