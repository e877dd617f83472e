using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.Games.Modes.Puzzle
{
    /// <summary>
    /// Finds puzzles by id and reads them from the puzzle files
    /// </summary>
    public interface IPuzzleModeFactory
    {
        /// <summary>
        /// Gets whether every index map has been read
        /// </summary>
        bool IsReady { get; }

        /// <summary>
        /// Reads the index map of a puzzle format
        /// </summary>
        void AddPuzzleIndexMaps(PuzzleFormat puzzleFormat, byte[] bytes);

        /// <summary>
        /// Finishes setting up once every index map has been read
        /// </summary>
        void InitializePlayedPuzzlesCache();

        /// <summary>
        /// Reads the puzzle at an offset of a puzzle file
        /// </summary>
        void LoadPuzzleFromBinaryData(int bitOffset, byte[] bytes, int? rubberBandingRemovals, out PuzzleData outData);

        /// <summary>
        /// Picks the id of the next puzzle to play
        /// </summary>
        int GetNextPuzzleID(IRandomHelper random, PuzzleSettings puzzleSettings, ConfigurationModifierSettings configurationModifierSettings);

        /// <summary>
        /// Gets the puzzle the settings name
        /// </summary>
        PuzzleData GetPuzzle(PuzzleSettings puzzleSettings, ConfigurationModifierSettings configurationModifierSettings);

        /// <summary>
        /// Starts reading the file of the puzzle the settings name
        /// </summary>
        void PreloadPuzzle(PuzzleSettings puzzleSettings, ConfigurationModifierSettings configurationModifierSettings);

        /// <summary>
        /// Drops the puzzles read so far
        /// </summary>
        void CleanCache();
    }
}
