namespace Bellalin.Common.Models.Boards
{
    using Bellalin.Common.Models.BoardPieces;

    /// <summary>
    /// Keeps track of where the row shifting row should be on the board and how it should shift the board.
    /// </summary>
    public class RowShiftManager
    {
        private IBoard board;

        /// <summary>
        /// Initializes a new instance of the <see cref="RowShiftManager"/> class.
        /// </summary>
        /// <param name="board">The board for which the row shift is occuring.</param>
        /// <param name="rowShiftIndex">The standard row shift index.</param>
        public RowShiftManager(IBoard board, int rowShiftIndex)
        {
            StandardRowShiftIndex = rowShiftIndex;
            RowShiftingIndex = -1;
            this.board = board;
        }

        /// <summary>
        /// Gets or sets the index at which puzzle pieces should be removed when they're between segments.
        /// </summary>
        public static int StandardRowShiftIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the index of the row whose blocks get inserted into the next column.
        /// </summary>
        public int RowShiftingIndex
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Y position of the row shift guide.
        /// </summary>
        /// <returns>Returns the Y position of the row shift guide.</returns>
        public float GetRowShiftGuideYPosition()
        {
            IBlock largestYPositionBlock = null;
            int largestYPosition = -1;
            // Scans each column from the top down, stopping at a segment divider, and keeps the
            // highest row-shifting piece found.
            for (int i = 0; i < this.board.Columns.Length; i++)
            {
                for (int j = this.board.Columns[i].Count - 1; j >= 0; j--)
                {
                    // Every slot is dereferenced, so this assumes no null blocks in the columns.
                    if (this.board.Columns[i][j].IsPuzzleSegmentDivider)
                    {
                        break;
                    }

                    if (this.board.Columns[i][j].RowShiftingType == RowShiftingType.RowShiftingPiece)
                    {
                        if (j > largestYPosition)
                        {
                            largestYPosition = j;
                            largestYPositionBlock = this.board.Columns[i][j];
                        }

                        break;
                    }
                }
            }

            if (largestYPositionBlock == null)
            {
                // With no row-shifting piece above a divider, the guide sits at Y 0.
                return 0f;
            }

            return largestYPositionBlock.Y;
        }

        /// <summary>
        /// Shifts the given blocks based off their row shifting type.
        /// </summary>
        /// <param name="runLean">Should lean while running. At calculation time, this is false, at execution time this is true.</param>
        /// <param name="forInfinipuzzle">True if this play, false if when the turn is already done.</param>
        /// <param name="runInReverse">If true, shifting will occur right to left.</param>
        /// <param name="hasRemovedPuzzleSegmentDivider">If true, the row shift indexes were already calculated.</param>
        internal void ShiftColumns(bool runLean, bool forInfinipuzzle, bool runInReverse, bool hasRemovedPuzzleSegmentDivider)
        {
            int puzzleSegmentDividerIndex = -1;
            // Only Infinipuzzle offsets the shift row by the topmost divider found in the first
            // column that has one.
            if (forInfinipuzzle)
            {
                for (int index = 0; index < this.board.Columns.Length; index++)
                {
                    for (int j = this.board.Columns[index].Count - 1; j >= 0; j--)
                    {
                        if (this.board.Columns[index][j].IsPuzzleSegmentDivider)
                        {
                            puzzleSegmentDividerIndex = j;
                            break;
                        }
                    }

                    if (puzzleSegmentDividerIndex >= 0)
                    {
                        break;
                    }
                }
            }

            // Example: standard index 3 with a divider at 4 gives row 8; with no divider, -1 + 1
            // keeps row 3.
            int rowIndex = RowShiftManager.StandardRowShiftIndex + puzzleSegmentDividerIndex + 1;

            // During calculation the index is recorded even though no blocks move yet.
            if (!runLean)
            {
                //// Set this now for while calculating the simulation, don't actually shift the blocks until the simulation is over.
                this.RowShiftingIndex = rowIndex;
            }

            bool aRowShiftingPieceExists = false;
            for (int index = 0; index < this.board.Columns.Length; index++)
            {
                for (int j = this.board.Columns[index].Count - 1; j > puzzleSegmentDividerIndex; j--)
                {
                    if (this.board.Columns[index][j].RowShiftingType == RowShiftingType.RowShiftingPiece)
                    {
                        aRowShiftingPieceExists = true;
                        break;
                    }
                }

                if (aRowShiftingPieceExists)
                {
                    break;
                }
            }

            // Nothing moves if no row-shifting piece exists above the divider or if the shift was
            // already handled for a removed divider.
            if (aRowShiftingPieceExists && !hasRemovedPuzzleSegmentDivider)
            {
                //// We need to use the list manipulation things to get the desired functionality of having the above row shifting pieces roll forward one spot.
                for (int index = 0; index < this.board.Columns.Length; index++)
                {
                    // Pads each column with nulls so every column has an entry at rowIndex before
                    // the swap.
                    int rowShiftingPieceIndex = -1;
                    for (int j = this.board.Columns[index].Count - 1; j > puzzleSegmentDividerIndex; j--)
                    {
                        if (this.board.Columns[index][j].RowShiftingType == RowShiftingType.RowShiftingPiece)
                        {
                            rowShiftingPieceIndex = j;
                            break;
                        }
                    }

                    if (rowShiftingPieceIndex == -1)
                    {
                        //// There is no row shifting piece in this column, put some above this one.
                        int firstAboveRowShiftingPieceIndex = -1;
                        for (int j = puzzleSegmentDividerIndex + 1; j < this.board.Columns[index].Count; j++)
                        {
                            if (this.board.Columns[index][j].RowShiftingType == RowShiftingType.None)
                            {
                                firstAboveRowShiftingPieceIndex = j;
                                break;
                            }
                        }

                        if (firstAboveRowShiftingPieceIndex != -1)
                        {
                            //// We need to put enough empty spaces to take us to the row shift index
                            for (int i = (rowIndex - firstAboveRowShiftingPieceIndex) + 1; i > 0; i--)
                            {
                                this.board.Columns[index].Insert(firstAboveRowShiftingPieceIndex, null);
                            }
                        }
                        else
                        {
                            //// We need to put enough empty spaces to take us to the row shift index
                            for (int i = (rowIndex - this.board.Columns[index].Count) + 1; i > 0; i--)
                            {
                                this.board.Columns[index].Add(null);
                            }
                        }
                    }
                    else
                    {
                        //// There is a row shifting piece, put the appropriate amount of empty spaces immediately above it.
                        int countOfAboveRowShifterLeadingUp = 0;
                        for (int j = puzzleSegmentDividerIndex + 1; j < this.board.Columns[index].Count; j++)
                        {
                            if (this.board.Columns[index][j].RowShiftingType == RowShiftingType.AboveRowShiftingPiece)
                            {
                                ++countOfAboveRowShifterLeadingUp;
                            }
                            else
                            {
                                break;
                            }
                        }

                        // Inserts at the row-shifting piece's index, pushing it and everything
                        // above upward.
                        for (int i = RowShiftManager.StandardRowShiftIndex - countOfAboveRowShifterLeadingUp; i > 0; i--)
                        {
                            this.board.Columns[index].Insert(rowShiftingPieceIndex, null);
                        }
                    }
                }

                //// Actually do the shift for the two blocks at the row shifting index for blocks that are next to each other.
                if (runInReverse)
                {
                    // Going left to right, each swap carries the first column's block rightward,
                    // rotating the row one column to the left.
                    for (int index = 0; index < this.board.Columns.Length - 1; index++)
                    {
                        IBlock temp = this.board.Columns[index][rowIndex];
                        this.board.Columns[index][rowIndex] = this.board.Columns[index + 1][rowIndex];
                        this.board.Columns[index + 1][rowIndex] = temp;
                    }

                    for (int index = 0; index < this.board.Columns.Length; index++)
                    {
                        if (this.board.Columns[index][rowIndex] != null)
                        {
                            // Updates each moved block's own Column to match its new slot,
                            // wrapping at the board edges.
                            RowShiftManager.UpdateColumnValue(this.board.Columns[index][rowIndex], this.board.NumberOfColumns, false);
                        }
                    }
                }
                else
                {
                    // Going right to left, the last column's block travels down to column 0,
                    // rotating the row one column to the right.
                    for (int index = this.board.Columns.Length - 2; index >= 0; index--)
                    {
                        IBlock temp = this.board.Columns[index][rowIndex];
                        this.board.Columns[index][rowIndex] = this.board.Columns[index + 1][rowIndex];
                        this.board.Columns[index + 1][rowIndex] = temp;
                    }

                    for (int index = 0; index < this.board.Columns.Length; index++)
                    {
                        if (this.board.Columns[index][rowIndex] != null)
                        {
                            RowShiftManager.UpdateColumnValue(this.board.Columns[index][rowIndex], this.board.NumberOfColumns, true);
                        }
                    }
                }

                for (int index = 0; index < this.board.Columns.Length; index++)
                {
                    // All padding nulls, and any other nulls, are stripped afterwards so columns
                    // are compact again.
                    for (int j = this.board.Columns[index].Count - 1; j >= 0; j--)
                    {
                        if (this.board.Columns[index][j] == null)
                        {
                            this.board.Columns[index].RemoveAt(j);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A new Infinipuzzle segment was exposed.
        /// </summary>
        internal void OnNewInfinipuzzleSegmentExposed()
        {
            int puzzleSegmentDividerIndex = -1;
            // Only column 0 is searched for the divider; it is assumed to sit at the same index in
            // every column.
            for (int j = this.board.Columns[0].Count - 1; j >= 0; j--)
            {
                if (this.board.Columns[0][j].IsPuzzleSegmentDivider)
                {
                    puzzleSegmentDividerIndex = j;
                    break;
                }
            }

            int rowIndex = RowShiftManager.StandardRowShiftIndex + puzzleSegmentDividerIndex + 1;
            for (int i = 0; i < this.board.Columns.Length; i++)
            {
                for (int j = puzzleSegmentDividerIndex + 1; j < this.board.Columns[i].Count; j++)
                {
                    // Blocks between the divider and the shift row are marked above it, the one at
                    // the shift row is the shifting piece, and the rest below.
                    if (j < rowIndex)
                    {
                        this.board.Columns[i][j].RowShiftingType = RowShiftingType.AboveRowShiftingPiece;
                    }
                    else if (j == rowIndex)
                    {
                        this.board.Columns[i][j].RowShiftingType = RowShiftingType.RowShiftingPiece;
                    }
                    else
                    {
                        this.board.Columns[i][j].RowShiftingType = RowShiftingType.BelowRowShiftingPiece;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the column value after a row shift for the given block.
        /// </summary>
        /// <param name="block">The block that will have the column updated.</param>
        /// <param name="numberOfTotalColumns">The total number of columns.</param>
        /// <param name="forwardShift">If true, the blocks shift to the right while above their current position.</param>
        private static void UpdateColumnValue(IBlock block, int numberOfTotalColumns, bool forwardShift)
        {
            if (forwardShift)
            {
                // Wrapping from the last column to 0 does not toggle StaggeredOffset, unlike a
                // normal one-column move.
                if (block.Column == numberOfTotalColumns - 1)
                {
                    block.Column = 0;
                }
                else
                {
                    ++block.Column;
                    block.StaggeredOffset = !block.StaggeredOffset;
                }
            }
            else
            {
                // Wrapping from column 0 to the last also leaves StaggeredOffset unchanged.
                if (block.Column == 0)
                {
                    block.Column = numberOfTotalColumns - 1;
                }
                else
                {
                    --block.Column;
                    block.StaggeredOffset = !block.StaggeredOffset;
                }
            }
        }
    }
}
