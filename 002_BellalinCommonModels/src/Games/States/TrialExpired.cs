namespace Bellalin.Common.Models.Games.States
{
    using System;
    using Bellalin.Common.Models.Entitlements;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.PlatformServices;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Sounds;

    /// <summary>
    /// The upsell shown when a trial limit is reached. Select asks the entitlement manager for the
    /// upgrade; the screen moves on only once the profile's entitlement passes the given test, so
    /// the limit stays in force until the upgrade is really granted. Back dismisses it.
    /// </summary>
    public class TrialExpired : GameStateBase
    {
        private readonly IVersus versus;
        private readonly IController hostController;
        private readonly Func<Entitlement, bool> isUpgraded;
        private readonly GameStateChangeRequest? confirmRequest;
        private readonly GameStateChangeRequest? cancelRequest;
        private readonly EntitlementManager entitlementManager;
        private readonly UpsellReason reason;
        private EntitlementRequest pendingRequest;

        public TrialExpired(
            ISoundPlayer soundPlayer,
            IVersus versus,
            IPlayerProfile profile,
            IController hostController,
            Func<Entitlement, bool> isUpgraded,
            GameStateChangeRequest? confirmRequest,
            GameStateChangeRequest? cancelRequest,
            EntitlementManager entitlementManager,
            StringId header,
            StringId description,
            StringId dismissCaption,
            StringId upgradeCaption,
            StringId bullet1,
            StringId bullet2,
            StringId bullet3,
            StringId bullet4,
            IconId[] featureIcons,
            StringId[] featureDescriptions,
            bool showExit,
            UpsellReason reason)
            : base(GameStateType.ArcadeTrialExpired)
        {
            this.SoundPlayer = soundPlayer;
            this.versus = versus;
            this.Profile = profile;
            this.hostController = hostController;
            this.isUpgraded = isUpgraded;
            this.confirmRequest = confirmRequest;
            this.cancelRequest = cancelRequest;
            this.entitlementManager = entitlementManager;
            this.Header = header;
            this.Description = description;
            this.DismissCaption = dismissCaption;
            this.UpgradeCaption = upgradeCaption;
            this.Bullets = new StringId[] { bullet1, bullet2, bullet3, bullet4 };
            this.FeatureIcons = featureIcons;
            this.FeatureDescriptions = featureDescriptions;
            this.ShowExit = showExit;
            this.reason = reason;
            this.ShutdownMatchOnCancel = true;
        }

        /// <summary>An upsell with no bullet lines, dismissed with the back prompt.</summary>
        public TrialExpired(
            ISoundPlayer soundPlayer,
            IVersus versus,
            IPlayerProfile profile,
            IController hostController,
            Func<Entitlement, bool> isUpgraded,
            GameStateChangeRequest? confirmRequest,
            GameStateChangeRequest? cancelRequest,
            EntitlementManager entitlementManager,
            StringId header,
            StringId description,
            StringId upgradeCaption,
            IconId[] featureIcons,
            StringId[] featureDescriptions,
            bool showExit,
            UpsellReason reason)
            : this(soundPlayer, versus, profile, hostController, isUpgraded, confirmRequest, cancelRequest, entitlementManager, header, description, StringId.BackKeyPrompt, upgradeCaption, StringId.Null, StringId.Null, StringId.Null, StringId.Null, featureIcons, featureDescriptions, showExit, reason)
        {
        }

        /// <summary>
        /// Why an upsell was shown. Count marks that none was; TimerReset is reported for a rise
        /// in entitlement without one.
        /// </summary>
        public enum UpsellReason
        {
            Unknown,
            TimerReset,
            ArcadeTimeOut,
            MultiplayerLocked,
            OutOfMultiplayerGames,
            ViralPackStarted,
            ChangeCharacter,
            LocalGuestJoined,
            AchievementUnlocked,
            StoryModeComplete,
            Count
        }

        public ISoundPlayer SoundPlayer { get; private set; }

        public IPlayerProfile Profile { get; private set; }

        public StringId Header { get; private set; }

        public IStringDescription Subheader { get; set; }

        public StringId Description { get; private set; }

        public StringId DismissCaption { get; private set; }

        public StringId UpgradeCaption { get; private set; }

        /// <summary>The four bullet lines; StringId.Null marks an unused one.</summary>
        public StringId[] Bullets { get; private set; }

        public IconId[] FeatureIcons { get; private set; }

        public StringId[] FeatureDescriptions { get; private set; }

        /// <summary>Whether the exit option is offered: quitting the program when App is set.</summary>
        public bool ShowExit { get; private set; }

        /// <summary>The screen is the bottom of the stack, so dismissing goes to ConfirmState.</summary>
        public bool IsRootState { get; set; }

        public IApplication App { get; set; }

        /// <summary>The state shown after an upgrade or a dismissal when no request says otherwise.</summary>
        public IGameState ConfirmState { get; set; }

        public ISettings Settings { get; set; }

        public IPlatformOverlay PlatformOverlay { get; set; }

        /// <summary>When set, dismissing ends the running game and returns the session to its lobby.</summary>
        public bool ShutdownMatchOnCancel { get; set; }

        /// <summary>True while an upgrade request is out.</summary>
        public bool IsUpgrading
        {
            get { return this.pendingRequest != null; }
        }

        /// <summary>
        /// Shown over the screen it interrupts (a match keeps waiting under it), as the out-of-lives
        /// screen is; a root upsell is a screen of its own.
        /// </summary>
        public override bool IsOverlay
        {
            get { return !this.IsRootState; }
        }

        public override bool IsGui
        {
            get { return true; }
        }

        public override bool IsTouch
        {
            get { return this.hostController != null && this.hostController.PlatformInputType == PlatformType.Touch; }
        }

        public override Music? Music
        {
            get { return Sounds.Music.Title; }
        }

        public override void Enter(IGameState previousGameState)
        {
            base.Enter(previousGameState);
            this.pendingRequest = null;
            if (this.reason != UpsellReason.Count)
            {
                Game.LastUpsellReason = this.reason;
            }
        }

        public override void OnUpdate(ref float elapsedTime)
        {
            if (!this.IsComplete && this.Profile != null && this.Profile.Entitlement != null && this.isUpgraded(this.Profile.Entitlement))
            {
                this.pendingRequest = null;
                this.Confirm();
            }
        }

        public override bool OnInput(IController controller, ActionType inputType)
        {
            if (this.IsComplete)
            {
                return false;
            }

            if (inputType.Matches(ActionType.SelectOption) || inputType.Matches(ActionType.PuzzleUI0))
            {
                this.SoundPlayer.Play(SoundEffect.SelectOption);
                this.pendingRequest = this.entitlementManager.AttemptToUpgrade(this.Profile.PlayerId);
                return true;
            }

            if (inputType.Matches(ActionType.CloseMenu) || inputType.Matches(ActionType.MenuUI1))
            {
                this.SoundPlayer.Play(SoundEffect.CancelOption);
                this.Cancel();
                return true;
            }

            if (this.ShowExit && inputType.Matches(ActionType.MENU_2))
            {
                if (this.App != null)
                {
                    this.App.Quit();
                }
                else
                {
                    this.Cancel();
                }

                return true;
            }

            return false;
        }

        /// <summary>The upgrade went through: on to the confirm request, else the confirm state.</summary>
        private void Confirm()
        {
            if (this.confirmRequest.HasValue)
            {
                this.NavigateUsing(this.confirmRequest.Value, this.versus);
            }
            else if (this.ConfirmState != null)
            {
                this.NavigateTo(this.ConfirmState, GameStateChangeType.Replace);
            }
            else
            {
                this.NavigateBack();
            }
        }

        /// <summary>Dismissed: the cancel request, else as after an upgrade.</summary>
        private void Cancel()
        {
            if (this.ShutdownMatchOnCancel && this.versus.Match != null && this.versus.SessionManager.CurrentSession != null && !this.versus.SessionManager.CurrentSession.InLobby)
            {
                this.versus.SessionManager.CurrentSession.ReturnToLobby();
            }

            if (this.cancelRequest.HasValue && !(this.IsRootState && this.ConfirmState != null))
            {
                this.NavigateUsing(this.cancelRequest.Value, this.versus);
            }
            else
            {
                this.Confirm();
            }
        }
    }
}
