namespace Bellalin.Common.Models.Matches
{
    /// <summary>
    /// Where a match is in its round cycle.
    /// </summary>
    public enum MatchState
    {
        /// <summary>Made, no round started yet.</summary>
        WaitingToStart,
        CountingDown,
        Playing,

        /// <summary>A round ended; the next one starts after a short pause.</summary>
        RoundOver,

        /// <summary>The game is decided; the boards dance until the session leaves the game.</summary>
        GameOver
    }
}
