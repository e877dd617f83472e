namespace Bellalin.Common.Models.Sessions
{
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Network;

    /// <summary>
    /// Makes and keeps the one current session: a local one for solo, arcade and local
    /// multiplayer, a network one for online play.
    /// </summary>
    public interface ISessionManager
    {
        ISession CurrentSession { get; }

        /// <summary>
        /// The current session's state, or None without a session; an error stays until the next
        /// session is made.
        /// </summary>
        SessionState SessionState { get; }

        int ErrorCode { get; }

        string ErrorMessage { get; }

        /// <summary>
        /// True while an invitation to a network session waits to be joined.
        /// </summary>
        bool HasPendingSession { get; }

        /// <summary>
        /// The platform's transport, or null on a platform without network play.
        /// </summary>
        INetworkTransport NetworkTransport { get; }

        void CheckForPendingSessions();

        void CreateLocalSession(IController hostController);

        void CreateNetworkSession(IController hostController, SessionPrivacy sessionPrivacy);

        void ConnectToMatchmakingSession(IController hostController);

        void ConnectToPendingSession(IController hostController);

        void CloseCurrentSession();

        void Update(float elapsedTime);
    }
}
