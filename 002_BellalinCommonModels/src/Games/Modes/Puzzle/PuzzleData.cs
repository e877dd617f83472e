using System.Collections.Generic;
using Bellalin.Common.Models.BoardPieces;

namespace Bellalin.Common.Models.Games.Modes.Puzzle
{
    /// <summary>
    /// One puzzle as read from a puzzle file (see <see cref="PuzzleModeFactory"/> for the format)
    /// </summary>
    public struct PuzzleData
    {
        /// <summary>
        /// Gets or sets the id of the puzzle
        /// </summary>
        public int PuzzleId { get; set; }

        /// <summary>
        /// Gets or sets the blocks of each column, index 0 being the top row; null is an empty cell
        /// </summary>
        public List<BlockType?>[] Columns { get; set; }

        /// <summary>
        /// Gets or sets, per column, whether an even floating blocker starts there
        /// </summary>
        public bool[] FloatingBlockersEven { get; set; }

        /// <summary>
        /// Gets or sets, per column, whether an odd floating blocker starts there
        /// </summary>
        public bool[] FloatingBlockersOdd { get; set; }

        /// <summary>
        /// Gets or sets the columns of the solution's shots, in order
        /// </summary>
        public int[] TargetedIndices { get; set; }

        /// <summary>
        /// Gets or sets how many of the solution's shots are taken for the player before play, or null for the board's own choice
        /// </summary>
        public int? RubberBandingRemovals { get; set; }

        /// <summary>
        /// Gets the number of rows of the tallest column
        /// </summary>
        public int NumberOfRows
        {
            get
            {
                int rows = 0;
                if (Columns != null)
                {
                    for (int i = 0; i < Columns.Length; i++)
                    {
                        if (Columns[i].Count > rows)
                            rows = Columns[i].Count;
                    }
                }

                return rows;
            }
        }

        /// <summary>
        /// Gets whether any floating blocker starts on the board
        /// </summary>
        public bool HasFloatingBlocker()
        {
            for (int i = 0; FloatingBlockersEven != null && i < FloatingBlockersEven.Length; i++)
            {
                if (FloatingBlockersEven[i])
                    return true;
            }

            for (int i = 0; FloatingBlockersOdd != null && i < FloatingBlockersOdd.Length; i++)
            {
                if (FloatingBlockersOdd[i])
                    return true;
            }

            return false;
        }
    }
}
