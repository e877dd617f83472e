namespace Bellalin.Common.Models.Lobby
{
    /// <summary>
    /// Where one player's lobby slot is: the game's results, the avatar choice, active in the
    /// lobby, or confirmed.
    /// </summary>
    public enum ConfiguringState
    {
        /// <summary>Nothing shown yet: a lobby entered without results.</summary>
        Default,

        /// <summary>The results and challenges of the last game are shown.</summary>
        Showing,

        ShowingAvatarSelection,

        /// <summary>The player is active in the lobby and may change the slot.</summary>
        Connecting,

        /// <summary>The player has confirmed.</summary>
        Ready,

        /// <summary>Another name for ShowingAvatarSelection.</summary>
        ChoosingAvatar = ShowingAvatarSelection
    }
}
