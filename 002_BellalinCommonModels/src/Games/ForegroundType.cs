namespace Bellalin.Common.Models.Games
{
    /// <summary>
    /// The layer drawn in front of the boards.
    /// </summary>
    public enum ForegroundType
    {
        None,
        Normal,
        Singleplayer,
        Multiplayer,
        Thrashing
    }
}
