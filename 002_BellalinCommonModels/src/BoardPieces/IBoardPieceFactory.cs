using System.Collections.Generic;
using Bellalin.Common.Models.Boards;
using Bellalin.Common.Models.Games.Modes.Puzzle;
using Bellalin.Common.Models.Settings;

namespace Bellalin.Common.Models.BoardPieces
{
    /// <summary>
    /// Makes the ship and the blocks of a board
    /// </summary>
    public interface IBoardPieceFactory
    {
        /// <summary>
        /// Makes the ship
        /// </summary>
        IShip CreateShip(IBoard board, int column, int row, int characterIndex, bool isThumbnail);

        /// <summary>
        /// Makes a row of random blocks, one per column
        /// </summary>
        List<IBoardPiece> CreateRow(IBoard board, int numberOfColumns, int rowsAdded, int row, bool isThumbnail, RubberBandingType rubberBanding);

        /// <summary>
        /// Lays out a random starting board: per column, the block of each row, top row first
        /// </summary>
        List<BlockType?>[] CreateStartingBoard(int numberOfColumns, int numberOfColors, int numberOfRows);

        /// <summary>
        /// Lays out a puzzle's starting board, and gives the columns of the solution's shots
        /// </summary>
        List<BlockType?>[] CreateStartingBoardFromPuzzleData(PuzzleData puzzleData, int startingNumberOfRows, ref int[] targetedIndicies);

        /// <summary>
        /// Makes the next row of an endless puzzle, one block (or null) per column; a row of shot
        /// blockers divides two puzzles
        /// </summary>
        List<BlockType?> CreateNextPuzzleSegment(IPuzzleModeFactory puzzleModeFactory, PuzzleSettings puzzleSettings, ConfigurationModifierSettings configurationModifierSettings, int numberOfColumns, bool lastSegment, bool willContinueFurtherBeyondThis, ref byte blockTypeCollisionMask);

        /// <summary>
        /// Gets whether rows of the current puzzle are still waiting to be added
        /// </summary>
        bool ContainsPendingPuzzleRows();

        /// <summary>
        /// Starts a new random board, or repeats the last one
        /// </summary>
        void NewBoard(bool repeatRound);
    }
}
