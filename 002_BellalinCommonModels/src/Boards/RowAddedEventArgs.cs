using System;

namespace Bellalin.Common.Models.Boards
{
    /// <summary>
    /// Tells that a row of blocks was added to a board
    /// </summary>
    public class RowAddedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the event arguments
        /// </summary>
        public RowAddedEventArgs(bool isLastRowOccupied)
        {
            IsLastRowOccupied = isLastRowOccupied;
        }

        /// <summary>
        /// Gets whether blocks now reach the last row
        /// </summary>
        public bool IsLastRowOccupied { get; private set; }
    }
}
