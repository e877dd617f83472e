/*
 * Drives the wait for a session through the update loop. The first update after each Enter runs
 * OnReadyAction and returns. Later updates read the session state through the injected delegate.
 * Once the session is in its lobby, game or post-game, they replace this screen with the
 * Configuring state created by the versus. For an error state they raise an alert, at most once
 * per entry. A back press closes the current session and then navigates back.
 */
namespace Bellalin.Common.Models.Games.States
{
    using System;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.PlatformServices;
    using Bellalin.Common.Models.Sessions;

    /// <summary>
    /// Waits while an online session is made or joined. Once the session reaches its lobby the
    /// lobby replaces this screen; an error shows the matching alert; back leaves the session.
    /// </summary>
    public sealed class WaitingOnSession : GameStateBase
    {
        private readonly IVersus versus;
        private readonly IController hostController;
        private readonly IPlatformServices platformServices;
        /// <summary>
        /// The three delegates are called on every read of SessionState, ErrorCode and
        /// ErrorMessage, so those properties report current values, not values captured at
        /// construction.
        /// </summary>
        private readonly Func<SessionState> getSessionState;
        private readonly Func<int> getErrorCode;
        private readonly Func<string> getErrorMessage;
        /// <summary>
        /// Both flags are reset in Enter, so entering the screen again runs the ready action again
        /// and can show a new alert.
        /// </summary>
        private bool hasRunReadyAction;
        private bool hasShownError;

        public WaitingOnSession(IVersus versus, IController hostController, IPlatformServices platformServices, Func<SessionState> getSessionState, Func<int> getErrorCode, Func<string> getErrorMessage)
            : base(GameStateType.WaitingOnSession)
        {
            this.versus = versus;
            this.hostController = hostController;
            this.platformServices = platformServices;
            this.getSessionState = getSessionState;
            this.getErrorCode = getErrorCode;
            this.getErrorMessage = getErrorMessage;
        }

        /// <summary>Run once on the first update, so the connection starts with this screen shown.</summary>
        public Action OnReadyAction { get; set; }

        public SessionState SessionState
        {
            get { return this.getSessionState(); }
        }

        public int ErrorCode
        {
            get { return this.getErrorCode(); }
        }

        public string ErrorMessage
        {
            get { return this.getErrorMessage(); }
        }

        /// <summary>True once the session is in its lobby or game, so no status is shown.</summary>
        public bool HideStatus
        {
            get
            {
                SessionState state = this.SessionState;
                // These are the same three states that make OnUpdate move on to the Configuring
                // screen.
                return state == SessionState.InLobby || state == SessionState.InGame || state == SessionState.InPostGame;
            }
        }

        public override bool IsGui
        {
            get { return true; }
        }

        public override void Enter(IGameState previousGameState)
        {
            base.Enter(previousGameState);
            this.hasRunReadyAction = false;
            this.hasShownError = false;
        }

        public override void OnUpdate(ref float elapsedTime)
        {
            // After this state has asked to leave, updates do nothing, so the replace is requested
            // only once.
            if (this.IsComplete)
            {
                return;
            }

            if (!this.hasRunReadyAction)
            {
                this.hasRunReadyAction = true;
                if (this.OnReadyAction != null)
                {
                    this.OnReadyAction();
                }

                // Because it returns here, the session state is first checked on the following
                // update.
                return;
            }

            SessionState state = this.SessionState;
            if (state == SessionState.InLobby || state == SessionState.InGame || state == SessionState.InPostGame)
            {
                this.NavigateTo(this.versus.CreateGameState(GameStateType.Configuring, this.hostController), GameStateChangeType.Replace);
            }
            else if (state >= SessionState.Error && state != SessionState.ErrorForcedOutOfSessionToJoinInvite && !this.hasShownError)
            {
                // Shown once; closing the alert goes back to the multiplayer menu, past this
                // screen.
                this.hasShownError = true;
                // This is reached only for states ordered at or after SessionState.Error.
                // ErrorForcedOutOfSessionToJoinInvite is the exception and gets no alert here.
                this.NavigateTo(this.versus.CreateAlertMenuForSessionState(state, this.hostController), GameStateChangeType.Alert);
            }
        }

        public override bool OnInput(IController controller, ActionType inputType)
        {
            if (!this.IsComplete && inputType.Matches(ActionType.CloseMenu))
            {
                // The session is closed first, and then this screen navigates back.
                this.versus.SessionManager.CloseCurrentSession();
                this.NavigateBack();
                return true;
            }

            return false;
        }
    }
}
