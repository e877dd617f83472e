namespace Bellalin.Common.Models.Lobby
{
    /// <summary>
    /// What a lobby slot shows; the views pick their prefab by it.
    /// </summary>
    public enum LobbySlotType
    {
        Avatar,
        AvatarSelection,
        Challenges,
        EarnedMedals,
        Stats,
        Scoreboard,
        Options,

        /// <summary>Another name for Scoreboard.</summary>
        Leaderboard = Scoreboard
    }
}
