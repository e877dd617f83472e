/*
 * Runs an extras menu, with the title music and title attract mode, from which the primary profile
 * can open achievements or the social UI, stats, leaderboards, settings and credits, or go back.
 * Entering the menu clears any versus match. If the current match mode is a story mode, entering
 * also swaps the settings to another available mode with fresh puzzle settings. Each option is a
 * command whose state lambda decides whether it is shown, and each action pushes a new game state
 * on top of this menu. Input is first offered to the platform services, which can swallow it
 * before the base menu handling runs.
 */
namespace Bellalin.Common.Models.Games.States {
    using Commands;
    using Entitlements;
    using Input;
    using Modes;
    using PlatformServices;
    using Players.Profiles;
    using Resources;
    using Settings;
    using Sounds;
    using Stats;

    public class SelectExtra : MenuGameStateBase {
        private readonly ISettings settings;
        private readonly IVersus versus;
        private readonly IPlatformServices platformServices;
        private readonly IPlayerProfileManager profileManager;
        private IPlatformOverlay platformOverlay;
        private IScoreboardService scoreboardServices;
        private ISoundPlayer soundPlayer;

        /// <summary>
        /// The base gets the state type, host controller, sound player, platform services type and
        /// a blank title. SuppressBackOnTouch is switched on for this screen.
        /// </summary>
        public SelectExtra(IVersus versus, IPlatformOverlay platformOverlay, IScoreboardService scoreboardServices, IController hostController, IPlayerProfileManager profileManager, ISettings settings, Bellalin.Common.Models.Sounds.ISoundPlayer soundPlayer, IPlatformServices platformServices)
            : base(GameStateType.SelectExtra, hostController, soundPlayer, settings.GameServiceSettings.PlatformServicesType, StringId.GameState_MenuView_Title_Blank) {
            this.settings = settings;
            this.versus = versus;
            this.SuppressBackOnTouch = true;
            this.soundPlayer = soundPlayer;
            this.profileManager = profileManager;
            this.platformOverlay = platformOverlay;
            this.scoreboardServices = scoreboardServices;
            this.platformServices = platformServices;
        }

        public override Music? Music {
            get {
                return Sounds.Music.Title;
            }
        }

    public override AttractModeType AttractModeType {
            get {
                return AttractModeType.Title;
            }
        }

    /// <summary>
    /// Null when there is no profile manager. The option state lambdas and every pushed screen read
    /// the primary profile through this property.
    /// </summary>
    public IPlayerProfile ActiveProfile {
            get {
                if (profileManager != null) {
                    return profileManager.PrimaryProfile;
                }
                return null;
            }
        }

    /// <summary>
    /// When the platform services reject the action for this controller, this returns false without
    /// reaching the base menu handling.
    /// </summary>
    public override bool OnInput(IController controller, ActionType inputType) {
            if (!platformServices.OnTitleMenuAction(controller)) {
                return false;
            }

            return base.OnInput(controller, inputType);
        }

        public override void Enter(IGameState previousGameState) {
            base.Enter(previousGameState);

            // Each time the menu is entered, the versus view is reset to a zero offset and its
            // match is cleared.
            if (versus != null) {
                versus.XOffset = 0;
                versus.ClearMatch();
            }
            // The avatars and fireworks are the shared statics of Versus, so they are reset even
            // without a versus.
            Versus.HideAvatars();
            Versus.CanShowFireworks = false;

            // A story mode is not kept selected here. The settings take the mode at index 1 of the
            // available list and a new PuzzleSettings, which replaces any previous puzzle
            // settings.
            if (this.settings.MatchModeSettings.ModeType.IsStoryMode()) {
                this.settings.MatchModeSettings = this.settings.MatchModesAvailable[1];
                this.settings.PuzzleSettings = new PuzzleSettings();
            }
        }

    /// <summary>
    /// Options are listed in display order, and each state lambda returns Hidden rather than a
    /// disabled state. Achievements show only when the platform setting allows it, and stats need
    /// the entitlement unlocked. Leaderboards need both the entitlement and the platform setting,
    /// while settings and credits are always enabled.
    /// </summary>
    protected override ICommand[] GetOptions() {
            return new ICommand[] {new ControllerCommand(this.settings.GameServiceSettings.PlatformSpecificAchievementsText, this.OpenPlatformSpecificServices, c => this.settings.GameServiceSettings.ShowAchievementsDynamicallyPlumbed ? CommandState.Enabled : CommandState.Hidden),
                new ControllerCommand(StringId.ViewStats, this.ViewStats, c => this.ActiveProfile.Entitlement.CanViewStats == FeatureAvailability.Unlocked ? CommandState.Enabled : CommandState.Hidden),
				new ControllerCommand(StringId.ViewLeaderboards, this.ViewLeaderboards, c => this.ActiveProfile.Entitlement.CanViewLeaderboards == FeatureAvailability.Unlocked && this.settings.GameServiceSettings.AllowLeaderboardsDynamicallyPlumbed ? CommandState.Enabled : CommandState.Hidden),
                new ControllerCommand(StringId.ViewSettings, this.ViewSettings, c => CommandState.Enabled), 
                new ControllerCommand(StringId.ViewCredits, this.ViewCredits, c => CommandState.Enabled), 
                this.GetBack()};
        }

    /// <summary>
    /// Back is always enabled and navigates back from this menu.
    /// </summary>
    protected override ICommand GetBack() {
            return new SimpleCommand(StringId.GoBack, this.NavigateBack, () => CommandState.Enabled);
        }

        private void OpenPlatformSpecificServices(IController controller) {
            platformServices.ShowSocialUI();
        }

    /// <summary>
    /// Pushed, so this menu stays beneath the options screen. The options screen opens on its
    /// General page.
    /// </summary>
    private void ViewSettings(IController argument) {
            NavigateTo(new OptionsMenu(this.ActiveProfile, argument, this.platformOverlay, this.settings, soundPlayer, OptionsMenu.OptionsMenuState.General, versus, false), GameStateChangeType.Push);
        }

    private void ViewCredits(IController argument) {
            NavigateTo(new Credits(soundPlayer, this.settings.GameServiceSettings, false), GameStateChangeType.Push);
        }

    /// <summary>
    /// Stats and leaderboards open the same Challenges state and differ only in the lobby state
    /// passed in.
    /// </summary>
    private void ViewStats(IController argument) {
            NavigateTo(new Challenges(soundPlayer, this.ActiveProfile, versus, this.settings, scoreboardServices, platformOverlay, Lobby.LobbyState.Stats, argument, true), GameStateChangeType.Push);
        }

    private void ViewLeaderboards(IController argument) {
            NavigateTo(new Challenges(soundPlayer, this.ActiveProfile, versus, this.settings, scoreboardServices, platformOverlay, Lobby.LobbyState.Leaderboards, argument, true), GameStateChangeType.Push);
        }
    }
}
