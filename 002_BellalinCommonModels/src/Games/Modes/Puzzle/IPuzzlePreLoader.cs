namespace Bellalin.Common.Models.Games.Modes.Puzzle
{
    /// <summary>
    /// Starts reading puzzle files before they are needed
    /// </summary>
    public interface IPuzzlePreLoader
    {
        /// <summary>
        /// Starts loading a puzzle file
        /// </summary>
        void PreLoad(int fileIndex, bool discardOldPreloads);

        /// <summary>
        /// Drops every file loaded ahead
        /// </summary>
        void DiscardOldPreloads();
    }
}
