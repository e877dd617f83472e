namespace Bellalin.Common.Models.PuzzleMode
{
    /// <summary>
    /// What an avatar on the story map is doing
    /// </summary>
    public enum OverworldState
    {
        Idle,
        MovingAround,
        ChangingLevel,
        ChangingAvatar,
        StartLevel,
        Hopping,
        Bumping,
        WaitAndMoveToNextLevel
    }
}
