/*
 * Builds the title-screen menu of match modes, an upgrade entry and an ads purchase, with each
 * entry's visibility set by the listed mode types and the primary profile's entitlement. Picking a
 * mode writes the match and puzzle settings, creates a local session and match, and pushes the
 * playing state, or for Infinipuzzle first pushes the modifier flow when the entitlement allows.
 * Option labels and states are fixed when GetOptions runs, so OnUpdate watches the entitlement
 * name and the shared HasDisabledAds flag and replaces this state with a freshly built copy
 * whenever either changes.
 */
using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.Entitlements;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Sounds;

namespace Bellalin.Common.Models.Games.States
{
    /// <summary>
    /// State in which players enter a pregame list of selectable game modes
    /// </summary>
    public class SelectMode : MenuGameStateBase
    {
        private readonly ISettings settings;
        private readonly IVersus versus;
        /// <summary>
        /// Modes offered by this menu; a mode missing here has its command hidden.
        /// </summary>
        private readonly ModeType[] modeTypes;
        private readonly IPlatformServices platformServices;
        private readonly IPlayerProfileManager profileManager;
        /// <summary>
        /// Entitlement seen at the last build; compared by Name only.
        /// </summary>
        private Entitlement currentEntitlement;
        private EntitlementRequest pendingRequest;

        /// <summary>
        /// Snapshot of the static HasDisabledAds taken at construction, so a change made through
        /// any instance is noticed.
        /// </summary>
        private bool previousHasDisabledAdsValue;
        
        public static bool HasDisabledAds { get; set; }
        
        public SelectMode(ModeType[] modeTypes, IVersus versus, IController hostController, ISettings settings, ISoundPlayer soundPlayer, IPlatformServices platformServices, IPlayerProfileManager profileManager)
            : base(GameStateType.SelectMode, hostController, soundPlayer, settings.GameServiceSettings.PlatformServicesType, StringId.GameState_MenuView_Title_Blank)
        {
            this.modeTypes = modeTypes;
            this.settings = settings;
            this.versus = versus;
            this.platformServices = platformServices;
            SuppressBackOnTouch = true;
            this.profileManager = profileManager;
            previousHasDisabledAdsValue = HasDisabledAds;
        }

        public override Music? Music
        {
            get
            {
                return Sounds.Music.Title;
            }
        }

        public override AttractModeType AttractModeType
        {
            get
            {
                return AttractModeType.Title;
            }
        }

        public override bool OnInput(IController controller, ActionType inputType)
        {
            // Platform services can veto title-menu input; a false result leaves the input
            // unhandled and skips the base menu handling.
            if (!platformServices.OnTitleMenuAction(controller))
            {
                return false;
            }

            return base.OnInput(controller, inputType);
        }

        public override void Enter(IGameState previousGameState)
        {
            base.Enter(previousGameState);

            if (null != versus)
            {
                versus.XOffset = 0;
                versus.ClearMatch();
            }

            Versus.HideAvatars();
            Versus.CanShowFireworks = false;

            // Story mode is not offered here, so returning from it falls back to
            // MatchModesAvailable[1] with fresh puzzle settings.
            if (settings.MatchModeSettings.ModeType.IsStoryMode())
            {
                settings.MatchModeSettings = settings.MatchModesAvailable[1];
                settings.PuzzleSettings = new PuzzleSettings();
            }

            // Baseline for the change check in OnUpdate.
            currentEntitlement = profileManager.PrimaryProfile.Entitlement;
        }

        public override void OnUpdate(ref float elapsedTime)
        {
            base.OnUpdate(ref elapsedTime);

            var updatedEntitlement = profileManager.PrimaryProfile.Entitlement;
            // The snapshots are updated before refreshing so the same change does not trigger a
            // second rebuild.
            if (updatedEntitlement.Name != currentEntitlement.Name
                || previousHasDisabledAdsValue != HasDisabledAds)
            {
                // The profile entitlement changed, update the view.
                currentEntitlement = updatedEntitlement;
                previousHasDisabledAdsValue = HasDisabledAds;
                RefreshSelf();
            }
        }

        protected override ICommand[] GetOptions()
        {
            var canUpgradeArcade = profileManager.PrimaryProfile.Entitlement.CanUpgradeForArcade;
            // The upgrade label names arcade only when arcade can be upgraded but story cannot;
            // every other case shows the story label, and the entry is hidden unless
            // canUpgradeArcade is true.
            var upgradeTitle = canUpgradeArcade && !profileManager.PrimaryProfile.Entitlement.CanUpgradeForStory
                ? StringId.UpgradeToUnlockArcadeMode
                : StringId.UpgradeToUnlockStoryMode;

            // While arcade is still upgradeable the three arcade modes show locked labels; whether
            // each is shown at all depends only on modeTypes.
            var marathonTitle = canUpgradeArcade ? StringId.MarathonArcadeLocked : StringId.MarathonArcade;
            var heartbeatTitle = canUpgradeArcade ? StringId.HeartbeatArcadeLocked : StringId.HeartbeatArcade;
            var infiniteTitle = canUpgradeArcade ? StringId.InfinipuzzleArcadeLocked : StringId.InfinipuzzleArcade;

            var isFreeToPlay = settings.GameServiceSettings.IsFreeToPlay;

            // These values are captured when the list is built, which is why an entitlement change
            // goes through RefreshSelf instead of only re-evaluating command states.
            return new ICommand[]
            {
                new ControllerCommand(
                    upgradeTitle,
                    StartUpgradeFlow,
                    c => canUpgradeArcade ? CommandState.Enabled : CommandState.Hidden),
                new ControllerCommand(
                    marathonTitle,
                    c => SetMode(c, ModeType.Marathon),
                    c => GetModeState(ModeType.Marathon)),
                new ControllerCommand(
                    heartbeatTitle,
                    c => SetMode(c, ModeType.Heartbeat),
                    c => GetModeState(ModeType.Heartbeat)),
                new ControllerCommand(
                    infiniteTitle,
                    c => SetInfinipuzzleModifier(c, ModeType.InfinitePuzzle),
                    c => GetModeState(ModeType.InfinitePuzzle)),
                new PurchaseCommand(
                    StringId.DisableAds,
                    DisableAds,
                    "com.telvolin.dramelix.iap.disableads",
                    () => HasDisabledAds ? CommandState.Hidden : CommandState.Enabled)
                {
                    OnPurchaseSucceedHandler = OnDisableAdsPurchased
                },
                GetBack()
            };
        }

        protected override ICommand GetBack()
        {
            return new SimpleCommand(StringId.GoBack, NavigateBack, () => CommandState.Enabled);
        }

        private void SetMode(IController hostController, ModeType modeType)
        {
            hostController.IsHost = true;
            // The ModeType value is cast to an index into MatchModesAvailable, so the enum values
            // must line up with that array's order.
            settings.MatchModeSettings = settings.MatchModesAvailable[(int)modeType];
            settings.PuzzleSettings = new PuzzleSettings();
            // Copies the profile's Infinipuzzle settings into the limit setting of
            // MatchModesAvailable[7], whichever mode was picked.
            LimitSettings.UpdateMatchModeLimitSettings(profileManager.PrimaryProfile.InfinipuzzleSettings, settings.MatchModesAvailable[7].MatchLimitSetting);
            // Order here: a local session hosted by the picking controller, then the match, then
            // the session's game start, and only then is the Playing state pushed above this menu.
            versus.SessionManager.CreateLocalSession(hostController);
            Versus.CanShowFireworks = true;
            versus.XOffset = 0;
            versus.CreateMatch();
            versus.SessionManager.CurrentSession.StartGame();
            var selectPlayerGameState = versus.CreateGameState(GameStateType.Playing, hostController);
            NavigateTo(selectPlayerGameState, GameStateChangeType.Push);
        }

        private void SetInfinipuzzleModifier(IController hostController, ModeType modeType)
        {
            // Without modifier rights Infinipuzzle starts at once through SetMode; with them only
            // the settings are set and the modifier selection flow is pushed, leaving session and
            // match creation to later states.
            if (profileManager.PrimaryProfile.Entitlement.CanUseInfinipuzzleModifiers)
            {
                hostController.IsHost = true;
                settings.MatchModeSettings = settings.MatchModesAvailable[(int)modeType];
                settings.PuzzleSettings = new PuzzleSettings();
                var modifierSelectionGameState = versus.CreateGameState(GameStateType.SelectModifierFlow, hostController);
                NavigateTo(modifierSelectionGameState, GameStateChangeType.Push);
            }
            else
            {
                SetMode(hostController, modeType);
            }
        }

        private CommandState GetModeState(ModeType modeType)
        {
            // Linear scan of modeTypes: Enabled on the first match, Hidden when none matches.
            for (var i = 0; i < modeTypes.Length; i++)
            {
                if (modeTypes[i] == modeType)
                {
                    return CommandState.Enabled;
                }
            }
            return CommandState.Hidden;
        }

        private void StartUpgradeFlow(IController argument)
        {
            // The controller argument is ignored; the upgrade is requested for the primary profile
            // and the returned request is kept in pendingRequest.
            this.pendingRequest = this.platformServices.EntitlementManager.AttemptToUpgrade(this.profileManager.PrimaryProfile.PlayerId);
        }

        private void RefreshSelf()
        {
            // A new instance with the same dependencies rebuilds the options and takes a fresh
            // HasDisabledAds snapshot; Replace swaps it in without deepening the state stack.
            var refreshedInstance = new SelectMode(this.modeTypes, this.versus, HostController, this.settings,
                                                   SoundPlayer, this.platformServices,
                                                   this.profileManager);
            NavigateTo(refreshedInstance, GameStateChangeType.Replace);
        }

		private void DisableAds()
		{
		}

        private void OnDisableAdsPurchased()
        {
            HasDisabledAds = true;
            // Syncing the snapshot keeps this instance's OnUpdate from treating the purchase as a
            // further change.
            previousHasDisabledAdsValue = HasDisabledAds;
            RefreshSelf();
        }
    }
}
