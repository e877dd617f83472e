namespace Bellalin.Common.Models.Sessions
{
    /// <summary>
    /// A list of known session ids handed out one at a time, e.g. the sessions to try when
    /// joining.
    /// </summary>
    public interface ISessionList
    {
        /// <summary>
        /// The number of ids already handed out.
        /// </summary>
        int Current { get; }

        int Count { get; }

        /// <summary>
        /// Gets the next session id; false once every id has been handed out.
        /// </summary>
        bool GetNextSessionId(out SessionId sessionId);

        /// <summary>
        /// Starts handing out the ids from the first again.
        /// </summary>
        void Reset();
    }
}
