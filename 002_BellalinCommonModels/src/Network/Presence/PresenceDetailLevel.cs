namespace Bellalin.Common.Models.Network.Presence
{
    /// <summary>
    /// How much of a player's activity the platform's presence shows, and so which changes are
    /// worth sending. None sends no presence.
    /// </summary>
    public enum PresenceDetailLevel
    {
        None,
        HardCodedUnknown,
        Base,
        Short,
        ShortScoped,
        Long
    }
}
