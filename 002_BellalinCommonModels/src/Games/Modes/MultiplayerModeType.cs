namespace Bellalin.Common.Models.Games.Modes
{
    /// <summary>
    /// The multiplayer modes that the MultiplayerMode string names.
    /// </summary>
    public enum MultiplayerModeType
    {
        Pressure,
        Clash,
        Rush
    }
}
