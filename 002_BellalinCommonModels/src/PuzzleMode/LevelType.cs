namespace Bellalin.Common.Models.PuzzleMode
{
    /// <summary>
    /// Kinds of level on the story map
    /// </summary>
    public enum LevelType
    {
        Standard,
        BossBattle,
        PracticePuzzle,
        InfinipuzzleThreeSegment,
        InfinipuzzleFourSegment,
        InfinipuzzleTwelveSegments,
        AVA
    }
}
