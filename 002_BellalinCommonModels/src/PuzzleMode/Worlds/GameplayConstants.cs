namespace Bellalin.Common.Models.PuzzleMode.Worlds
{
    /// <summary>
    /// Numbers shared by the story boss battles
    /// </summary>
    internal static class GameplayConstants
    {
        /// <summary>
        /// Deaths in one cycle of a boss's flashing warning
        /// </summary>
        public const int NumberOfDeathsToConsecutiveHits = 3;

        /// <summary>
        /// Seconds of flashing added for each step of the cycle
        /// </summary>
        public const float AdditionalFlashingDuration = 0.5f;
    }
}
