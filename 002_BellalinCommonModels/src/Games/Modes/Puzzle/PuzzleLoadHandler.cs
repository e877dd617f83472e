namespace Bellalin.Common.Models.Games.Modes.Puzzle
{
    /// <summary>
    /// Reads the puzzle at an offset of a puzzle file, through the factory's parser
    /// </summary>
    public delegate void PuzzleLoadHandler(IPuzzleModeFactory puzzleModeFactory, int fileIndex, int bitOffset, int? rubberBandingRemovals, out PuzzleData outData);
}
