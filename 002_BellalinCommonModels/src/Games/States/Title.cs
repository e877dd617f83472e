/*
 * Drives the title menu: it builds the list of menu commands for the primary profile's
 * entitlement, watches for changes each frame, and opens the next game states. Enter records a
 * snapshot of the entitlement and of whether the player has any story victories. GetOptions
 * records a snapshot of the sign-in UI flag. OnUpdate compares these snapshots with live values;
 * on any difference, or on a swallowed exception, it sets refreshSelfOnUpdate and replaces this
 * state with a fresh Title. OnUpdate also joins pending network sessions, enforces the daily match
 * limit for the ViralSku entitlement, asks once per process for a rating, and moves players with
 * no story victories into the overworld after a countdown.
 */
namespace Bellalin.Common.Models.Games.States
{
    using System;
    using System.Collections.Generic;
    using Bellalin.Common.Models.Commands;
    using Bellalin.Common.Models.Entitlements;
    using Bellalin.Common.Models.Games;
    using Bellalin.Common.Models.Games.Modes;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Lobby;
    using Bellalin.Common.Models.Persistence;
    using Bellalin.Common.Models.Players;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.PlatformServices;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Sounds;
    using Bellalin.Common.Models.Stats;

    /// <summary>The Title Model</summary>
    public sealed class Title : MenuGameStateBase
    {
        private static bool hasEverShownFullOptionsList = false;
        /// <summary>
        /// Static, so it survives RefreshSelf building a new Title. Once OnUpdate sets it, no Title
        /// instance in the same process runs the rate-game branch again.
        /// </summary>
        private static bool hasShownRatePopup = false;
        private readonly IApplication app;
        private readonly IInputManager inputManager;
        private readonly ISettings settings;
        private readonly ISoundPlayer soundPlayer;
        private readonly IVersus versus;
        private readonly IPlayerProfileManager profileManager;
        private readonly IScoreboardService scoreboardServices;
        private readonly IPlatformOverlay platformOverlay;
        private readonly IPlatformServices platformServices;
        /// <summary>
        /// Records the value of ShowSignInUIOnTitleDynamicallyPlumbed from when GetOptions last
        /// built the list. The SignIn command's visibility reads this copy. OnUpdate compares it
        /// with the live setting and rebuilds the title when the two differ.
        /// </summary>
        private bool initialShowSignInValue = false;
        /// <summary>
        /// Holds the SigningIn state that SignIn pushed, so OnSignInComplete can notify it.
        /// OnSignInComplete then clears it, so a second callback does not notify the same screen
        /// again.
        /// </summary>
        private SigningIn signingInScreen = null;
        /// <summary>
        /// Entitlement taken in Enter. OnUpdate compares its Name with the live entitlement to
        /// detect an upgrade or other change while the title is showing.
        /// </summary>
        private Entitlement currentEntitlement = null;
        private EntitlementRequest pendingRequest = null;
        /// <summary>
        /// Set when the countdown reaches zero. It is consumed at the start of the next OnUpdate,
        /// after the base update, which calls StartPuzzle once.
        /// </summary>
        private bool shouldNavigateDirectlyToOverworld = false;
        /// <summary>
        /// Defers a rebuild until the end of OnUpdate, where RefreshSelf runs outside the try
        /// block. Enter, callbacks and menu actions set this flag instead of navigating directly.
        /// </summary>
        private bool refreshSelfOnUpdate = false;
        /// <summary>
        /// Whether the profile had any story-level match victories when last checked. A change in
        /// this value makes GetOptions switch between the empty list and the full list.
        /// </summary>
        private bool initialHasPlayedBefore = false;
        /// <summary>
        /// Counted in OnUpdate calls, not seconds. It drops by 1 per qualifying update whatever
        /// elapsedTime is, so from 100 it reaches 0 on the 100th such update.
        /// </summary>
        private float ticksUntilForceIntoOverworld = 100;

        /// <summary>Initializes static members of the Title class.</summary>
        static Title()
        {
            // Starts true, so the first Enter of the process skips the save attempt.
            IsFirstRun = true;
        }

        /// <summary>Initializes a new instance of the Title class.</summary>
        /// <param name="app">app argument.</param>
        /// <param name="inputManager">inputManager argument.</param>
        /// <param name="versus">versus argument.</param>
        /// <param name="settings">settings argument.</param>
        /// <param name="soundPlayer">soundPlayer argument.</param>
        /// <param name="profileManager">profileManager argument.</param>
        /// <param name="scoreboardServices">scoreboardservices argument.</param>
        /// <param name="platformOverlay">platformoverlay argument.</param>
        /// <param name="platformServices">platformservices argument.</param>
        public Title(IApplication app, IInputManager inputManager, IVersus versus, ISettings settings, ISoundPlayer soundPlayer, IPlayerProfileManager profileManager, IScoreboardService scoreboardServices, IPlatformOverlay platformOverlay, IPlatformServices platformServices)
                : base(GameStateType.Title, NullController.Instance, soundPlayer, settings.GameServiceSettings.PlatformServicesType, StringId.GameState_MenuView_Title_Blank)
        {
            // Stores every dependency without checks. RefreshSelf passes this same set to the
            // replacement instance, so all Title instances share these objects.
            this.app = app;
            this.inputManager = inputManager;
            this.settings = settings;
            this.soundPlayer = soundPlayer;
            this.profileManager = profileManager;
            this.scoreboardServices = scoreboardServices;
            this.platformOverlay = platformOverlay;
            this.platformServices = platformServices;
            this.versus = versus;
            this.signingInScreen = null;
            this.refreshSelfOnUpdate = false;
            this.ticksUntilForceIntoOverworld = 100.0f;
        }

        /// <summary>Gets or sets a value indicating whether this is the first time this state is booted up; used to know if we should make a save game or not.</summary>
        public static bool IsFirstRun { get; set; }

        /// <summary>Gets the music type for this state.</summary>
        public override Music? Music
        {
            get { return Sounds.Music.Title; }
        }
        
        /// <summary>Gets the attract mode type for this state.</summary>
        public override AttractModeType AttractModeType
        {
            get { return AttractModeType.Freeplay; }
        }

        /// <summary>Gets the transition type for this state.</summary>
        public override TransitionType TransitionType
        {
            get { return TransitionType.CrossFade; }
        }

        /// <summary>
        /// Reads PrimaryProfile on every access rather than caching it. Two reads in one method can
        /// therefore see different profiles, for example after SignOutUser removes the primary
        /// profile. Returns null when there is no profile manager.
        /// </summary>
        public IPlayerProfile ActiveProfile 
        { 
            get 
            {
                if (this.profileManager != null)
                {
                    return this.profileManager.PrimaryProfile;
                }

                return null;
            }
        }

        /// <summary>
        /// Maps the profile's SelectedWorld index to a puzzle background. For example,
        /// SelectedWorld 3 gives SausageKingPuzzle. Only indices 0 through 11 are mapped.
        /// </summary>
        public BackgroundType CurrentOverworldBackground
        {
            get
            {
                // Reads ActiveProfile without a null check, so having no primary profile throws
                // here before any case is matched.
                switch (this.ActiveProfile.SelectedWorld)
                {
                    case 0:
                        return Games.BackgroundType.QueenOfTheNilePuzzle;
    
                    case 1:
                        return Games.BackgroundType.GoblinKingPuzzle;
                        
                    case 2:
                        return Games.BackgroundType.SeaQueenPuzzle;
                        
                    case 3:
                        return Games.BackgroundType.SausageKingPuzzle;
                        
                    case 4:
                        return Games.BackgroundType.QueenBeePuzzle;
                        
                    case 5:
                        return Games.BackgroundType.JungleKingPuzzle;

                    case 6:
                        return Games.BackgroundType.SnowQueenPuzzle;
                        
                    case 7:
                        return Games.BackgroundType.LichKingPuzzle;

                    case 8:
                        return Games.BackgroundType.QueenOfHeartsPuzzle;

                    case 9:
                        return Games.BackgroundType.HomecomingKingPuzzle;

                    case 10:
                        return Games.BackgroundType.DancingQueenPuzzle;

                    case 11:
                        return Games.BackgroundType.TheKingPuzzle;

                    default:
                        // Any index outside 0–11, negative ones included, throws an
                        // ArgumentException that names the bad value.
                        throw new ArgumentException("SelectedWorld is not a valid index: " + ActiveProfile.SelectedWorld);
                }
            }
        }

        /// <summary>Called when the state is entered.</summary>
        /// <param name="previousGameState">The previous game state.</param>
        public override void Enter(IGameState previousGameState)
        {
            // Any exception raised while entering is swallowed. It is turned into a rebuild of the
            // title on the next update instead of failing the state change.
            try
            {
                // If initial profile exists, save it every time we get back to the title.  If not, create a new one
                if (this.ActiveProfile != null && !States.Title.IsFirstRun)
                {
                    // This check runs before IsFirstRun is cleared below. The very first Enter of
                    // the process therefore never saves; later returns to the title do.
                    this.ActiveProfile.AttemptToSaveGame(null, false);
                }

                if (this.ActiveProfile != null)
                {
                    // A ViralSku profile is forced to character index 12. A profile that has left
                    // that entitlement but still holds 12 is put back to 0, so index 12 stays only
                    // while the entitlement is ViralSku.
                    if (this.ActiveProfile.Entitlement.Name == StringId.ViralSku)
                    {
                        this.ActiveProfile.CharacterIndex = 12;
                    }
                    else if (this.ActiveProfile.CharacterIndex == 12)
                    {
                        this.ActiveProfile.CharacterIndex = 0;
                    }
                }

                // Static and cleared on every Enter, so only the first Title entered in the
                // process sees true.
                States.Title.IsFirstRun = false;

                /////////////////////
                // multiplayer Setup
                if (this.settings.ExpoSettings.EnableFakeProfile && this.ActiveProfile == null)
                {
                    // When the expo fake-profile setting is on and no profile exists, adds a
                    // network profile with player id (Network, 1, 0) and an empty name. The rest
                    // of Enter then has a primary profile to work with.
                    this.profileManager.AddProfile(new NetworkProfile(new PlayerId(PlayerType.Network, (ulong)1, (ushort)0), string.Empty, new NullPlayerRepository(), this.settings, this.settings.GameServiceSettings.PlatformServicesType, this.platformServices.EntitlementManager));
                }

                // Hide Avatar's whenever we hit the title menu
                Versus.HideAvatars();

                // Reset fireworks every time the title menu is displayed.
                Versus.CanShowFireworks = false;
                // LivesManager.Instance may be null, so hiding it is skipped in that case.
                if (LivesManager.Instance != null)
                {
                    LivesManager.Instance.HideFromScreenIndefinitely();
                }

                // The cache is cleared only when both versus and its puzzle factory exist.
                if (this.versus != null && this.versus.PuzzleFactory != null)
                {
                    //Memory...
                    this.versus.PuzzleFactory.CleanCache();
                }

                /////////////////////
                // End multiplayer Setup
                base.Enter(previousGameState);
                // Reads the entitlement without a null guard. With no profile this throws into the
                // catch below, which schedules a rebuild.
                this.currentEntitlement = this.ActiveProfile.Entitlement;
                // "Played before" means one or more story-level match victories. OnUpdate
                // recomputes the same test and compares it with this value.
                this.initialHasPlayedBefore = this.ActiveProfile != null && this.ActiveProfile.Stats != null && this.ActiveProfile.Stats.Get(StatType.TotalMatchVictoriesStoryLevel) > 0;
            }
            catch
            {
                // The rebuild happens at the end of the next OnUpdate, not here.
                this.refreshSelfOnUpdate = true;
            }
        }
        
        /// <summary>Called when an input is detected.</summary>
        /// <param name="controller">The controller the input was detected on.</param>
        /// <param name="inputType">The input type that went down.</param>
        /// <returns>Was the input handled?</returns>
        public override bool OnInput(IController controller, ActionType inputType)
        {
            // Platform services see every title input first. When they return false, the base menu
            // never gets the input and it is reported as not handled.
            if (!this.platformServices.OnTitleMenuAction(controller))
            {
                return false;
            }

            return base.OnInput(controller, inputType);
        }

        /// <summary>Called every frame.</summary>
        /// <param name="elapsedTime">How long this frame was.</param>
        public override void OnUpdate(ref float elapsedTime)
        {
            try
            {
                // The base update runs before any title logic, including the forced overworld
                // jump.
                base.OnUpdate(ref elapsedTime);

                if (this.shouldNavigateDirectlyToOverworld)
                {
                    // Cleared before navigating so StartPuzzle runs once per trigger. The early
                    // return skips the rest of this update.
                    this.shouldNavigateDirectlyToOverworld = false;
                    this.StartPuzzle(this.HostController);
                    return;
                }

                if (this.settings != null && this.settings.GameServiceSettings != null && this.initialShowSignInValue != this.settings.GameServiceSettings.ShowSignInUIOnTitleDynamicallyPlumbed)
                {
                    // The new value is stored first so the next frame does not detect the same
                    // change again. The rebuild then recreates the SignIn command with the new
                    // visibility.
                    this.initialShowSignInValue = this.settings.GameServiceSettings.ShowSignInUIOnTitleDynamicallyPlumbed;
                    this.refreshSelfOnUpdate = true;
                }

                //if we're waiting on a network session, verify it.
                if (this.versus != null && this.versus.SessionManager != null && this.profileManager != null && this.profileManager.PrimaryProfile != null && this.settings != null && this.platformServices != null && this.inputManager != null && this.versus.SessionManager.HasPendingSession)
                {
                    // This branch runs only when every dependency is non-null and the session
                    // manager reports a pending session.
                    var profile = this.profileManager.PrimaryProfile;
                    // Brings the profile's per-mode limit settings in line with the entries at
                    // indices 0, 4, 6 and 9 of MatchModesAvailable. EnsureModeIsLegal updates the
                    // same four.
                    LimitSettings.UpdateMatchModeLimitSettings(profile.FreeplaySettings, this.settings.MatchModesAvailable[0].MatchLimitSetting);
                    LimitSettings.UpdateMatchModeLimitSettings(profile.EliminationSettings, this.settings.MatchModesAvailable[4].MatchLimitSetting);
                    LimitSettings.UpdateMatchModeLimitSettings(profile.PuzzleRaceSettings, this.settings.MatchModesAvailable[6].MatchLimitSetting);
                    LimitSettings.UpdateMatchModeLimitSettings(profile.TugOfWarSettings, this.settings.MatchModesAvailable[9].MatchLimitSetting);

                    // The controller may be null when the platform finds no connected controller
                    // for the profile. The branch below handles that case.
                    IController controller = this.platformServices.GetDefaultControllerForProfile(profile, inputManager.ConnectedControllers);

                    // A true result means the ViralSku daily limit is used up and the method has
                    // already navigated to the TrialExpired upsell, so the session is not joined.
                    if (!this.TestNumberOfGamesForTrials(profile, controller))
                    {
                        IGameState nextState;
                        // With a controller, the connection starts now and the WaitingOnSession
                        // state is pushed. Without one, a ConnectToPendingSession state is pushed
                        // with NullController to wait for input.
                        if (controller != null)
                        {
                            this.versus.SessionManager.ConnectToPendingSession(controller);
                            nextState = this.versus.CreateGameState(GameStateType.WaitingOnSession, controller);
                        }
                        else
                        {
                            nextState = this.versus.CreateGameState(GameStateType.ConnectToPendingSession, NullController.Instance);
                        }

                        this.NavigateTo(nextState, GameStateChangeType.Push);
                    }
                }
                else if (!States.Title.hasShownRatePopup && this.ActiveProfile != null && this.ActiveProfile.Entitlement != null && this.ActiveProfile.Stats != null && this.platformServices != null && this.platformServices.GameServiceSettings != null && this.profileManager != null && this.ActiveProfile.Entitlement.ShouldAskToRateGame && this.ActiveProfile.Stats.Get(StatType.TotalPlayTimeInSeconds) > (this.platformServices.GameServiceSettings.MinutesPlayedBeforeAskingUserToRateGame * 60))
                {
                    // Set before the inner checks, so this branch runs at most once per process
                    // even when the profile has already seen the popup. It triggers only when play
                    // time exceeds the configured minutes times 60; for example, 30 minutes means
                    // more than 1800 seconds.
                    States.Title.hasShownRatePopup = true;

                    // Games that are not free to play show the in-game RateGameMenu, at most once
                    // per profile because of HasShownRateGamePopup. Free-to-play games hand off to
                    // the platform rating UI instead.
                    if (!this.settings.GameServiceSettings.IsFreeToPlay)
                    {
                        if (!this.ActiveProfile.HasShownRateGamePopup)
                        {
                            this.ActiveProfile.HasShownRateGamePopup = true;
                            this.NavigateTo(new RateGameMenu(this.soundPlayer, this.profileManager.PrimaryProfile, this.HostController, this.platformServices, this.ForegroundType, false), GameStateChangeType.Push);
                        }
                    }
                    else
                    {
                        this.platformServices.ShowRatingUI();
                    }
                }

                /////////////
                ////multiplayer unlocking content if we went to the Arcade Pack
                if (this.ActiveProfile != null && this.ActiveProfile.Entitlement != null && this.currentEntitlement != null)
                {
                    // Entitlements are compared by Name only. A different entitlement object with
                    // the same name does not trigger a rebuild.
                    var newEntitlement = this.ActiveProfile.Entitlement;
                    if (newEntitlement.Name != this.currentEntitlement.Name)
                    {
                        // The new entitlement is stored before rebuilding, so the same change is
                        // not detected twice.
                        this.currentEntitlement = newEntitlement;
                        this.refreshSelfOnUpdate = true;
                    }
                }

                // Evaluated every update, so the title notices the first story victory and
                // rebuilds to show the full menu.
                var currentHasPlayedBefore = this.ActiveProfile != null && this.ActiveProfile.Stats != null && this.ActiveProfile.Stats.Get(StatType.TotalMatchVictoriesStoryLevel) > 0;
                if (this.initialHasPlayedBefore != currentHasPlayedBefore)
                {
                    // Updated before the rebuild request so the change is acted on once.
                    this.initialHasPlayedBefore = currentHasPlayedBefore;
                    this.refreshSelfOnUpdate = true;
                }
                else if (!currentHasPlayedBefore && this.settings.GameServiceSettings.HasFinishedInitialSignInAttemptDynamicallyPlumbed)
                {
                    // Counts down only while the player has no story victories and the initial
                    // sign-in attempt has finished. A player in this state sees an empty menu and
                    // is taken to the overworld when the count reaches zero.
                    this.ticksUntilForceIntoOverworld--;
                    if (this.ticksUntilForceIntoOverworld <= 0)
                    {
                        this.shouldNavigateDirectlyToOverworld = true;
                    }
                }
            }
            catch
            {
                this.refreshSelfOnUpdate = true;
            }

            // Checked after the try/catch, so both detected changes and swallowed exceptions end
            // in one RefreshSelf call per frame.
            if (this.refreshSelfOnUpdate)
            {
                this.refreshSelfOnUpdate = false;
                this.RefreshSelf();
            }
        }

        /// <summary>Gets the menu options the user can pick from.</summary>
        /// <returns>The options they can pick from.</returns>
        protected override ICommand[] GetOptions()
        {
            // Uses the same story-victory test as Enter and OnUpdate, so the menu layout matches
            // the change detection.
            var playerHasPlayedBefore = this.ActiveProfile != null && this.ActiveProfile.Stats != null && this.ActiveProfile.Stats.Get(StatType.TotalMatchVictoriesStoryLevel) > 0;
            StringId puzzleCommandID;
            // A TrialOnly story entitlement always gets the TryStoryMode label. Otherwise the
            // label depends on whether the player has won a story match.
            if (this.ActiveProfile != null && this.ActiveProfile.Entitlement != null && this.ActiveProfile.Entitlement.CanPlayStory == FeatureAvailability.TrialOnly)
            {
                puzzleCommandID = StringId.TryStoryMode;
            }
            else
            {
                puzzleCommandID = playerHasPlayedBefore ? StringId.StartStoryMode : StringId.StartStoryModeMSG;
            }

            var options = new List<ICommand>();
            // Records the value the SignIn command's visibility will use. OnUpdate compares this
            // copy with the live setting to decide whether to rebuild.
            this.initialShowSignInValue = this.settings.GameServiceSettings.ShowSignInUIOnTitleDynamicallyPlumbed;

            // A player with no story victories gets no commands. OnUpdate's countdown then sends
            // them into the overworld.
            if (!playerHasPlayedBefore)
            {
                return options.ToArray();
            }

            // Any missing profile, entitlement or settings object also yields an empty list.
            if (this.ActiveProfile != null && this.ActiveProfile.Entitlement != null && this.settings != null && this.settings.ExpoSettings != null && this.settings.GameServiceSettings != null)
            {
                hasEverShownFullOptionsList = true;

                // When arcade is trial-only, the arcade command uses the FullArcadeArtifact label
                // instead of Arcade.
                var fullMatchId = this.ActiveProfile.Entitlement.CanPlayArcade == FeatureAvailability.TrialOnly ? StringId.FullArcadeArtifact : StringId.Arcade;
                // Evaluated once while building the list, and the lambdas below only return this
                // stored value. A later entitlement change affects Challenges only after a
                // rebuild.
                var challengesCommandState = this.ActiveProfile.Entitlement.CanViewQuests == FeatureAvailability.Unlocked && this.settings.ExpoSettings.AllowChallenges ? CommandState.Enabled : CommandState.GreyedOut;
                var showUnlockEverything = false;
                var showExit = false;
                // NeverShowExitOption overrides the platform's ExitGameAvailable and keeps Exit
                // hidden.
                if (!this.settings.ExpoSettings.NeverShowExitOption)
                {
                    showExit = this.settings.GameServiceSettings.ExitGameAvailable;
                }

                // Multiplayer commands can show if either local or online multiplayer is
                // available.
                var showMultiplayer = this.settings.GameServiceSettings.LocalMultiplayerAvailable ||
                                      this.settings.GameServiceSettings.OnlineMultiplayerAvailable;

                // Each entitlement name gets its own command set and order. Most visibility
                // lambdas re-read ActiveProfile.Entitlement each time they are evaluated, so they
                // reflect the live entitlement.
                if (this.ActiveProfile.Entitlement.Name == StringId.FullSku ||
                    this.ActiveProfile.Entitlement.Name == StringId.MobileSku)
                {
                    // The story command is hidden only when CanPlayStory is NotAvailable;
                    // TrialOnly still shows it.
                    options.Add(
                        new ControllerCommand(puzzleCommandID, this.StartPuzzle, (c) => { return this.ActiveProfile.Entitlement.CanPlayStory != FeatureAvailability.NotAvailable ? CommandState.Enabled : CommandState.Hidden; }));
                    options.Add(new ControllerCommand(
                                       StringId.MultiPlayerStart,
                                       this.StartMultiPlayer,
                                       (c) => { return this.ActiveProfile.Entitlement.CanHostMultiplayer == FeatureAvailability.Unlocked && showMultiplayer ? CommandState.Enabled : CommandState.Hidden; }));
                    options.Add(new ControllerCommand(
                                       StringId.GiveSteamKeyMenu,
                                       this.GiveSteamkey,
                                       (c) => { return this.ActiveProfile.Entitlement.CanGiveSteamKeys == FeatureAvailability.Unlocked && this.settings.GameServiceSettings.SupportsKeySharing ? CommandState.Enabled : CommandState.Hidden; }));
                    // The arcade command's visibility checks CanPlayStory, not CanPlayArcade;
                    // CanPlayArcade only selects the label.
                    options.Add(new ControllerCommand(
                                       fullMatchId,
                                       this.StartArcade,
                                       (c) => { return this.ActiveProfile.Entitlement.CanPlayStory != FeatureAvailability.NotAvailable ? CommandState.Enabled : CommandState.Hidden; }));
                    options.Add(new ControllerCommand(StringId.Challenges, this.ViewChallenges, (c) => { return challengesCommandState; }));
                    options.Add(new ControllerCommand(StringId.ViewExtras, this.ViewExtras, (c) => { return CommandState.Enabled; }));
                }
                else if (this.ActiveProfile.Entitlement.Name == StringId.StoryModeName)
                {
                    // For this entitlement the multiplayer entry opens an upsell through
                    // ShowMultiPlayerUpsell instead of starting a match.
                    options.Add(
                        new ControllerCommand(puzzleCommandID, this.StartPuzzle, (c) => { return this.ActiveProfile.Entitlement.CanPlayStory != FeatureAvailability.NotAvailable ? CommandState.Enabled : CommandState.Hidden; }));
                    options.Add(new ControllerCommand(fullMatchId, this.StartArcade, (c) => { return this.ActiveProfile.Entitlement.CanPlayStory != FeatureAvailability.NotAvailable ? CommandState.Enabled : CommandState.Hidden; }));
                    options.Add(new ControllerCommand(
                                       StringId.MultiPlayerStart,
                                       this.ShowMultiPlayerUpsell,
                                       (c) => { return showMultiplayer ? CommandState.Enabled : CommandState.Hidden; }));
                    options.Add(new ControllerCommand(StringId.Challenges, this.ViewChallenges, (c) => { return challengesCommandState; }));
                    options.Add(new ControllerCommand(StringId.ViewExtras, this.ViewExtras, (c) => { return CommandState.Enabled; }));
                }
                else if (this.ActiveProfile.Entitlement.Name == StringId.XboxStarterSku)
                {
                    // Same commands as the full entitlement, minus the key-sharing entry, with
                    // arcade placed after multiplayer.
                    options.Add(
                        new ControllerCommand(puzzleCommandID, this.StartPuzzle, (c) => { return this.ActiveProfile.Entitlement.CanPlayStory != FeatureAvailability.NotAvailable ? CommandState.Enabled : CommandState.Hidden; }));
                    options.Add(new ControllerCommand(
                                       StringId.MultiPlayerStart,
                                       this.StartMultiPlayer,
                                       (c) => { return this.ActiveProfile.Entitlement.CanHostMultiplayer == FeatureAvailability.Unlocked && showMultiplayer ? CommandState.Enabled : CommandState.Hidden; }));
                    options.Add(new ControllerCommand(fullMatchId, this.StartArcade, (c) => { return this.ActiveProfile.Entitlement.CanPlayStory != FeatureAvailability.NotAvailable ? CommandState.Enabled : CommandState.Hidden; }));
                    options.Add(new ControllerCommand(StringId.Challenges, this.ViewChallenges, (c) => { return challengesCommandState; }));
                    options.Add(new ControllerCommand(StringId.ViewExtras, this.ViewExtras, (c) => { return CommandState.Enabled; }));
                }
                else if (this.ActiveProfile.Entitlement.Name == StringId.StarterSku ||
                    this.ActiveProfile.Entitlement.Name == StringId.ViralSku)
                {
                    // StarterSku and ViralSku share the key-sharing, challenges, story, arcade and
                    // extras commands. Only the first commands differ.
                    if (this.ActiveProfile.Entitlement.Name == StringId.StarterSku)
                    {
                        options.Add(new ControllerCommand(
                                           StringId.MultiPlayerStart,
                                           this.StartMultiPlayer,
                                           (c) => { return this.ActiveProfile.Entitlement.CanHostMultiplayer == FeatureAvailability.Unlocked && showMultiplayer ? CommandState.Enabled : CommandState.Hidden; }));
                    }
                    else
                    {
                        // ViralSku leads with the starter-pack upgrade, which shows only while
                        // CanUpgradeToStarterPack is true, and with a multiplayer entry labelled
                        // as a trial.
                        options.Add(new ControllerCommand(
                                           StringId.StarterPackUpgrade,
                                           this.StartUpgradeFlow,
                                           (c) => { return this.ActiveProfile.Entitlement.CanUpgradeToStarterPack ? CommandState.Enabled : CommandState.Hidden; }));
                        options.Add(new ControllerCommand(
                                           StringId.TryMultiPlayer,
                                           this.StartMultiPlayer,
                                           (c) => { return this.ActiveProfile.Entitlement.CanHostMultiplayer == FeatureAvailability.Unlocked && showMultiplayer ? CommandState.Enabled : CommandState.Hidden; }));
                    }

                    options.Add(new ControllerCommand(
                                       StringId.GiveSteamKeyMenu,
                                       this.GiveSteamkey,
                                       (c) => { return this.ActiveProfile.Entitlement.CanGiveSteamKeys == FeatureAvailability.Unlocked && this.settings.GameServiceSettings.SupportsKeySharing ? CommandState.Enabled : CommandState.Hidden; }));

                    // For these two entitlements, challenges come before story and arcade.
                    options.Add(new ControllerCommand(StringId.Challenges, this.ViewChallenges, (c) => { return challengesCommandState; }));
                    options.Add(new ControllerCommand(
                                       puzzleCommandID,
                                       this.StartPuzzle,
                                       (c) => { return this.ActiveProfile.Entitlement.CanPlayStory != FeatureAvailability.NotAvailable ? CommandState.Enabled : CommandState.Hidden; }));
                    options.Add(new ControllerCommand(
                                       fullMatchId,
                                       this.StartArcade,
                                       (c) => { return this.ActiveProfile.Entitlement.CanPlayStory != FeatureAvailability.NotAvailable ? CommandState.Enabled : CommandState.Hidden; }));
                    options.Add(new ControllerCommand(StringId.ViewExtras, this.ViewExtras, (c) => { return CommandState.Enabled; }));
                }
                else if (this.ActiveProfile.Entitlement.Name == StringId.PartyModeSku)
                {
                    // Party mode offers only multiplayer, leaving party mode, and settings before
                    // the shared trailing commands.
                    options.Add(new ControllerCommand(
                                       StringId.MultiPlayerStart,
                                       this.StartMultiPlayer,
                                       (c) => { return this.ActiveProfile.Entitlement.CanHostMultiplayer == FeatureAvailability.Unlocked && showMultiplayer ? CommandState.Enabled : CommandState.Hidden; }));
                    options.Add(new ControllerCommand(StringId.ExitPartyMode, this.ExitPartyMode, (c) => { return CommandState.Enabled; }));
                    options.Add(new ControllerCommand(StringId.ViewSettings, this.ViewSettings, (c) => { return CommandState.Enabled; }));
                }
                else if (this.ActiveProfile.Entitlement.Name == StringId.StartArcade)
                {
                    // The entitlement named StartArcade lists arcade first and always shows an
                    // upgrade-to-starter-pack command.
                    options.Add(new ControllerCommand(
                                    fullMatchId,
                                    this.StartArcade,
                                    (c) => { return this.ActiveProfile.Entitlement.CanPlayStory != FeatureAvailability.NotAvailable ? CommandState.Enabled : CommandState.Hidden; }));
                    options.Add(new ControllerCommand(
                                    puzzleCommandID,
                                    this.StartPuzzle,
                                    (c) => { return this.ActiveProfile.Entitlement.CanPlayStory != FeatureAvailability.NotAvailable ? CommandState.Enabled : CommandState.Hidden; }));
                    options.Add(new ControllerCommand(StringId.Challenges, this.ViewChallenges, (c) => { return challengesCommandState; }));
                    options.Add(new ControllerCommand(StringId.ViewExtras, this.ViewExtras, (c) => { return CommandState.Enabled; }));
                    options.Add(new ControllerCommand(StringId.UpgradeToStarterPack, this.StartUpgradeFlow, (c) => { return CommandState.Enabled; }));
                }

                // The commands from here to the end are added for every entitlement, so an
                // unrecognised entitlement name gets only these three. SignIn visibility reads the
                // recorded flag, not the live setting.
                options.Add(new ControllerCommand(StringId.SignIn, this.SignIn, (c) => { return this.initialShowSignInValue ? CommandState.Enabled : CommandState.Hidden; }));
                // Hidden when the static unlock flag is already set or when showUnlockEverything
                // is false.
                options.Add(new ControllerCommand(StringId.UnlockEverything, this.UnlockEverything, (c) => { return Overworld.UnlockEverythingHack || !showUnlockEverything ? CommandState.Hidden : CommandState.Enabled; }));
                // showExit is captured when the list is built, so its visibility is fixed until
                // the next rebuild.
                options.Add(new ControllerCommand(StringId.ExitGame, this.ExitGame, (c) => { return showExit ? CommandState.Enabled : CommandState.Hidden; }));
            }

            return options.ToArray();
        }

        /// <summary>Gets the cancel command.</summary>
        /// <returns>The Cancel ICommand.</returns>
        protected override ICommand GetBack()
        {
            // A back command exists only when users can switch accounts and no expo fake profile
            // is in use. Otherwise null is returned and the title has no back action.
            if (this.settings.GameServiceSettings.UsersCanSwitch && !this.settings.ExpoSettings.EnableFakeProfile)
            {
                return new ControllerCommand(StringId.GoBack, this.SignOutUser, (c) => { return CommandState.Enabled; });
            }

            return null;
        }

        private void SignOutUser(IController hostController)
        {
            // Removes the primary profile. ActiveProfile then reflects whatever the manager
            // reports next.
            this.profileManager.RemoveProfile(this.profileManager.PrimaryProfile);
        }

        private void StartPuzzle(IController hostController)
        {
            // Story uses the match mode at index 2 and fresh puzzle settings. The practice-puzzle
            // limits come from the entry at index 3.
            this.settings.MatchModeSettings = this.settings.MatchModesAvailable[2];

            if (this.settings.ExpoSettings.MakePlayerRobotWhenIdleTooLong)
            {
                // Story play turns off reverting the local player to a robot. The multiplayer
                // paths instead turn it on when more than one player is allowed.
                this.settings.LocalPlayerSettings.ShouldRevertToRobot = false;
            }

            this.settings.PuzzleSettings = new PuzzleSettings();

            LimitSettings.UpdateMatchModeLimitSettings(this.profileManager.PrimaryProfile.PracticePuzzleSettings, this.settings.MatchModesAvailable[3].MatchLimitSetting);
            var nextState = this.versus.CreateGameState(GameStateType.Overworld, hostController);
            // The silhouette flags are set only if the created state is an Overworld. Otherwise
            // the state is pushed without them.
            var silhouetteCapableState = nextState as Overworld;
            if (silhouetteCapableState != null)
            {
                silhouetteCapableState.ShowSilhouette = true;
                silhouetteCapableState.SilhouetteStarting = true;
            }

            // The stinger plays before the push, so it starts as the transition begins.
            this.soundPlayer.Play(SoundEffect.StartGameStinger);
            this.NavigateTo(nextState, GameStateChangeType.Push);
        }

        private void StartArcade(IController hostController)
        {
            // Arcade opens mode selection restricted to the single-player mode list.
            this.NavigateTo(new SelectMode(this.settings.SinglePlayerModes, this.versus, hostController, this.settings, this.soundPlayer, this.platformServices, this.profileManager), GameStateChangeType.Push);
        }

        private void ShowMultiPlayerUpsell(IController hostController)
        {
            // Three icons and three blurbs, listed in the same order.
            var features = new IconId[]
            {
                IconId.UpsellNoLimit,
                IconId.UpsellExtras,
                IconId.UpsellModifiers
            };

            var featureDescriptions = new StringId[]
            {
                StringId.TrialNoLimitsBlurb,
                StringId.TrialExtrasBlurb,
                StringId.TrialModifiersBlurb
            };

            // Passed to TrialExpired as the background request: a pop with no target state type.
            var backgroundState = new GameStateChangeRequest?(new GameStateChangeRequest(GameStateType.None, GameStateChangeType.Pop));

            // The upsell treats any entitlement with CanHostMultiplayer Unlocked as satisfying it.
            // It replaces the non-overlay state with IsRootState false and shows the remaining
            // daily matches in the subheader, cast to int for formatting.
            this.NavigateTo(new TrialExpired(this.soundPlayer, this.versus, this.ActiveProfile, hostController, e => e.CanHostMultiplayer == FeatureAvailability.Unlocked, null, backgroundState, this.ActiveProfile.EntitlementManager, StringId.TrialViralTitle, StringId.TrialViralExplanation, StringId.BackKeyPrompt, StringId.TrialArcadeUpgrade, StringId.ViralPackUpgradeBullet1, StringId.ViralPackUpgradeBullet2, StringId.ViralPackUpgradeBullet3, StringId.ViralPackUpgradeBullet4, features, featureDescriptions, true, TrialExpired.UpsellReason.MultiplayerLocked) { Subheader = new StringDescription(StringId.TrialViralRemainingMatches, new object[] { (int)this.ActiveProfile.PlayerSettings.MultiplayerGamesRemaining }), IsRootState = false, App = this.app, ConfirmState = this }, GameStateChangeType.ReplaceNonOverlay);
        }

        private void StartMultiPlayer(IController hostController)
        {
            // Online is chosen only when the platform offers online multiplayer and the
            // entitlement can host online matches. Otherwise a local session is created.
            if (this.settings.GameServiceSettings.OnlineMultiplayerAvailable && this.ActiveProfile.Entitlement.CanHostOnlineMatches)
            {
                ////Online Start Menu
                if (this.ActiveProfile.Entitlement.Name == StringId.ViralSku)
                {
                    var type = this.ActiveProfile.MultiplayerSettings.DefaultModeType;
                    // The enum value of DefaultModeType is used directly as an index into
                    // MatchModesAvailable.
                    this.settings.MatchModeSettings = this.settings.MatchModesAvailable[(int)type];
                    if (this.settings.ExpoSettings.MakePlayerRobotWhenIdleTooLong)
                    {
                        // The local player reverts to a robot when idle only if the mode allows
                        // more than one player.
                        this.settings.LocalPlayerSettings.ShouldRevertToRobot = this.settings.MatchPlayerSettings.MaxPlayers > 1;
                    }

                    this.settings.PuzzleSettings = new PuzzleSettings();

                    //PS HOOK; viral versions hop into platform check
                    this.platformServices.CheckOnlineAllowed(this.GetActivePlayerIds(), (allowed) =>
                    {
                        if (allowed)
                        {
                            this.QuickMatch(hostController);
                        }
                    });
                }
                else
                {
                    // Entitlements other than ViralSku choose an online mode themselves instead of
                    // quick-matching.
                    this.NavigateTo(new SelectMultiplayerMode(this.versus, hostController, this.settings, this.soundPlayer, this.platformServices, this.profileManager), GameStateChangeType.Push);
                }
            }
            else
            {
                var type = this.ActiveProfile.MultiplayerSettings.DefaultModeType;
                this.settings.MatchModeSettings = this.settings.MatchModesAvailable[(int)type];

                if (this.settings.ExpoSettings.MakePlayerRobotWhenIdleTooLong)
                {
                    this.settings.LocalPlayerSettings.ShouldRevertToRobot = this.settings.MatchPlayerSettings.MaxPlayers > 1;
                }

                this.settings.PuzzleSettings = new PuzzleSettings();

                // The local session is created before the Configuring state, so that state has a
                // session to configure.
                this.versus.SessionManager.CreateLocalSession(hostController);

                this.NavigateTo(this.versus.CreateGameState(GameStateType.Configuring, hostController), GameStateChangeType.Push);
            }
        }

        private void QuickMatch(IController hostController)
        {
            // The created state is cast to WaitingOnSession. The ready action set below runs
            // later, once that state is ready, not now.
            var loadingState = this.versus.CreateGameState(GameStateType.WaitingOnSession, hostController) as WaitingOnSession;
            loadingState.OnReadyAction = () =>
            {
                // The mode is made legal for online play before matchmaking starts, so the
                // connection uses an allowed mode.
                this.EnsureModeIsLegal(true);
                this.versus.SessionManager.ConnectToMatchmakingSession(hostController);
            };

            this.NavigateTo(loadingState, GameStateChangeType.Push);
        }
        
        /// <summary>
        /// Checks the profile's default multiplayer mode against the online or local list by linear
        /// search. If it is not in the list, the first entry is used; for example, a default mode
        /// missing from OnlineMultiPlayerModes becomes OnlineMultiPlayerModes[0]. An empty list
        /// throws at that fallback.
        /// </summary>
        private void EnsureModeIsLegal(bool online)
        {
            var profile = this.profileManager.PrimaryProfile;

            //as we change to the different modes, make sure the one we're on is at least a legal mode, and coerce it to be one if it isn't.
            var oldType = profile.MultiplayerSettings.DefaultModeType;
            ModeType? newType = null;

            var validModes = online ? this.settings.OnlineMultiPlayerModes : this.settings.MultiPlayerModes;
            for (var i = 0; i < validModes.Length; i++)
            {
                if (validModes[i] == oldType)
                {
                    newType = oldType;
                    break;
                }
            }

            if (!newType.HasValue)
            {
                newType = validModes[0];
            }

            // Refreshes the same four per-mode limit settings that OnUpdate syncs for pending
            // sessions.
            LimitSettings.UpdateMatchModeLimitSettings(profile.FreeplaySettings, this.settings.MatchModesAvailable[0].MatchLimitSetting);
            LimitSettings.UpdateMatchModeLimitSettings(profile.EliminationSettings, this.settings.MatchModesAvailable[4].MatchLimitSetting);
            LimitSettings.UpdateMatchModeLimitSettings(profile.PuzzleRaceSettings, this.settings.MatchModesAvailable[6].MatchLimitSetting);
            LimitSettings.UpdateMatchModeLimitSettings(profile.TugOfWarSettings, this.settings.MatchModesAvailable[9].MatchLimitSetting);

            // The chosen mode type's enum value indexes MatchModesAvailable, as in
            // StartMultiPlayer.
            this.settings.MatchModeSettings = this.settings.MatchModesAvailable[(int)newType.Value];
            // Marks the match as online or local, matching the list searched above.
            this.settings.MatchPlayerSettings.OnlineSession = online;
            if (this.settings.ExpoSettings.MakePlayerRobotWhenIdleTooLong)
            {
                this.settings.LocalPlayerSettings.ShouldRevertToRobot = this.settings.MatchPlayerSettings.MaxPlayers > 1;
            }

            this.settings.PuzzleSettings = new PuzzleSettings();
        }
        
        /// <summary>
        /// Collects every profile's player id and makes sure the primary profile's id is included.
        /// For example, profiles [A, B] with primary C give [A, B, C]; with primary A they give [A,
        /// B].
        /// </summary>
        private List<PlayerId> GetActivePlayerIds()
        {
            List<PlayerId> ids = new List<PlayerId>();
            bool foundPlayerId = false;
            
            foreach (var profile in this.profileManager.Profiles)
            {
                ids.Add(profile.PlayerId);
                if (profile.PlayerId == this.profileManager.PrimaryProfile.PlayerId)
                {
                    foundPlayerId = true;
                }
            }
            
            if (!foundPlayerId)
            {
                // Appended last only when no listed profile has a matching id.
                ids.Add(this.profileManager.PrimaryProfile.PlayerId);
            }
            
            return ids;
        }

        private void SignIn(IController hostController)
        {
            // The SigningIn screen is pushed only when the platform reports that sign-in UI was
            // shown. Completion arrives through OnSignInComplete.
            if (this.platformOverlay.ShowSignInUX(hostController, this.ActiveProfile, false, this.OnSignInComplete))
            {
                // Cast directly, so CreateGameState must return a SigningIn for this type or an
                // InvalidCastException is thrown.
                this.signingInScreen = (SigningIn)this.versus.CreateGameState(GameStateType.SigningIn, hostController);
                this.NavigateTo(this.signingInScreen, GameStateChangeType.Push);
            }
        }

        private void OnSignInComplete(IController hostController, IPlayerProfile playerProfile)
        {
            // The screen may be null if sign-in completes without SignIn having pushed it.
            if (this.signingInScreen != null)
            {
                this.signingInScreen.OnGotSigninCallback();
                this.signingInScreen = null;
            }

            // The rebuild waits for the next OnUpdate so the new profile state is picked up by a
            // fresh Title.
            this.refreshSelfOnUpdate = true;
        }

        private void RefreshSelf()
        {
            // Replaces this state with a new instance built from the same dependencies. Instance
            // fields start over, including the countdown at 100 and the snapshots taken in Enter
            // and GetOptions; static fields carry over.
            this.NavigateTo(new Title(this.app, this.inputManager, this.versus, this.settings, this.soundPlayer, this.profileManager, this.scoreboardServices, this.platformOverlay, this.platformServices), GameStateChangeType.Replace);
        }

        private void ExitGame(IController hostController)
        {
            // Exiting under ViralSku or the StartArcade entitlement shows a TrialExpired upsell as
            // a root state. Every other entitlement gets a plain confirmation that quits the app.
            if (this.ActiveProfile.Entitlement.Name == StringId.ViralSku)
            {
                var features = new IconId[]
                {
                    IconId.UpsellNoLimit,
                    IconId.UpsellCharacters,
                    IconId.UpsellExtras,
                    IconId.UpsellStory,
                    IconId.UpsellArcade,
                    IconId.UpsellModifiers
                };

                var featureDescriptions = new StringId[]
                {
                    StringId.TrialNoLimitsBlurb,
                    StringId.TrialCharactersBlurb,
                    StringId.TrialExtrasBlurb,
                    StringId.TrialStoryBlurb,
                    StringId.TrialArcadeBlurb,
                    StringId.TrialModifiersBlurb
                };

                // The upsell counts any entitlement other than ViralSku or StartArcade as an
                // upgrade. Six icons and six blurbs are listed in the same order, and the
                // subheader shows the remaining daily matches.
                this.NavigateTo(new TrialExpired(
                    this.soundPlayer, 
                    this.versus, 
                    this.ActiveProfile, 
                    hostController, 
                    featureDescription => featureDescription.Name != StringId.ViralSku && featureDescription.Name != StringId.StartArcade, 
                    null, 
                    null, 
                    this.ActiveProfile.EntitlementManager, 
                    StringId.ThanksForPlaying, 
                    StringId.TrialExitUpsellDescription,
                    StringId.ExitGameKeyPromptFromTrial,
                    StringId.TrialArcadeUpgrade,
                    StringId.StarterPackerUpgradeBullet1,
                    StringId.StarterPackerUpgradeBullet2,
                    StringId.StarterPackerUpgradeBullet3,
                    StringId.ViralPackUpgradeBullet2,
                    features,
                    featureDescriptions,
                    true,
                    TrialExpired.UpsellReason.Unknown) { Subheader = new StringDescription(StringId.TrialViralRemainingMatches, new object[] { (int)this.ActiveProfile.PlayerSettings.MultiplayerGamesRemaining }), IsRootState = true, App = this.app, ConfirmState = this }, GameStateChangeType.ReplaceNonOverlay);
            }
            else if (this.ActiveProfile.Entitlement.Name == StringId.StartArcade)
            {
                // Same upsell as ViralSku but with no characters entry and no remaining-matches
                // subheader.
                var featuresArcade = new IconId[]
                {
                    IconId.UpsellNoLimit,
                    IconId.UpsellExtras,
                    IconId.UpsellStory,
                    IconId.UpsellArcade,
                    IconId.UpsellModifiers
                };

                var featureDescriptionsArcade = new StringId[]
                {
                    StringId.TrialNoLimitsBlurb,
                    StringId.TrialExtrasBlurb,
                    StringId.TrialStoryBlurb,
                    StringId.TrialArcadeBlurb,
                    StringId.TrialModifiersBlurb
                };

                this.NavigateTo(new TrialExpired(
                    this.soundPlayer, 
                    this.versus, 
                    this.ActiveProfile, 
                    hostController, 
                    featureDescription => featureDescription.Name != StringId.ViralSku && featureDescription.Name != StringId.StartArcade, 
                    null, 
                    null, 
                    this.ActiveProfile.EntitlementManager, 
                    StringId.ThanksForPlaying, 
                    StringId.TrialExitUpsellDescription,
                    StringId.ExitGameKeyPromptFromTrial,
                    StringId.TrialArcadeUpgrade,
                    StringId.StarterPackerUpgradeBullet1,
                    StringId.StarterPackerUpgradeBullet2,
                    StringId.StarterPackerUpgradeBullet3,
                    StringId.ViralPackUpgradeBullet2,
                    featuresArcade,
                    featureDescriptionsArcade,
                    true,
                    TrialExpired.UpsellReason.Unknown) { IsRootState = true, App = this.app, ConfirmState = this }, GameStateChangeType.ReplaceNonOverlay);
            }
            else
            {
                // Confirming calls app.Quit and then returns a Replace request with no target
                // state type.
                this.NavigateTo(new ConfirmationMenu(hostController, this.SoundPlayer, this.versus, this.settings, StringId.ExitGameKeyPromptToMainMenu, (versus) => { this.app.Quit(); return new GameStateChangeRequest(GameStateType.None, GameStateChangeType.Replace); }, false), GameStateChangeType.Push);
            }
        }

        private void ViewChallenges(IController argument)
        {
            // Without a profile the command does nothing.
            if (this.ActiveProfile == null)
            {
                return;
            }

            // Opens challenges on the quests lobby state, passing the controller that chose the
            // command.
            this.NavigateTo(new Challenges(this.soundPlayer, this.ActiveProfile, this.versus, this.settings, this.scoreboardServices, this.platformOverlay, LobbyState.Quests, argument, true), GameStateChangeType.Push);
        }

        private void ViewExtras(IController argument)
        {
            // Without a profile the command does nothing.
            if (this.ActiveProfile == null)
            {
                return;
            }

            this.NavigateTo(new SelectExtra(this.versus, this.platformOverlay, this.scoreboardServices, argument, this.profileManager, this.settings, this.soundPlayer, this.platformServices), GameStateChangeType.Push);
        }

        private void UnlockEverything(IController argument)
        {
            // Sets a static flag shared with Overworld. The rebuild that follows hides this
            // command, since its visibility checks the same flag.
            Overworld.UnlockEverythingHack = true;
            this.refreshSelfOnUpdate = true;
        }

        private void StartUpgradeFlow(IController argument)
        {
            // Starts the platform upgrade for the primary player and keeps the returned request.
            // Nothing here waits for it; an entitlement change is picked up by OnUpdate's name
            // comparison.
            this.pendingRequest = this.platformServices.EntitlementManager.AttemptToUpgrade(this.profileManager.PrimaryProfile.PlayerId);
        }

        private void ViewSettings(IController argument)
        {
            // Opens the general options page with the active profile.
            this.NavigateTo(new OptionsMenu(this.ActiveProfile, argument, this.platformOverlay, this.settings, this.soundPlayer, OptionsMenu.OptionsMenuState.General, this.versus, false), GameStateChangeType.Push);
        }

        private void GiveSteamkey(IController argument)
        {
            // Opens key generation for the primary profile, reusing this state's foreground type.
            this.NavigateTo(new GenerateKeyMenu(this.soundPlayer, this.profileManager.PrimaryProfile, argument, this.ForegroundType, false), GameStateChangeType.Push);
        }

        private void ExitPartyMode(IController c)
        {
            // Only switches party mode off; no navigation happens here.
            this.versus.SetPartyMode(false);
        }

        /// <summary>
        /// Only the ViralSku entitlement is limited. When the value from TodayLocaleSpecific is
        /// greater than DateLastPlayed, the stored day is updated and the count resets to 5. The
        /// player is out of games only when the count is exactly 0. Example: stored day older than
        /// today with 0 remaining resets to 5, so the result is false.
        /// </summary>
        private bool TestNumberOfGamesForTrials(IPlayerProfile profile, IController controller)
        {
            bool outOfGames = false;

            if (profile.Entitlement.Name == StringId.ViralSku)
            {
                int yesterday = Constants.TodayLocaleSpecific();
                if (yesterday > profile.PlayerSettings.DateLastPlayed)
                {
                    ////Reset
                    profile.PlayerSettings.DateLastPlayed = yesterday;
                    profile.PlayerSettings.MultiplayerGamesRemaining = 5;
                }

                // Only an exact 0 counts as out of games.
                if (profile.PlayerSettings.MultiplayerGamesRemaining == 0)
                {
                    outOfGames = true;
                }
            }

            // When out of games, this method itself navigates to the upsell, and the caller uses
            // the true result to skip joining the session.
            if (outOfGames)
            {
                var features = new IconId[]
                {
                    IconId.UpsellNoLimit,
                    IconId.UpsellCharacters,
                    IconId.UpsellExtras,
                };

                var featureDescriptions = new StringId[]
                {
                    StringId.TrialNoLimitsBlurb,
                    StringId.TrialCharactersBlurb,
                    StringId.TrialExtrasBlurb,
                };

                // The upsell counts any entitlement other than ViralSku as an upgrade. The
                // subheader shows the remaining match count, which is 0 whenever this runs.
                var trialExpiredMenu = new TrialExpired(
                    this.soundPlayer,
                    this.versus,
                    profile,
                    controller,
                    featureDescription => featureDescription.Name != StringId.ViralSku,
                    null,
                    null,
                    profile.EntitlementManager,
                    StringId.TrialOutOfGames,
                    StringId.TrialOutOfGamesExplanation,
                    StringId.ExitGameKeyPromptFromTrial,
                    StringId.TrialArcadeUpgrade,
                    StringId.ViralPackUpgradeBullet1,
                    StringId.ViralPackUpgradeBullet2,
                    StringId.ViralPackUpgradeBullet3,
                    StringId.ViralPackUpgradeBullet4,
                    features,
                    featureDescriptions,
                    true,
                    TrialExpired.UpsellReason.OutOfMultiplayerGames){ Subheader = new StringDescription(StringId.TrialViralRemainingMatches, new object[] { (int)profile.PlayerSettings.MultiplayerGamesRemaining }), IsRootState = true, App = this.app, ConfirmState = this };

                // Replaces the current non-overlay state instead of pushing, and the upsell is
                // marked as a root state.
                this.NavigateTo(trialExpiredMenu, GameStateChangeType.ReplaceNonOverlay);
            }

            return outOfGames;
        }
    }
}
