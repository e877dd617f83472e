namespace Bellalin.Common.Models.Boards
{
    using Bellalin.Common.Models.Games.Modes.Puzzle;
    using Bellalin.Common.Models.Matches;

    /// <summary>
    /// Contains the extra TugOfWar objects needed by a board.
    /// </summary>
    public class BoardTugOfWarDetails
    {
        /// <summary>
        /// Gets or sets the object used by the Tug Of War board to figure out what segments should be played on.
        /// </summary>
        public TugOfWarPuzzleManager TugOfWarPuzzleManager
        {
            get;
            set;
        }

        /// <summary>
        /// Notifies this object when the board has cleared - a celebration is played after this.
        /// </summary>
        /// <param name="segmentsCleared">The number of total segments cleared.</param>
        public void OnBoardClear(int segmentsCleared)
        {
            // The next GetNextPuzzleId call uses the cleared count as its index, then moves on by
            // one.
            this.currentIndex = segmentsCleared;
        }

        /// <summary>
        /// Gets the next puzzle seed based on the segments.
        /// </summary>
        /// <param name="puzzleModeFactory">The PuzzleModeFactory object used to turn it into a seed string.</param>
        /// <returns>The next puzzle seed.</returns>
        public int GetNextPuzzleId(IPuzzleModeFactory puzzleModeFactory)
        {
            // Throws if TugOfWarPuzzleManager has not been set.
            int returnValue = this.TugOfWarPuzzleManager.GetPuzzleId(this.currentIndex, puzzleModeFactory);
            // Advances after reading, so repeated calls without a clear walk through consecutive
            // indexes.
            this.currentIndex++;

            return returnValue;
        }

        /// <summary>
        /// Keeps track of the current index.
        /// </summary>
        private int currentIndex;
    }
}
