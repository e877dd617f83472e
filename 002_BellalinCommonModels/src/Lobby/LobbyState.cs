namespace Bellalin.Common.Models.Lobby
{
    /// <summary>
    /// The page the challenges screen shows.
    /// </summary>
    public enum LobbyState
    {
        Quests,
        Stats,
        Leaderboards,
        Awards,

        /// <summary>Another name for Leaderboards.</summary>
        Leaderboard = Leaderboards
    }
}
