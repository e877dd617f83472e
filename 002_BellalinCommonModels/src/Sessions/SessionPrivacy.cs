namespace Bellalin.Common.Models.Sessions
{
    /// <summary>
    /// Who may find and join a network session. PublicAway is public while the host is away
    /// from the keyboard. Presence data sends it as one byte.
    /// </summary>
    public enum SessionPrivacy
    {
        Public,
        PublicAway,
        FriendsOnly,
        Private
    }
}
