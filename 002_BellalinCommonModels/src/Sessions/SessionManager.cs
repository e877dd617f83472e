/*
 * Holds at most one session and swaps it out. Each create or connect call that goes ahead first
 * closes and disposes the old session, then builds a LocalSession or a NetworkSession from the
 * services given to the constructor. Launch arguments can queue an invited session id, which
 * ConnectToPendingSession later joins. While no session exists, SessionState falls back to
 * failedState, so a network start that failed for lack of a transport stays visible until the next
 * CloseCurrentSession. Update passes frame time to the current session only.
 */
namespace Bellalin.Common.Models.Sessions
{
    using System;

    using Bellalin.Common.Models.Entitlements;
    using Bellalin.Common.Models.Games.Modes.Puzzle;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Network;
    using Bellalin.Common.Models.Network.Graphics;
    using Bellalin.Common.Models.Network.Messages;
    using Bellalin.Common.Models.Network.Voice;
    using Bellalin.Common.Models.Notifications;
    using Bellalin.Common.Models.PlatformServices;
    using Bellalin.Common.Models.Players;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.Settings;

    using Dramelix.PlatformSpecific.Sessions;

    /// <summary>
    /// Keeps the one current session. Local sessions serve solo, arcade, attract and local
    /// multiplayer; network sessions go over the platform's transport, which is null on a
    /// platform without network play.
    /// </summary>
    public class SessionManager : ISessionManager
    {
        /// <summary>
        /// The launch argument that names a session to join, followed by its id.
        /// </summary>
        public static readonly string ConnectLobbyArgument = "+connect_lobby";

        /// <summary>
        /// Only stores the services; no session exists until a create or connect call.
        /// networkTransport may be null, and then every network start fails at once.
        /// </summary>
        public SessionManager(ISettings settings, IInputManager inputManager, INotificationFactory notificationFactory, INotificationManager notificationManager, IPlatformOverlay platformOverlay, IPlayerFactory playerFactory, IPlayerProfileFactory profileFactory, IMicrophone microphone, INetworkConnectionManager connectionManager, INetworkMessageFactory networkMessageFactory, INetworkTransport networkTransport, IPictureFactory pictureFactory, IPuzzleModeFactory puzzleModeFactory, IVoiceChannelFactory voiceChannelFactory, EntitlementManager entitlementManager)
        {
            this.settings = settings;
            this.inputManager = inputManager;
            this.notificationFactory = notificationFactory;
            this.notificationManager = notificationManager;
            this.platformOverlay = platformOverlay;
            this.playerFactory = playerFactory;
            this.profileFactory = profileFactory;
            this.microphone = microphone;
            this.connectionManager = connectionManager;
            this.networkMessageFactory = networkMessageFactory;
            this.NetworkTransport = networkTransport;
            this.pictureFactory = pictureFactory;
            this.puzzleModeFactory = puzzleModeFactory;
            this.voiceChannelFactory = voiceChannelFactory;
            this.entitlementManager = entitlementManager;
        }

        public ISession CurrentSession { get; private set; }

        public SessionState SessionState
        {
            // With no session this gives failedState: None after a close, or
            // ErrorNoNetworkConnectivity after a network start without a transport.
            get { return this.CurrentSession != null ? this.CurrentSession.SessionState : this.failedState; }
        }

        public int ErrorCode
        {
            // A missing transport shows only in SessionState; with no session the code here stays
            // 0 and ErrorMessage below stays null.
            get { return this.CurrentSession != null ? this.CurrentSession.ErrorCode : 0; }
        }

        public string ErrorMessage
        {
            get { return this.CurrentSession != null ? this.CurrentSession.ErrorMessage : null; }
        }

        public bool HasPendingSession
        {
            // Pending while the list's position is below its count; a one-entry list at position 0
            // counts as pending, and no list at all means none.
            get { return this.pendingSessions != null && this.pendingSessions.Current < this.pendingSessions.Count; }
        }

        public INetworkTransport NetworkTransport { get; private set; }

        /// <summary>
        /// Looks for an invitation the game was started with: the launch argument
        /// "+connect_lobby ID" names the session to join.
        /// </summary>
        public void CheckForPendingSessions()
        {
            string[] arguments = Environment.GetCommandLineArgs();
            // Stopping one short of the end keeps arguments[i + 1] in range, so a trailing
            // "+connect_lobby" with nothing after it is ignored. For { "game.exe",
            // "+connect_lobby", "123" } the match comes at i = 1 and queues id 123.
            for (int i = 0; i + 1 < arguments.Length; i++)
            {
                ulong networkId;
                // An id that is not a whole number fails TryParse, and the search goes on with
                // later arguments.
                if (arguments[i] == SessionManager.ConnectLobbyArgument && ulong.TryParse(arguments[i + 1], out networkId))
                {
                    // Replaces any earlier pending list, and the return means only the first valid
                    // match counts.
                    this.pendingSessions = new SingleSessionList(new SessionId(networkId));
                    return;
                }
            }
        }

        public void CreateLocalSession(IController hostController)
        {
            // The old session is closed first, so it is disposed before the new one takes its
            // place.
            this.CloseCurrentSession();
            this.CurrentSession = new LocalSession(this.settings, hostController, this.playerFactory, this.profileFactory);
        }

        public void CreateNetworkSession(IController hostController, SessionPrivacy sessionPrivacy)
        {
            this.StartNetworkSession(SessionId.Empty, sessionPrivacy, hostController);
        }

        /// <summary>
        /// Asks the service for a public session of this version; the create request carries the
        /// matchmaking version, so the service puts the player in a matching session.
        /// </summary>
        public void ConnectToMatchmakingSession(IController hostController)
        {
            this.StartNetworkSession(SessionId.Empty, SessionPrivacy.Public, hostController);
        }

        /// <summary>
        /// Joins the next pending session; the invitation is used up by this.
        /// </summary>
        public void ConnectToPendingSession(IController hostController)
        {
            SessionId sessionId;
            // Without a pending list, or when the list gives no id, nothing happens and the
            // current session stays open.
            if (this.pendingSessions != null && this.pendingSessions.GetNextSessionId(out sessionId))
            {
                this.StartNetworkSession(sessionId, SessionPrivacy.Public, hostController);
            }
        }

        public void CloseCurrentSession()
        {
            if (this.CurrentSession != null)
            {
                // CurrentSession is already null while Dispose runs; a session that is not
                // IDisposable is simply dropped.
                IDisposable disposable = this.CurrentSession as IDisposable;
                this.CurrentSession = null;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            // Clearing the error here means a close forgets an earlier failed start.
            // StartNetworkSession depends on this order: it closes first and only then records its
            // own error.
            this.failedState = SessionState.None;
        }

        public void Update(float elapsedTime)
        {
            if (this.CurrentSession != null)
            {
                this.CurrentSession.Update(elapsedTime);
            }
        }

        /// <summary>
        /// Creates (empty id) or joins a network session. Without a transport the manager reports
        /// no network connectivity instead.
        /// </summary>
        private void StartNetworkSession(SessionId sessionId, SessionPrivacy sessionPrivacy, IController hostController)
        {
            this.CloseCurrentSession();
            // The close comes before this check, so a failed start still ends the running session.
            // Callers then see CurrentSession null and SessionState ErrorNoNetworkConnectivity.
            if (this.NetworkTransport == null)
            {
                this.failedState = SessionState.ErrorNoNetworkConnectivity;
                return;
            }

            this.CurrentSession = new NetworkSession(sessionId, sessionPrivacy, this.settings, hostController, this.inputManager, this.notificationFactory, this.notificationManager, this.platformOverlay, this.playerFactory, this.profileFactory, this.microphone, this.connectionManager, this.networkMessageFactory, this.NetworkTransport, this.pictureFactory, this.puzzleModeFactory, this.voiceChannelFactory, this.entitlementManager);
        }

        private readonly ISettings settings;
        private readonly IInputManager inputManager;
        private readonly INotificationFactory notificationFactory;
        private readonly INotificationManager notificationManager;
        private readonly IPlatformOverlay platformOverlay;
        private readonly IPlayerFactory playerFactory;
        private readonly IPlayerProfileFactory profileFactory;
        private readonly IMicrophone microphone;
        private readonly INetworkConnectionManager connectionManager;
        private readonly INetworkMessageFactory networkMessageFactory;
        private readonly IPictureFactory pictureFactory;
        private readonly IPuzzleModeFactory puzzleModeFactory;
        private readonly IVoiceChannelFactory voiceChannelFactory;
        private readonly EntitlementManager entitlementManager;
        /// <summary>
        /// Null until CheckForPendingSessions finds a valid "+connect_lobby" argument.
        /// </summary>
        private ISessionList pendingSessions;
        /// <summary>
        /// Read only while CurrentSession is null; reset to None by every CloseCurrentSession.
        /// </summary>
        private SessionState failedState;
    }
}
