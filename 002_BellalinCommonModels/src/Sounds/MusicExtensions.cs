namespace Bellalin.Common.Models.Sounds
{
    /// <summary>
    /// Shared music switches.
    /// </summary>
    public static class MusicExtensions
    {
        /// <summary>
        /// Set by the lobby of a single-player match so the next round moves on to the next
        /// track of the avatar's theme.
        /// </summary>
        public static bool ShouldAdvanceMusic { get; set; }
    }
}
