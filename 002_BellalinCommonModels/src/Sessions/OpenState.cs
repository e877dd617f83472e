namespace Bellalin.Common.Models.Sessions
{
    /// <summary>
    /// Who may take a session's free slots, as follows from its privacy: anyone (with or without
    /// robots in the open slots), friends, local players only, or nobody.
    /// </summary>
    public enum OpenState
    {
        Open,
        OpenNoBots,
        Friends,
        Local,
        Closed
    }
}
