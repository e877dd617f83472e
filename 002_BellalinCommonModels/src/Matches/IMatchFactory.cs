namespace Bellalin.Common.Models.Matches
{
    using Bellalin.Common.Models.Sessions;

    /// <summary>
    /// Makes the match for a session.
    /// </summary>
    public interface IMatchFactory
    {
        IMatch CreateMatch(ISession session);
    }
}
