/*
 * Builds the whole game when the scene starts and then drives it every frame. Start connects
 * platform services, input controllers, factories, the session manager, crash reporters and
 * culture into one Game. It picks the game's first root, overlay and alert states from the primary
 * profile, its entitlement and any initialization error. Each Update ticks platform services and
 * the game, then UpdateCurrentState turns the game's main, overlay and alert states into prefabs
 * looked up in viewMap, swapping sound groups and choosing each view's parent by its kind. Music,
 * ambience, culture changes and queued puzzle-data loads follow the game's state, and statics such
 * as Game, Versus, SoundPlayer, IsPaused and HasQuit hold that shared state for other code.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using AssetBundles;
using Bellalin.Common.Models;
using Bellalin.Common.Models.Achievements;
using Bellalin.Common.Models.Ads;
using Bellalin.Common.Models.Bragging;
using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.Entitlements;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Games.Modes.Puzzle;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Matches;
using Bellalin.Common.Models.Network.Graphics;
using Bellalin.Common.Models.Network.Messages;
using Bellalin.Common.Models.Network.Presence;
using Bellalin.Common.Models.Notifications;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Brains;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Pooling;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.PuzzleMode;
using Bellalin.Common.Models.Reports;
using Bellalin.Common.Models.Replays;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Sessions;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.Sounds;
using Bellalin.Common.Models.Stats;
using Bellalin.Common.Models.Tracing;
using Bellalin.Common.Models.Utilities;
using Bellalin.Unity.Assets.Ads;
using Bellalin.Unity.Assets.BoardPieces;
using Bellalin.Unity.Assets.Input;
using Bellalin.Unity.Assets.PuzzleMode;
using Bellalin.Unity.Assets.Resources;
using Bellalin.Unity.Assets.Simulations;
using Bellalin.Unity.Assets.Sounds;
using Bellalin.Unity.Assets.Stats;
using Bellalin.Unity.Assets.UI;
using Bellalin.Unity.Assets.UI.ModernUI;
using UnityEngine;
using UnityEngine.UI;
using Bellalin.Unity.Assets.Layout;
using Bellalin.Unity.Assets.Backgrounds;
using Bellalin.Unity.Assets.Graphics;
using Bellalin.Unity.Assets.Presence;
using Bellalin.Unity.Assets.Bragging;
using Bellalin.Unity.Assets.Network.Voice;
using Assets.Replays;
using Assets.Reviews;
using Trace = Bellalin.Common.Models.Tracing.Trace;

namespace Bellalin.Unity.Assets.Games
{
    /// <summary>
    /// The view for the game.
    /// </summary>
    public class GameView : MonoBehaviour
    {
        /// <summary>
        /// Written by UpdateCurrentState on every state change in any of the three slots, so the
        /// most recent change wins: true when that new state is Pausing or an overlay, false
        /// otherwise or when the new state is null.
        /// </summary>
        public static bool IsPaused;

        /// <summary>
        /// Started at the top of Start if it is not already running and stopped at the end of
        /// Start; the two PROFILE log lines report its elapsed milliseconds, so it times startup.
        /// </summary>
        public static Stopwatch Stopwatch = new Stopwatch();

        /// <summary>
        /// Set in OnApplicationQuit; once true, Update returns at once and OnApplicationPause stops
        /// forwarding pause changes.
        /// </summary>
        public static bool HasQuit{ get; set; }

        /// <summary>
        /// The actual <see cref="Game"/> game object.
        /// </summary>
        public static Game Game;

        /// <summary>
        /// Holds the async load of the "UpsellAtlas" resource, started in Start only when the
        /// primary profile's entitlement name is one of four listed names; otherwise Start leaves
        /// it unassigned.
        /// </summary>
        public static ResourceRequest DemoLoader;

        /// <summary>
        /// Assigned at the very end of Start, after the spinner has been deactivated.
        /// </summary>
        public static GameObject TheGlobalSpinner;
        /// <summary>
        /// This flag and the next are set by OnReportPublished; the application quits once both are
        /// true.
        /// </summary>
        private static bool hasPublishedCrashes = false;
        private static bool hasPublishedEvents = false;
        /// <summary>
        /// This is a static so that it can be shared between all games. Its allocation and sound-loading behavior take a
        /// long time so that it would be too slow to keep creating new ones.
        /// </summary>
        public static UnitySoundPlayer SoundPlayer{ get; set; }
        /// <summary>
        /// Assigned in Start to the same Versus instance that is handed to Title, Game, VersusView
        /// and AvatarsView.
        /// </summary>
        public static Versus Versus;
        /// <summary>
        /// These prefab references are mapped to game state types in Start's viewMap; several state
        /// types share one prefab, and the portrait prefabs are not in the map but swapped in by
        /// UpdateCurrentState.
        /// </summary>
        public GameObject AttractingPrefab;
        public GameObject ConfiguringPrefab;
        public GameObject PausingPrefab;
        public GameObject PlayingPrefab;
        public GameObject SelectModePrefab;
        public GameObject SelectMultiplayerModePrefab;
        public GameObject TitlePrefab;
        public GameObject ChallengesPrefab;
        public GameObject ConnectToPendingSessionPrefab;
        public GameObject WaitingOnSessionPrefab;
        public GameObject LobbySettingsPrefab;
        public GameObject OverworldPrefab;
        public GameObject ChallengePortraitPrefab;
        public GameObject LobbyMenuPrefab;
        public GameObject PlayerListMenuPrefab;
        public GameObject PlayerSettingsMenuPrefab;
        public GameObject OnlineSettingsMenuPrefab;
        public GameObject PopupMenuPrefab;
        public GameObject ConfigureModifiersMenuPrefab;
        public GameObject ChallengeUnlockedMenuPrefab;
        public GameObject SkipTokenUnlockedPrefab;
        public GameObject SkipTokenUnlockedPortraitPrefab;
        public GameObject ModifierUnlockedPrefab;
        public GameObject MaxModifierUnlockedPrefab;
        public GameObject PracticePuzzlesDifficultySelectionPrefab;
        public GameObject AvatarUnlockedMenuPrefab;
        public GameObject OptionsMenuPrefab;
        public GameObject CutscenePlayerPrefab;
        public GameObject CreditsPrefab;
        public GameObject EngagementPrefab;
        public GameObject AlertPrefab;
        public GameObject SigningInPrefab;
        public GameObject PairControllerPrefab;
        public GameObject ArcadeTrialExpiredPrefab;
		/// <summary>
		/// Used only by UpdateCurrentState in place of ArcadeTrialExpiredPrefab when the layout is
		/// in portrait mode.
		/// </summary>
		public GameObject ArcadeTrialExpiredPortraitPrefab;
        public GameObject ArcadeLeaderboardPrefab;
		public GameObject ArcadeLeaderboardPortraitPrefab;
        public GameObject GiveSteamKeyTitleMenuPrefab;
        public GameObject RateGameMenuPrefab;
        public GameObject PlayerOutOfLivesPrefab;
        /// <summary>
        /// This sprite and the following material are combined in Start into
        /// RequiredRowGuideView.Glass.
        /// </summary>
        public Sprite GlassSprite;
        public Material GlassMaterial;
        /// <summary>
        /// Deactivated at the end of Start and then shared through the static TheGlobalSpinner.
        /// </summary>
        public GameObject GlobalSpinner;
        /// <summary>
        /// The state objects whose views are shown now, one per slot; UpdateCurrentState compares
        /// them by reference with the game's current states to decide when to rebuild a view.
        /// </summary>
        private IGameState currentMainState;
        /// <summary>
        /// The main state's background as seen on the previous Update; a change while the main
        /// state stays the same forces that state's view to be rebuilt.
        /// </summary>
        private BackgroundType? currentMainBackground;
        private IGameState currentOverlayState;
        private IGameState currentAlertState;
        /// <summary>
        /// The instantiated views for the three slots, replaced or cleared together with their
        /// states by UpdateCurrentState.
        /// </summary>
        private GameObject currentMainStateView;
        private GameObject currentOverlayStateView;
        private GameObject currentAlertStateView;
        private Game game;
        /// <summary>
        /// Indexed by (int)GameStateType; entries left null mean that state type gets no view.
        /// </summary>
        private GameObject[] viewMap;
        /// <summary>
        /// The current background screen name.
        /// </summary>
        private BackgroundType background;
        /// <summary>
        /// Taken from the main camera in Start and also shared through the static SoundPlayer; it
        /// loads and unloads a sound group per game state type.
        /// </summary>
        private UnitySoundPlayer soundPlayer;
        private UnityVoiceChannelFactory voiceChannelFactory;

        /// <summary>
        /// Makes the one-time setup at the top of Update run on the first frame only.
        /// </summary>
        private bool isFirstUpdate = true;
        private PopupManagerView popupManager;
        private GameObject guiRoot;
        /// <summary>
        /// When true, Update does nothing and OnApplicationQuit skips its unsubscribing and
        /// disposal.
        /// </summary>
        private bool isQuitPending = false;
        /// <summary>
        /// Tracks the cursor visibility last applied, so Cursor.visible is written only when
        /// AlwaysHideCursor disagrees with it.
        /// </summary>
        private bool showCursor = true;
        private ISettings settings;
        private IPlayerProfileManager profileManager;
        /// <summary>
        /// The profile whose CultureChanged event is subscribed; the same profile is set as Host on
        /// the sound player and voice channel factory, and all three are cleared together.
        /// </summary>
        private IPlayerProfile profileForCulture;
        /// <summary>
        /// The culture last fully applied through Strings.SetLocaleAsync; desiredCulture below is
        /// the one most recently requested.
        /// </summary>
        private CultureInfo currentCulture;
        private CultureInfo desiredCulture;
        private GameObject popupRoot;
        /// <summary>
        /// The music and ambience last started; they are nullable so a change between no selection
        /// and a selection is detected.
        /// </summary>
        private Music? currentMusic;
        private Music? currentAmbience;
        /// <summary>
        /// Polling closures queued by DoPuzzleModeFactoryIndexMapLoad; Update calls each one per
        /// frame and removes it once it returns true.
        /// </summary>
        private List<System.Func<bool>> puzzleLoadingRequests;

        private EntitlementManager entitlements;
        /// <summary>
        /// The primary profile's entitlement level as of startup or the last reported upgrade;
        /// Update compares against it to detect upgrades.
        /// </summary>
        private int lastSeenEntitlement;
        private PuzzleLoader puzzleLoader;
        /// <summary>
        /// Initialized with the platform type on the first Update and updated every frame after
        /// that.
        /// </summary>
        private PreLoadWatcher preloadWater;
        /// <summary>
        /// Set in Start when the file "AllowCrashesOnDemand.txt" exists; Update then throws an
        /// exception whenever C is pressed.
        /// </summary>
        private bool enableManualCrashes;

        /// <summary>
        /// Order matters here: settings come before everything that takes them, the sound player
        /// and voice channel factory come before SubscribeToCulture sets their Host, the session
        /// manager comes before PresenceManager reads its transport, and Game exists before the
        /// views and BackgroundManager are initialized with it.
        /// </summary>
        public void Start()
        {
            // If the stopwatch was already started elsewhere, the logged times include the time
            // before Start as well.
            if (!Stopwatch.IsRunning)
            {
                Stopwatch.Start();
            }
            UnityEngine.Debug.Log(string.Format("PROFILE|GameView.Start: {0}ms", Stopwatch.ElapsedMilliseconds));

            // These scene objects must exist under these exact names; GameObject.Find returns null
            // when no object matches, and the GetComponent call that follows would then fail.
            this.popupManager = GameObject.Find("Popup").GetComponent<PopupManagerView>();
			this.guiRoot = GameObject.Find("GlobalCanvas");
			this.popupRoot = GameObject.Find("PopupCanvas");
            // Created before LoadPuzzleModeFactory runs, because that call queues its loading
            // closures into this list.
            this.puzzleLoadingRequests = new List<System.Func<bool>>();
            this.puzzleLoader = new PuzzleLoader();
            this.preloadWater = new PreLoadWatcher();

            BlockView.CacheAnimationViews();
            Trace.Writer = new UnityTraceWriter();
            Trace.DefineFilters();
            RequiredRowGuideView.Glass = RequiredRowGuideView.CreateGlass(this.GlassSprite, this.GlassMaterial);

            // Sized by the Max_GameStateType value so every state type's integer value fits as an
            // index; types not assigned below stay null and get no view.
            viewMap = new GameObject[(int)GameStateType.Max_GameStateType];
            viewMap[(int)GameStateType.Attracting] = this.AttractingPrefab;
            viewMap[(int)GameStateType.Challenges] = this.ChallengesPrefab;
            viewMap[(int)GameStateType.Configuring] = this.ConfiguringPrefab;
            viewMap[(int)GameStateType.ConnectToPendingSession] = this.ConnectToPendingSessionPrefab;
            viewMap[(int)GameStateType.LobbyMenu] = this.LobbyMenuPrefab;
            viewMap[(int)GameStateType.Pausing] = this.PausingPrefab;
            viewMap[(int)GameStateType.PlayerListMenu] = this.PlayerListMenuPrefab;
            viewMap[(int)GameStateType.PlayerSettingsMenu] = this.PlayerSettingsMenuPrefab;
            viewMap[(int)GameStateType.Playing] = this.PlayingPrefab;
            viewMap[(int)GameStateType.SelectMode] = this.SelectModePrefab;
            viewMap[(int)GameStateType.SelectMultiplayerMode] = this.SelectMultiplayerModePrefab;
            viewMap[(int)GameStateType.Title] = this.TitlePrefab;
            viewMap[(int)GameStateType.WaitingOnSession] = this.WaitingOnSessionPrefab;
            viewMap[(int)GameStateType.LobbySettingsMenu] = this.LobbySettingsPrefab;
            viewMap[(int)GameStateType.OnlineSettingsMenu] = this.OnlineSettingsMenuPrefab;
            viewMap[(int)GameStateType.Overworld] = this.OverworldPrefab;
            // Alert, CustomAlert, Trial and SignOutConfirmation all share AlertPrefab, and
            // PairController, PairControllerForEngagement and SelectExtra reuse SelectModePrefab;
            // the state object passed to Initialize decides what each shared prefab shows.
            viewMap[(int)GameStateType.Alert] = this.AlertPrefab;
            viewMap[(int)GameStateType.CustomAlert] = this.AlertPrefab;
            viewMap[(int)GameStateType.PopupMenu] = this.PopupMenuPrefab;
            viewMap[(int)GameStateType.ConfigureModifiersMenu] = this.ConfigureModifiersMenuPrefab;
            // UnlockPlayerModifiersMenu reuses the same prefab as ConfigureModifiersMenu.
            viewMap[(int)GameStateType.UnlockPlayerModifiersMenu] = this.ConfigureModifiersMenuPrefab;
            viewMap[(int)GameStateType.ChallengeUnlockedMenu] = this.ChallengeUnlockedMenuPrefab;
            viewMap[(int)GameStateType.AvatarUnlockedMenu] = this.AvatarUnlockedMenuPrefab;
            viewMap[(int)GameStateType.PracticePuzzlesDifficultySelectionMenu] = this.PracticePuzzlesDifficultySelectionPrefab;
            viewMap[(int)GameStateType.ModifierUnlockedMenu] = this.ModifierUnlockedPrefab;
            viewMap[(int)GameStateType.SkipTokenUnlockedMenu] = this.SkipTokenUnlockedPrefab;
            viewMap[(int)GameStateType.MaxModifiersUnlockedMenu] = this.MaxModifierUnlockedPrefab;
            viewMap[(int)GameStateType.OptionsMenu] = this.OptionsMenuPrefab;
            viewMap[(int)GameStateType.CutscenePlayer] = this.CutscenePlayerPrefab;
            viewMap[(int)GameStateType.Credits] = this.CreditsPrefab;
            viewMap[(int)GameStateType.Engagement] = this.EngagementPrefab;
            viewMap[(int)GameStateType.Trial] = this.AlertPrefab;
            viewMap[(int)GameStateType.SigningIn] = this.SigningInPrefab;
            viewMap[(int)GameStateType.PairController] = this.SelectModePrefab;
            viewMap[(int)GameStateType.PairControllerForEngagement] = this.SelectModePrefab;
            viewMap[(int)GameStateType.SelectExtra] = this.SelectModePrefab;
            viewMap[(int)GameStateType.SignOutConfirmation] = this.AlertPrefab;
            viewMap[(int)GameStateType.ArcadeTrialExpired] = this.ArcadeTrialExpiredPrefab;
            viewMap[(int)GameStateType.ArcadeLeaderboard] = this.ArcadeLeaderboardPrefab;
            viewMap[(int)GameStateType.GiveSteamKeysTitleMenu] = this.GiveSteamKeyTitleMenuPrefab;
            viewMap[(int)GameStateType.RateGame] = this.RateGameMenuPrefab;
            viewMap[(int)GameStateType.PlayerOutOfLives] = this.PlayerOutOfLivesPrefab;

            // A single shared instance; the ad manager and review maker are attached to it before
            // anything else asks for them.
            var platformServices = PlatformServicesView.Instance;

            platformServices.OnGameStart();
            platformServices.IsTablet = AssetBundleLoader.IsTablet();
            platformServices.AdManager = new UnityAdManager();
            platformServices.ReviewMaker = new RateBoxReviewMaker();

            PoolManager.Initialize(platformServices.GameServiceSettings);

            // For the listed platform types a log file is started with the build version and UTC
            // start time; File.WriteAllText replaces any existing file, so each launch starts it
            // fresh.
            switch (platformServices.GameServiceSettings.PlatformServicesType)
            {
                case PlatformServicesType.Steam:
                case PlatformServicesType.SteamGoG:
                case PlatformServicesType.SteamGiveAway:
                case PlatformServicesType.WindowsStore:
                case PlatformServicesType.XBox:
                case PlatformServicesType.XBoxInBox:
                    File.WriteAllText("DramelixLogs.txt", string.Format("Version: {0}. Starting on: {1}\r\n", FileVersionInfo.Version, System.DateTime.UtcNow));
                    break;
            }

            // With neither local nor online multiplayer available, at most one modifier can be
            // active at once, and the modifier-unlocked menu switches to an alternate unlock
            // string.
            if (!platformServices.GameServiceSettings.LocalMultiplayerAvailable && !platformServices.GameServiceSettings.OnlineMultiplayerAvailable)
            {
                UnlockableSettings.MaxConcurrentModifiersPossible = 1;
                ModifierUnlockedMenu.UnlockedStringToUse = StringId.ModifierSkipTokenHasBeenUnlockedOSX;
            }

            settings = new Settings(platformServices.GameServiceSettings);
            GameServiceSettings serviceSettings = settings.GameServiceSettings;
            // Analytics is only ever switched on here, never off; a false setting leaves
            // Trace.UseAnalytics at whatever value it already had.
            if (serviceSettings.UseAnalytics)
            {
                Trace.UseAnalytics = true;
            }

            AchievementTracker.Instance = new AchievementTracker(platformServices);

            // Camera.main finds the camera tagged MainCamera; the sound player and, later, the
            // voice channel factory must be components on it.
            this.soundPlayer = Camera.main.GetComponent<UnitySoundPlayer>();
            GameView.SoundPlayer = this.soundPlayer;
            platformServices.SetResolvers(new UnityBragResolver(), UnityScheduler.Instance);
            this.entitlements = platformServices.EntitlementManager;
            // With the setting on, one vertical sync per frame is forced; with it off, the quality
            // setting is left alone.
            if (serviceSettings.AlwaysUseVSync)
            {
                QualitySettings.vSyncCount = 1;
            }
            serviceSettings.ScreenManager = LayoutManager.Instance;
            serviceSettings.IsInPortraitMode = LayoutManager.Instance.IsInPortraitMode();
            // Platform controllers go in first, the keyboard after them, and the touch controller
            // last; that order decides which controller the search below picks as active.
            var controllers = new List<IController>();
            foreach (var controller in platformServices.CreateControllers(new UnityControllerFactory()))
            {
                controllers.Add(controller);
            }
            var platformType = serviceSettings.PlatformType;
            NullController.Instance.PlatformInputType = platformType;
            if (serviceSettings.KeyboardUsageAvailable)
            {
                controllers.Add(new KeyboardController());
            }

            // Determine which controller is active
            IController activeController = null;
            // The first connected controller in list order wins. For example, with a platform
            // gamepad and the keyboard both connected, the gamepad is chosen; the touch controller
            // is not in the list yet and so is never chosen. If nothing is connected,
            // activeController stays null and is passed as null to FatalError and TrialExpired.
            for (int c = 0; c < controllers.Count; c++)
            {
                controllers[c].TestForControllerConnected();
                if (controllers[c].IsConnected)
                {
                    activeController = controllers[c];
                    break;
                }
            }

            // Create the touch controller.
            IController linkedTouchController = null;
            // The linked controller is searched by Id among the platform and keyboard controllers
            // only; with no match it stays null.
            if (serviceSettings.TouchOrMouseUsageAvailable && serviceSettings.LinkedTouchController != ControllerId.None)
            {
                foreach (var controller in controllers)
                {
                    if (controller.Id == serviceSettings.LinkedTouchController)
                    {
                        linkedTouchController = controller;
                        break;
                    }
                }
            }
            // The touch controller is always built, but it only reaches the input manager when
            // touch or mouse use is available.
            var touchController = new TouchController(serviceSettings.TouchOrMouseUsageAvailable, linkedTouchController);
            if (serviceSettings.TouchOrMouseUsageAvailable)
            {
                controllers.Add(touchController);
            }

            // A null repository is used by default; only platforms that support replays swap in
            // the recording component found in the scene.
            IRecordingRepository recordingRepository = new NullRecordingRepository();
            if (platformServices.GameServiceSettings.SupportsReplays)
            {
                var repository = GameObject.Find("EveryplayRecordingRepository").GetComponent<EveryplayRecordingRepository>();
                repository.Settings = this.settings;
                recordingRepository = repository;
            }
            // The input manager receives the complete controller list, touch included when
            // available.
            var inputManager = new InputManager(controllers);

            var playerBrainFactory = new PlayerBrainFactory(inputManager, this.settings);
            var networkMessageFactory = new NetworkMessageFactory();
            var notificationFactory = new NotificationFactory(this.settings);
            var notificationManager = new NotificationManager();

            var pictureFactory = new UnityPictureFactory();
            var playerProfileFactory = platformServices.CreatePlayerProfileFactory(pictureFactory, this.settings);
            var playerFactory = new PlayerFactory(playerBrainFactory, playerProfileFactory);
            // Returns at once with the index-map loads only queued; they complete over later
            // frames in Update, which is why puzzleModeFactory.IsReady is checked below.
            var puzzleModeFactory = LoadPuzzleModeFactory();
            var simulationFactory = new SimulationFactory(this.soundPlayer, this.settings, puzzleModeFactory, recordingRepository);
            this.voiceChannelFactory = Camera.main.GetComponent<UnityVoiceChannelFactory>();
            var presenceFactory = new UnityPresenceFactory(serviceSettings.PresenceDetailLevel);
            ISessionManager sessionManager = platformServices.CreateSessionManager(inputManager,
                                                                     notificationFactory,
                                                                     networkMessageFactory,
                                                                     notificationManager,
                                                                     pictureFactory,
                                                                     playerFactory,
                                                                     puzzleModeFactory,
                                                                     this.settings,
                                                                     this.voiceChannelFactory,
                                                                     presenceFactory);

            var platformOverlay = platformServices.PlatformOverlay;
            // Falls back to a local scoreboard service when the platform provides none.
            var scoreboardService = platformServices.ScoreboardService ?? new UnityScoreboardService();
            IMatchFactory matchFactory = new MatchFactory(this.settings,
                                                         simulationFactory,
                                                         scoreboardService,
                                                         this.soundPlayer,
                                                         platformOverlay,
                                                         recordingRepository,
                                                         platformServices.EventTracker);
            // The primary profile can be null here, for example when no user is signed in yet;
            // every later use of profile checks for that.
            this.profileManager = playerProfileFactory.ProfileManager;
            IPlayerProfile profile = this.profileManager.PrimaryProfile;
            // Unsubscribed again in OnApplicationQuit.
            this.profileManager.ProfilesChanged += OnProfilesChanged;
            if (platformServices.EventTracker != null && profile != null)
            {
                platformServices.EventTracker.SetPrimaryUser(profile.PlayerId);
            }
            
            //setup Crash reporting
            Trace.CrashReporters = new List<ICrashReporter>();
            // Only platform-specific reporters are registered; the list stays empty when the
            // settings provide none.
            if( serviceSettings.PlatformSpecificCrashReporters != null )
            {
                for( int i = 0; i < serviceSettings.PlatformSpecificCrashReporters.Length; i++ )
                {
                    Trace.CrashReporters.Add( serviceSettings.PlatformSpecificCrashReporters[i] );
                }
            }
            // Each reporter is set up first and then given the build version, the primary profile
            // (which may be null) and the platform type.
            foreach( ICrashReporter crashReporter in Trace.CrashReporters )
            {
                crashReporter.Setup();
                crashReporter.BuildVersion = FileVersionInfo.Version;
                crashReporter.PrimaryUser = profile;
                crashReporter.PlatformServiceType = serviceSettings.PlatformServicesType;
            }
            // Every Unity log message from now on reaches OnGlobalException until
            // OnApplicationQuit removes the handler.
            UnityEngine.Application.logMessageReceived += OnGlobalException;


            // With a profile, its culture is applied and its later culture changes are followed;
            // without one, the default culture constant is used, falling back to the thread's
            // current culture when that constant is null.
            if (profile != null)
            {
                this.SubscribeToCulture(profile);
            }
            else
            {
                this.SetCulture(Bellalin.Common.Models.Players.Constants.DefaultCulture ?? CultureInfo.CurrentCulture);
            }
            var presenceManager = new PresenceManager(serviceSettings.PresenceDetailLevel,
                                                      serviceSettings.MinSecondsBetweenPresenceChangedCalls,
                                                      serviceSettings.TargetAverageSecondsBetweenPresenceChangedCalls,
                                                      sessionManager.NetworkTransport,
                                                      networkMessageFactory,
                                                      presenceFactory,
                                                      profileManager);

            Versus versusAttack = new Versus(this.profileManager,
                                             matchFactory,
                                             inputManager,
                                             notificationFactory,
                                             notificationManager,
                                             platformServices,
                                             sessionManager,
                                             this.settings,
                                             this.soundPlayer,
                                             puzzleModeFactory,
                                             presenceFactory,
                                             new RandomHelper(),
                                             recordingRepository);
            Versus = versusAttack;
            var application = new UnityApplication();
            var initializationError = platformServices.InitializationError;
            // Whatever stays null here becomes an empty slot in Game; each branch below fills only
            // the slots it needs.
            IGameState overlay = null;
            IGameState alert = null;
            IGameState root = null;

            this.SetDefaultCulture(platformServices);

            // Title is built in every case because it serves as the alert, as TrialExpired's
            // confirm state, or as FatalError's follow-up state.
            Title title = new Title(application,
                                    inputManager,
                                    versusAttack,
                                    this.settings,
                                    this.soundPlayer,
                                    this.profileManager,
                                    scoreboardService,
                                    platformOverlay,
                                    platformServices);

            // On an initialization error the root is a FatalError, the alert is the title, and no
            // Engagement overlay is created.
            if (initializationError != StringId.None)
            {
                alert = title;
                root = new FatalError(versusAttack,
                                      platformOverlay,
                                      application,
                                      activeController,
                                      this.soundPlayer,
                                      this.settings,
                                      initializationError,
                                      title);
            }
            else
            {
                // Engagement is shown when there is no profile, users can switch, the puzzle data
                // has not loaded yet, or a culture change is in progress.
                if (profile == null || serviceSettings.UsersCanSwitch || !puzzleModeFactory.IsReady || GameStateBase.ChangingCulture)
                {
                    overlay = new Engagement(versusAttack, platformOverlay, this.profileManager, puzzleModeFactory, this.settings, title);
                }

                // For example, with a profile, ready puzzle data, no culture change and
                // UsersCanSwitch true, the overlay is Engagement and the alert is the title; with
                // no profile, the alert slot gets the same Engagement object as the overlay.
                if (profile != null && puzzleModeFactory.IsReady && !GameStateBase.ChangingCulture)
                {
                    alert = title;
                }
                else
                {
                    alert = overlay;
                }

                if (profile != null)
                {
                    // The startup level becomes the baseline, so Update reports only rises that
                    // happen after launch.
                    var entitlement = profile.Entitlement;
                    lastSeenEntitlement = entitlement.Level;
                    if (entitlement.Name == StringId.EntitlementLevelOneName ||
                        entitlement.Name == StringId.EntitlementLevelTwoName ||
                        entitlement.Name == StringId.EntitlementFreeName ||
                        entitlement.Name == StringId.EntitlementLevelFourName)
                    {
                        // The atlas load is only started here; whatever uses DemoLoader checks it
                        // later.
                        DemoLoader = UnityEngine.Resources.LoadAsync<GameObject>("UpsellAtlas");
                    }

                }
                // A profile on the LevelOne entitlement starts on a TrialExpired alert instead of
                // the title, and its CharacterIndex is set to 12; the branch below resets 12 back
                // to 0 once the entitlement is anything else.
                if (profile != null && profile.Entitlement.Name == StringId.EntitlementLevelOneName)
                {
                    // Leaving the alert navigates to the title screen.
                    GameStateChangeRequest alertExitRequest
                        = new GameStateChangeRequest(GameStateType.Title,
                                                     GameStateChangeType.NavigateTo);

                    profile.CharacterIndex = 12;

                    alert = new TrialExpired(this.soundPlayer,
                                             versusAttack,
                                             profile,
                                             activeController,
                                             (entitlement) => { return entitlement.Name != StringId.EntitlementLevelOneName; },
                                             null,
                                             alertExitRequest,
                                             this.entitlements,
                                             StringId.TrialHasEndedHeader,
                                             StringId.TrialHasEndedSeeAllFeat,
                                             StringId.TrialHasEndedMayContain,
                                             StringId.TrialHasEndedEntitlementName,
                                             StringId.TrialHasEndedBenefit,
                                             StringId.TrialHasEndedCost,
                                             StringId.TrialUpsellCaption,
                                             StringId.TrialDismissCaption,
                                             new IconId[] { IconId.TrialBenefitTime,
                                                 IconId.TrialBenefitBonusMoves,
                                                 IconId.TrialBenefitMatchTypes,
                                                 IconId.TrialBenefitEquations,
                                                 IconId.TrialBenefitBig,
                                                 IconId.TrialBenefitProfile
                                             },
                                             new StringId[] { StringId.TrialEntitlementBenefitTime,
                                                 StringId.TrialEntitlementBenefitBonusMoves,
                                                 StringId.TrialEntitlementBenefitMatchTypes,
                                                 StringId.TrialEntitlementBenefitEquations,
                                                 StringId.TrialEntitlementBenefitBig,
                                                 StringId.TrialEntitlementBenefitProfile
                                             },
                                             true,
                                             TrialExpired.UpsellReason.Count)
                    {
                        // The subheader carries the profile's count of multiplayer games
                        // remaining, and IsRootState marks this alert as the root state.
                        Subheader = new StringDescription(StringId.DemoModePlayGamesRemaining, new object[] { profile.PlayerSettings.MultiplayerGamesRemaining }),
                        IsRootState = true,
                        App = application,
                        ConfirmState = title,
                        Settings = this.settings,
                        PlatformOverlay = platformOverlay
                    };
                }
                else if (profile != null && profile.CharacterIndex == 12)
                {
                    // The player is no longer a demo player. Force them back to the starting wisp.
                    profile.CharacterIndex = 0;
                }
            }

            // Adds the main TextMesh Pro font to the global fallback list, so text whose glyphs
            // are missing from another font can use this font's glyphs.
            TMPro.TMP_Settings.instance.fallbackFontAssets.Add(Bellalin.Unity.Assets.UI.ModernUI.Fonts.Instance.MainTMPFont);

            this.game = new Game(this.profileManager,
                                 overlay,
                                 alert,
                                 root,
                                 inputManager,
                                 versusAttack,
                                 this.settings,
                                 sessionManager,
                                 scoreboardService,
                                 presenceManager,
                                 platformServices,
                                 soundPlayer);
            // Published through the static so other code, such as OnGlobalException, can reach the
            // running game.
            Game = this.game;
            // The child must be named "Versus", and AvatarsView must sit on the same GameObject as
            // VersusView.
            VersusView versusView = this.transform.FindChild("Versus").GetComponent<VersusView>();
            versusView.Initialize(versusAttack);
            AvatarsView avatarsView = versusView.gameObject.GetComponent<AvatarsView>();
            avatarsView.Initialize(versusAttack);

            // Builds the first views with the same routine Update uses; the alert slot is synced
            // last so its view is created after the others.
            UpdateCurrentState(this.game.CurrentMainState, ref this.currentMainState, ref this.currentMainStateView);
            UpdateCurrentState(this.game.CurrentOverlayState, ref this.currentOverlayState, ref this.currentOverlayStateView);
            UpdateCurrentState(this.game.CurrentAlertState, ref this.currentAlertState, ref this.currentAlertStateView);

            // BroadcastMessage reaches the BackgroundImage object and all its children, while
            // SendMessage reaches only components on the PopupCanvas object itself.
            GameObject.Find("BackgroundImage").BroadcastMessage("Initialize", this.game);
            GameObject.Find("PopupCanvas").SendMessage("Initialize", notificationManager);

            // Pending sessions are only looked for when startup succeeded.
            if (initializationError == StringId.None)
            {
                sessionManager.CheckForPendingSessions();
            }

            // Lets touches also raise Unity's mouse events, so mouse-driven UI code responds to
            // touch.
            UnityEngine.Input.simulateMouseWithTouches = true;

            this.GetComponent<BackgroundManager>().Initialize(this.game);
            this.game.ProcessAlerts();
            UnityEngine.Debug.Log(string.Format("PROFILE|Finish GameView.Start: {0}ms", Stopwatch.ElapsedMilliseconds));
            // Stopped once startup is done, so later reads of the shared stopwatch give the
            // startup time.
            GameView.Stopwatch.Stop();

            // The file is looked up relative to the working directory.
            this.enableManualCrashes = File.Exists("AllowCrashesOnDemand.txt");

            this.GlobalSpinner.SetActive(false);
            GameView.TheGlobalSpinner = this.GlobalSpinner;
            // This coroutine only waits until the asset bundle loader is initialized and the title
            // view has preloaded.
            StartCoroutine(this.PreloadAssetBundles());
        }

        /// <summary>
        /// Fills the given profile with a large amount of data: every level of worlds 0 through 11
        /// is marked completed with the value 1000, each persisted stat gets a random value between
        /// 0 and 1500, and four modes get identical limit settings.
        /// </summary>
        private static void CreateBigSaveFile(IPlayerProfile host)
        {
            for (int w = 0; w < 12; w++)
            {
                // Which world object is returned depends on the game service settings and on
                // whether the profile's entitlement has story play unlocked.
                World world = Overworld.GetWorld(PlatformServicesView.Instance.GameServiceSettings, w, host.Entitlement.CanPlayStory == FeatureAvailability.Unlocked);
                for (int l = 0; l < world.Levels.Length; l++)
                {
                    Level level = world.Levels[l];
                    host.MarkCurrentLevelAsCompleted(level.Id, 1000);
                }
            }

            for (int i = 0; i < StatTracker.PersistedStats.Length; i++)
            {
                StatType stat = StatTracker.PersistedStats[i];
                host.Stats.Set(stat, RandomHelper.RandomBetweenInt(0, 1500));
            }

            // The four modes receive separate LimitSettings instances with identical values, so
            // changing one mode's settings later does not affect the others.
            host.PlayerSettings.FreeplaySettings = new LimitSettings() { BlockBadMoves = true, IsRubberBandingEnabled = false, SelectedOptionIndex = 1, SlowDownFinalShot = false, UseSameBoards = true };
            host.PlayerSettings.EliminationSettings = new LimitSettings() { BlockBadMoves = true, IsRubberBandingEnabled = false, SelectedOptionIndex = 1, SlowDownFinalShot = false, UseSameBoards = true };
            host.PlayerSettings.PuzzleRaceSettings = new LimitSettings() { BlockBadMoves = true, IsRubberBandingEnabled = false, SelectedOptionIndex = 1, SlowDownFinalShot = false, UseSameBoards = true };
            host.PlayerSettings.TugOfWarSettings = new LimitSettings() { BlockBadMoves = true, IsRubberBandingEnabled = false, SelectedOptionIndex = 1, SlowDownFinalShot = false, UseSameBoards = true };
            host.PlayerSettings.MultiplayerSettings = new MultiplayerSettings() { DefaultModeType = ModeType.BattleMode, BattleModeLastPlayed = ModeType.Freeplay };
        }

        /// <summary>
        /// Callback from Unity. Called when the game is paused or resumed.
        /// </summary>
        /// <param name="isPaused"></param>
        public void OnApplicationPause(bool isPaused)
        {
            // Pause changes are forwarded only when the platform overlay implements
            // IApplicationEventSink and the application has not quit.
            if (!GameView.HasQuit && PlatformServicesView.Instance.PlatformOverlay is IApplicationEventSink)
            {
                (PlatformServicesView.Instance.PlatformOverlay as IApplicationEventSink).SetIsApplicationPaused(isPaused);
            }
        }

        /// <summary>
        /// Callback from Unity. Called when Unity is shutting down.
        /// </summary>
        public void OnApplicationQuit()
        {
            // The log handler is removed first, so messages logged during shutdown no longer reach
            // the crash reporters.
            Application.logMessageReceived -= OnGlobalException;
            GameView.HasQuit = true;

            // When a quit is pending, this skips the unsubscribing and the disposal of the
            // platform services.
            if (!this.isQuitPending)
            {
                // Unsubscribing here undoes the ProfilesChanged subscription made in Start.
                if (this.profileManager != null) // This shouldn't be null, unless crash occurs
                {
                    this.profileManager.ProfilesChanged -= OnProfilesChanged;
                }

                // Clearing profileForCulture here means a later OnProfilesChanged would see no
                // subscribed profile.
                if (this.profileForCulture != null)
                {
                    this.profileForCulture.CultureChanged -= OnCultureChanged;
                    this.profileForCulture = null;
                }
                ((System.IDisposable)PlatformServicesView.Instance).Dispose();
            }
        }

        /// <summary>
        /// Quits only after both a crash report and an event report have been published, in either
        /// order. For example, an event report followed by a crash report quits on the second call.
        /// Neither flag is ever reset.
        /// </summary>
        public static void OnReportPublished(bool isCrashReport)
        {
            if( isCrashReport )
            {
                GameView.hasPublishedCrashes = true;
            }
            else
            {
                GameView.hasPublishedEvents = true;
            }
            if( hasPublishedCrashes && hasPublishedEvents )
            {
                Application.Quit();
            }
        }
	

        /// <summary>
        /// Callback from Unity. Called every frame the game updates.
        /// </summary>
        public void Update()
        {
            // Once a quit is pending or has happened, nothing more is ticked.
            if (this.isQuitPending || GameView.HasQuit)
            {
                return;
            }

            // The analytics id is set from the device's unique identifier, and preloadWater is
            // initialized with the platform type, on the first frame only.
            if (this.isFirstUpdate)
            {
				Analytics.UniqueId = SystemInfo.deviceUniqueIdentifier;
                this.isFirstUpdate = false;
                this.preloadWater.Init(PlatformServicesView.Instance.GameServiceSettings.PlatformType);
            }

            // Removing an entry leaves i unchanged so the next entry slides into that index. For
            // example, with requests A, B and C where A and C are finished: A is removed at index
            // 0, B stays and i becomes 1, C is removed, and only B is kept for the next frame.
            if (this.puzzleLoadingRequests.Count > 0)
            {
                int i = 0;
                while (i < this.puzzleLoadingRequests.Count)
                {
                    if (this.puzzleLoadingRequests[i]())
                    {
                        this.puzzleLoadingRequests.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
            }

            // Platform services tick before the game, so the game sees their updates from the same
            // frame.
            PlatformServicesView.Instance.Update(Time.deltaTime);
			
            // The game advances before the views are synced, so state changes made this frame show
            // up in the same frame.
            this.game.Update(Time.deltaTime);
            
            // Slots are synced in the order overlay, main, alert; because each change rewrites
            // IsPaused, the alert slot's change wins when several change in one frame.
            this.UpdateCurrentState(this.game.CurrentOverlayState, ref this.currentOverlayState, ref this.currentOverlayStateView);
            // The same main state asking for another background of its own (the map changing
            // worlds) gets its view built anew for it.
            BackgroundType? mainBackground = this.game.CurrentMainState == null ? null : this.game.CurrentMainState.BackgroundType;
            // Passing null first tears down the old view and unloads its sound group; the call
            // below then sees a mismatch and builds a fresh view. For example, the main state
            // staying the same while its background goes from MM1 to MM2 gets a new view. Both
            // backgrounds must have values for this to happen.
            if (this.game.CurrentMainState == this.currentMainState && mainBackground.HasValue && this.currentMainBackground.HasValue && mainBackground != this.currentMainBackground)
            {
                this.UpdateCurrentState(null, ref this.currentMainState, ref this.currentMainStateView);
            }
            this.currentMainBackground = mainBackground;
            this.UpdateCurrentState(this.game.CurrentMainState, ref this.currentMainState, ref this.currentMainStateView);
            this.UpdateCurrentState(this.game.CurrentAlertState, ref this.currentAlertState, ref this.currentAlertStateView);
            // The game's background is copied every frame it changes; it supplies the music when
            // the game selects none.
            if (this.background != this.game.CurrentBackground)
            {
                this.background = this.game.CurrentBackground;
            }

            // Process audio state
            Music? music = this.game.CurrentMusic ?? background.ToMusic();
            // The value and the HasValue flag are both compared, so a change from no music to the
            // default enum value still counts. Play always receives GetValueOrDefault, so a null
            // selection passes the enum's default value.
            if (music.GetValueOrDefault() != this.currentMusic.GetValueOrDefault() || music.HasValue ^ this.currentMusic.HasValue)
            {
                this.currentMusic = music;
                this.soundPlayer.Play(music.GetValueOrDefault());
            }
            Music? ambience = this.game.CurrentAmbience;
            // Ambience that becomes null is stopped outright; any other change starts the new
            // ambience.
            if (!ambience.HasValue && this.currentAmbience.HasValue)
            {
                this.currentAmbience = null;
                this.soundPlayer.StopAmbience();
            }
            else if (ambience.GetValueOrDefault() != this.currentAmbience.GetValueOrDefault() || ambience.HasValue ^ this.currentAmbience.HasValue)
            {
                this.currentAmbience = ambience;
                this.soundPlayer.PlayAmbience(ambience.GetValueOrDefault());
            }

            // Cursor.visible is written only when the stored flag disagrees with the setting. For
            // example, showCursor true with AlwaysHideCursor true hides the cursor and stores
            // false, after which nothing is written until the setting changes.
            if (this.showCursor == this.settings.ExpoSettings.AlwaysHideCursor)
            {
                this.showCursor = !this.settings.ExpoSettings.AlwaysHideCursor;
                Cursor.visible = this.showCursor;
            }

            // Portrait mode is re-read every frame so layout-dependent code follows device
            // rotation.
            this.settings.GameServiceSettings.IsInPortraitMode = LayoutManager.Instance.IsInPortraitMode();

            // The profiles' save countdowns run only while a player repository exists.
            if (PlayerRepositoryBase.Instance != null)
            {
                PlayerRepositoryBase.Instance.Update(Time.deltaTime);
                
                IEnumerable<IPlayerProfile> profiles = this.profileManager.Profiles;
                foreach (IPlayerProfile profile in profiles)
                {
                    if (profile.Stats.TimeSinceLastSave > 0f)
                    {
                        // Counts down without going below zero. For example, 0.3 seconds left with
                        // a 0.5 second frame leaves 0.
                        profile.Stats.TimeSinceLastSave = Mathf.Max(0f, profile.Stats.TimeSinceLastSave - Time.deltaTime);
                    }
                }
            }

            // The lives manager gets the first profile in the manager's enumeration, or null when
            // there are no profiles.
            if (LivesManager.Instance != null)
            {
                IPlayerProfile primaryProfile = null;
                foreach(IPlayerProfile profile in this.profileManager.Profiles)
                {
                    primaryProfile = profile;
                    break;
                }
                LivesManager.Instance.Update(primaryProfile, Time.deltaTime);
            }

            ResourceLoader.Update();
            this.entitlements.Update(Time.deltaTime);
            MenuItemView.UpdateGlobalButtons();

            this.preloadWater.Update();
            
            // Only a rise in the entitlement level counts, and level 110 is excluded. For example,
            // a stored level of 2 and a current level of 3 is reported as TimerReset, unless
            // Game.LastUpsellReason holds something other than Count, in which case that reason is
            // reported.
            if (PlayerProfileManager.Instance.PrimaryProfile != null)
            {
                var entitlement = PlayerProfileManager.Instance.PrimaryProfile.Entitlement;
                if (entitlement.Level != this.lastSeenEntitlement &&
                    entitlement.Level != 110 &&
                    entitlement.Level > this.lastSeenEntitlement)
                {
                    var upsellReason = TrialExpired.UpsellReason.TimerReset;
                    if (Game.LastUpsellReason != TrialExpired.UpsellReason.Count)
                    {
                        upsellReason = Game.LastUpsellReason;
                    }
                    // When an event tracker exists, the upgrade is reported with the old and new
                    // levels, and the new level is stored as seen.
                    if (PlatformServicesView.Instance.EventTracker != null)
                    {
                        PlatformServicesView.Instance.EventTracker.SkuUpgraded(PlayerProfileManager.Instance.PrimaryProfile.PlayerId, lastSeenEntitlement, entitlement.Level, upsellReason);
                        this.lastSeenEntitlement = entitlement.Level;
                    }
                }
            }

            // Requires the AllowCrashesOnDemand.txt file at startup; the exception then travels
            // through Unity's log to OnGlobalException and the crash reporters.
            if (this.enableManualCrashes && UnityEngine.Input.GetKeyDown(KeyCode.C))
            {
                throw new System.Exception("Testing uncaught exceptions");
            }
        }

        /// <summary>
        /// Updates the current view if the state has changed.
        /// </summary>
        /// <param name="newState"></param>
        /// <param name="currentState"></param>
        /// <param name="currentStateView">The view of the current state, replaced when the state changes.</param>
        private void UpdateCurrentState(IGameState newState, ref IGameState currentState, ref GameObject currentStateView)
        {
            // States are compared by reference; the same routine serves the main, overlay and
            // alert slots through the ref parameters.
            if (currentState == newState)
            {
                return; // nothing to do
            }

            // The old state's sound group is unloaded before the new one is loaded, even when both
            // states have the same type.
            if (currentState != null)
            {
                this.soundPlayer.UnloadSoundGroup(currentState.GameStateType);
            }

            if (newState != null)
            {
                this.soundPlayer.LoadSoundGroup(newState.GameStateType);
            }

            // This static is rewritten on every change in any slot, so a null new state clears it.
            IsPaused = (newState != null) && (newState.GameStateType == GameStateType.Pausing || newState.IsOverlay);
            // Any new non-overlay state clears the global buttons; overlays keep the ones already
            // registered.
            if (newState != null && newState.IsOverlay == false)
            {
                MenuItemView.ClearGlobalButtons();
            }

            // Strip views are handed to the popup manager to hide, except when the incoming state
            // is an alert, which replaces them at once; every other view gets an optional
            // SoftDestroyChildren message and is then destroyed.
            if (currentStateView != null)
            {
                if (currentState.UsesStrip &&
                    (newState == null ||
                    !newState.IsAlert)) // handle alerts separately
                {
                    this.popupManager.Hide(currentState, currentStateView, newState);
                }
                else
                {
                    currentStateView.SendMessage("SoftDestroyChildren", SendMessageOptions.DontRequireReceiver);
                    Destroy(currentStateView);
                }
                currentStateView = null;
            }

            if (newState != null)
            {
                // The outgoing state is kept so the popup manager can show the new strip relative
                // to it.
                IGameState lastState = currentState;
                GameStateType gameStateType = newState.GameStateType;

                currentState = newState;
                // A state type beyond the map or with no prefab still becomes the current state
                // but gets no view.
                if ((int)gameStateType < this.viewMap.Length && null != viewMap[(int)gameStateType])
                {
                    GameObject prefab = viewMap[(int)gameStateType];
                    // In portrait layout three state types swap in their portrait prefabs; all
                    // others use the mapped prefab.
                    if (gameStateType == GameStateType.ArcadeLeaderboard && LayoutManager.Instance.IsInPortraitMode())
                    {
                        prefab = this.ArcadeLeaderboardPortraitPrefab;
                    }
					else if (gameStateType == GameStateType.ArcadeTrialExpired && LayoutManager.Instance.IsInPortraitMode())
					{
						prefab = this.ArcadeTrialExpiredPortraitPrefab;
					}
                    else if (gameStateType == GameStateType.SkipTokenUnlockedMenu && LayoutManager.Instance.IsInPortraitMode())
                    {
                        prefab = this.SkipTokenUnlockedPortraitPrefab;
                    }
                    currentStateView = Instantiate(prefab) as GameObject;

                    Transform parent = transform;
                    bool parentIsPopup = false;
                    // Alert-style states go under the popup manager's parent and are placed last,
                    // so they draw on top. Strip states go under the popup manager, and GUI states
                    // go under PopupCanvas or GlobalCanvas. Anything else stays under this object.
                    if (currentState.GameStateType == GameStateType.CustomAlert ||
                        currentState.GameStateType == GameStateType.Alert ||
                        currentState.GameStateType == GameStateType.Trial ||
                        currentState.GameStateType == GameStateType.SignOutConfirmation)
                    {
                        parentIsPopup = true;
                        parent = this.popupManager.transform.parent;
                    }
                    else if (currentState.UsesStrip)
                    {
                        parent = this.popupManager.transform;
                    }
                    else if (currentState.IsGui)
                    {
                        // Overlays and the title and mode-selection menus live on PopupCanvas;
                        // other GUI states use GlobalCanvas.
                        if (currentState.IsOverlay ||
                            currentState.GameStateType == GameStateType.Title ||
                            currentState.GameStateType == GameStateType.SelectMode ||
                            currentState.GameStateType == GameStateType.SelectMultiplayerMode	||
                            currentState.GameStateType == GameStateType.PairController ||
                            currentState.GameStateType == GameStateType.PairControllerForEngagement ||
                            currentState.GameStateType == GameStateType.GiveSteamKeysTitleMenu)
                        {
                            parent = this.popupRoot.transform;
                        }
                        else
                        {
                            parent = this.guiRoot.transform;
                        }
                    }
                    
                    // Passing false keeps the prefab's local position, rotation and scale instead
                    // of preserving its world transform.
                    currentStateView.transform.SetParent(parent, false);

                    if (parentIsPopup)
                    {
                        currentStateView.transform.SetAsLastSibling();
                    }
                    else if (!currentState.UsesStrip)
                    {
                        // Non-popup, non-strip views become the first sibling, which Unity UI
                        // draws behind the sibling views that follow.
                        currentStateView.transform.SetAsFirstSibling();
                    }
                    // Scale is reset to one after parenting so a scaled canvas does not shrink or
                    // grow the view.
                    currentStateView.transform.localScale = UnityEngine.Vector3.one;
                    // Every component on the view and its children that has an Initialize method
                    // receives the state; components without one are skipped.
                    currentStateView.BroadcastMessage("Initialize", currentState, SendMessageOptions.DontRequireReceiver);
                    if (currentState.UsesStrip)
                    {
                        // Strip views are shown by the popup manager only after they are
                        // initialized.
                        this.popupManager.Show(currentState, currentStateView, lastState);
                    }
                }
            }
            else
            {
                // With no new state the slot is emptied after its view has been torn down above.
                currentState = null;
            }
        }

        /// <summary>
        /// Queues index-map loads for six puzzle formats and returns the factory before any of them
        /// finish; the data arrives over later frames as Update polls the queue.
        /// </summary>
        private IPuzzleModeFactory LoadPuzzleModeFactory()
        {
            IPuzzleModeFactory factory = new PuzzleModeFactory(this.puzzleLoader.Load, this.puzzleLoader);
            this.DoPuzzleModeFactoryIndexMapLoad(factory, PuzzleFormat.Story, "PuzzleData/StoryMainData");
            this.DoPuzzleModeFactoryIndexMapLoad(factory, PuzzleFormat.StoryInfinipuzzle, "PuzzleData/StoryInfinipuzzleData");
            this.DoPuzzleModeFactoryIndexMapLoad(factory, PuzzleFormat.Practice, "PuzzleData/DifficultPracticePuzzlesData");
            this.DoPuzzleModeFactoryIndexMapLoad(factory, PuzzleFormat.Freeplay, "PuzzleData/InfinipuzzleData");
            this.DoPuzzleModeFactoryIndexMapLoad(factory, PuzzleFormat.Matchup, "PuzzleData/MultiplayerData");
            this.DoPuzzleModeFactoryIndexMapLoad(factory, PuzzleFormat.TugOfWar, "PuzzleData/TugOfWarData");
            return factory;
        }

        /// <summary>
        /// Starts an async load of the text asset at the given Resources path and queues a closure
        /// that Update polls each frame.
        /// </summary>
        private void DoPuzzleModeFactoryIndexMapLoad(IPuzzleModeFactory puzzleModeFactory, PuzzleFormat puzzleFormat, string path)
        {
            var loadingRequest = UnityEngine.Resources.LoadAsync<TextAsset>(path);
            System.Func<bool> loadingOperation = () =>
            {
                // When the load is done the bytes go to the factory and the text asset is
                // released. The path must exist under Resources, because the loaded asset is cast
                // and read without a null check.
                if (loadingRequest.isDone)
                {
                    puzzleModeFactory.AddPuzzleIndexMaps(puzzleFormat, ((TextAsset)loadingRequest.asset).bytes);
                    UnityEngine.Resources.UnloadAsset(loadingRequest.asset);
                    // Update removes a finished closure only after calling it, so a count of 1
                    // means this is the last outstanding load. For example, when the last two
                    // finish in the same pass, the first sees a count of 2 and the second sees 1
                    // and initializes the cache.
                    if (this.puzzleLoadingRequests.Count == 1)
                    {
                        puzzleModeFactory.InitializePlayedPuzzlesCache();
                    }
                    return true;
                }
                return false;
            };
            this.puzzleLoadingRequests.Add(loadingOperation);
        }

        /// <summary>
        /// Prefers the platform's default culture and otherwise maps Unity's system language to a
        /// fixed culture name, then stores the result as the default culture constant.
        /// </summary>
        private void SetDefaultCulture(IPlatformServices platformServices)
        {
            string defaultCulture = string.Empty;
            CultureInfo platformLanguage = null;
            try
            {
                // Any exception from the platform is swallowed and treated as if no platform
                // culture were available.
                platformLanguage = platformServices.GetDefaultCulture();
            }
            catch
            {
            }

            if(platformLanguage == null)
            {
                // Languages not listed leave defaultCulture at its initial value. For example,
                // Norwegian maps to "nn-NO", Portuguese to "pt-BR", and both Chinese and
                // ChineseSimplified map to "zh-CN".
                switch(Application.systemLanguage)
                {
                    case SystemLanguage.Arabic:
                        defaultCulture = "ar-AE";
                        break;
                    case SystemLanguage.Chinese:
                    case SystemLanguage.ChineseSimplified:
                        defaultCulture = "zh-CN";
                        break;
                    case SystemLanguage.ChineseTraditional:
                        defaultCulture = "zh-HK";
                        break;
                    case SystemLanguage.Czech:
                        defaultCulture = "cs-CZ";
                        break;
                    case SystemLanguage.Danish:
                        defaultCulture = "da-DK";
                        break;
                    case SystemLanguage.Dutch:
                        defaultCulture = "nl-NL";
                        break;
                    case SystemLanguage.English:
                        defaultCulture = "en-US";
                        break;
                    case SystemLanguage.Finnish:
                        defaultCulture = "fi-FI";
                        break;
                    case SystemLanguage.French:
                        defaultCulture = "fr-FR";
                        break;
                    case SystemLanguage.German:
                        defaultCulture = "de-DE";
                        break;
                    case SystemLanguage.Hungarian:
                        defaultCulture = "hu-HU";
                        break;
                    case SystemLanguage.Italian:
                        defaultCulture = "it-IT";
                        break;
                    case SystemLanguage.Japanese:
                        defaultCulture = "ja-JP";
                        break;
                    case SystemLanguage.Korean:
                        defaultCulture = "ko-KR";
                        break;
                    case SystemLanguage.Norwegian:
                        defaultCulture = "nn-NO";
                        break;
                    case SystemLanguage.Polish:
                        defaultCulture = "pl-PL";
                        break;
                    case SystemLanguage.Portuguese:
                        defaultCulture = "pt-BR";
                        break;
                    case SystemLanguage.Romanian:
                        defaultCulture = "ro-RO";
                        break;
                    case SystemLanguage.Russian:
                        defaultCulture = "ru-RU";
                        break;
                    case SystemLanguage.Spanish:
                        defaultCulture = "es-ES";
                        break;
                    case SystemLanguage.Swedish:
                        defaultCulture = "sv-SE";
                        break;
                    case SystemLanguage.Thai:
                        defaultCulture = "th-TH";
                        break;
                    case SystemLanguage.Turkish:
                        defaultCulture = "tr-TR";
                        break;
                    case SystemLanguage.Ukrainian:
                        defaultCulture = "uk-UA";
                        break;
                }
            }
            else
            {
                // The platform culture's Name is used, for example "en-US".
                defaultCulture = platformLanguage.Name;
            }

            Bellalin.Common.Models.Players.Constants.SetDefaultCulture(defaultCulture);
        }

        /// <summary>
        /// Records the culture to reach and starts the change coroutine only when none is running;
        /// while one is running, updating desiredCulture is enough because that coroutine loops
        /// until it catches up.
        /// </summary>
        private void SetCulture(CultureInfo desiredCulture)
        {
            if (this.desiredCulture != desiredCulture)
            {
                this.desiredCulture = desiredCulture;

                if (this.desiredCulture != this.currentCulture && !GameStateBase.ChangingCulture)
                {
                    // The same flag makes Start choose the Engagement overlay when a culture
                    // change is already in progress.
                    GameStateBase.ChangingCulture = true;
                    StartCoroutine(this.ChangeCultureAsync());
                }
            }
        }

        private IEnumerator ChangeCultureAsync()
        {
            // Loops so a culture requested while another is loading is applied next. For example,
            // if the desired culture changes to de-DE while fr-FR is loading, current becomes
            // fr-FR, the check fails, and de-DE is loaded.
            while (this.desiredCulture != this.currentCulture)
            {
                CultureInfo culture = this.desiredCulture;
                yield return Strings.SetLocaleAsync(culture);
                this.currentCulture = culture;
            }

            // The flag is cleared only after the current culture has caught up with the desired
            // one.
            GameStateBase.ChangingCulture = false;

            // If the main state's view is an options menu, it is told the language has changed.
            var menuView = this.currentMainStateView.GetComponent<OptionsMenuView>();
            if (menuView != null)
            {
                menuView.OnLanguageChanged();
            }            
        }

        /// <summary>
        /// Sets the profile as Host on the sound player and voice channel factory, follows its
        /// CultureChanged events, and applies its culture now if it has one.
        /// </summary>
        private void SubscribeToCulture(IPlayerProfile profile)
        {
            this.profileForCulture = profile;
            this.soundPlayer.Host = this.profileForCulture;
            this.voiceChannelFactory.Host = this.profileForCulture;
            this.profileForCulture.CultureChanged += OnCultureChanged;
            if (this.profileForCulture.CultureInfo != null)
            {
                this.SetCulture(this.profileForCulture.CultureInfo);
            }
        }

        private void OnCultureChanged(object sender, System.EventArgs e)
        {
            // The sender is cast to a profile; a profile without a culture leaves the current
            // culture unchanged.
            IPlayerProfile profile = (IPlayerProfile)sender;
            if (profile.CultureInfo != null)
            {
                this.SetCulture(profile.CultureInfo);
            }
        }

        private void OnProfilesChanged(object sender, System.EventArgs e)
        {
            IPlayerProfile profile = this.profileManager.PrimaryProfile;
            // True when exactly one of the primary profile and the subscribed profile is null, or
            // both exist with different player ids. For example, subscribed profile A with a null
            // primary unsubscribes and clears the hosts without subscribing anything new, while
            // primary B replacing A switches the subscription to B.
            if (null == profile != (null == this.profileForCulture) ||
                (profile != null && this.profileForCulture != null && profile.PlayerId != this.profileForCulture.PlayerId))
            {
                // There is a change and we need to subscribe to the new culture changed notification
                if (this.profileForCulture != null)
                {
                    this.profileForCulture.CultureChanged -= OnCultureChanged;
                    this.profileForCulture = null;
                    this.soundPlayer.Host = null;
                    this.voiceChannelFactory.Host = null;
                }
                if (profile != null)
                {
                    this.SubscribeToCulture(profile);
                }
            }
            else
            {
                // The culture already may be set
            }
        }

        /// <summary>
        /// Crash reporting
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="stacktrace"></param>
        /// <param name="type"></param>
        private void OnGlobalException(string condition, string stacktrace, LogType type)
        {
            // Plain logs and warnings are ignored unless expo overrides are on and the message
            // contains "Exception triggered"; errors, assertions and exceptions always reach the
            // crash reporters.
            bool forceSend = false;
            if (LocalCrashRepository.UseExpoOverrides)
            {
                forceSend = condition.Contains("Exception triggered");
            }
            if (!forceSend && (type == LogType.Log || type == LogType.Warning))
            {
                return;
            }
            // A missing asset bundle outside the title screen forces the game to navigate back
            // and, one second later, shows a connectivity dialog.
            if (condition.Contains("AssetBundleMissingException") &&
                GameView.Game.CurrentMainState.GameStateType != GameStateType.Title)
            {
                GameView.Game.ForceNavigateBack();
                StartCoroutine(this.ShowConnectivityDialog());
            }
            // Each reporter records the message and stack trace under the Unity component and then
            // publishes with false.
            foreach (var crashReporter in Trace.CrashReporters)
            {
                crashReporter.RecordReport(TraceComponent.Unity, condition, stacktrace);
                crashReporter.PublishReports(false);
            }
        }

        private IEnumerator ShowConnectivityDialog()
        {
            // The one-second wait lets the forced back navigation happen before the dialog
            // appears.
            yield return new WaitForSeconds(1f);
            // Try to bring up dialog.
            PlatformServicesView.Instance.ShowDialog(StringId.ConnectivityError,
                                                     PlatformServicesView.Instance.GameServiceSettings.CannotDownloadAssetBundleMessage,
                                                     StringId.CloseBtn);
        }

        /// <summary>
        /// Yields one frame at a time until the asset bundle loader is initialized and the title
        /// view has preloaded, then ends without doing anything else.
        /// </summary>
        private IEnumerator PreloadAssetBundles()
        {
            while(!AssetBundleLoader.IsInitialized || !TitleView.HasPreloaded)
            {
                yield return null;
            }
        }

        /// <summary>
        /// After a ten-second delay, warms the assets of eleven backgrounds one by one, two seconds
        /// apart: MM1 through MM3 load their background sprite and the others load their music
        /// clip.
        /// </summary>
        private IEnumerator PreloadNextWorld()
        {
            //Add some delay
            yield return new WaitForSeconds(10f);
            BackgroundType[] worldsToPreload = new BackgroundType[] { BackgroundType.MM1,
            BackgroundType.MM2,
            BackgroundType.MM3,
            BackgroundType.MM4,
            BackgroundType.MM5,
            BackgroundType.MM6,
            BackgroundType.MM7,
            BackgroundType.MM8,
            BackgroundType.MM9,
            BackgroundType.MM10,
            BackgroundType.DarkCloud
            };

            foreach (BackgroundType world in worldsToPreload)
            {
                bool loadMusic = true;
                switch(world)
                {
                    case BackgroundType.MM1:
                    case BackgroundType.MM3:
                    case BackgroundType.MM2:
                        loadMusic = false;
                        break;
                }

                string prefab = loadMusic ? this.ToMusicName(world) : BackgroundView.ToSpriteName(world);
                string pathFormat = "{0}/{1}";
                string folder = BackgroundView.ToFolderName(world);
                // The path is the background's folder followed by the asset name. For example, MM5
                // loads the clip "KingOfTheJungle" from MM5's folder.
                string path = string.Format(pathFormat, folder, prefab);
                if (loadMusic)
                {
                    ResourceLoader.LoadResource<AudioClip>(prefab, path, new WarmAssetBundleScope(), true);
                }
                else
                {
                    ResourceLoader.LoadResource<Sprite>(prefab, path, new WarmAssetBundleScope(), true);
                }
                yield return new WaitForSeconds(2f);
            }
            
        }

        /// <summary>
        /// Maps eight backgrounds to music asset names; MM1, MM2, MM3 and any other value return an
        /// empty string, and PreloadNextWorld loads sprites for those three.
        /// </summary>
        private string ToMusicName(BackgroundType world)
        {
            string name = string.Empty;
            switch (world)
            {
                case BackgroundType.MM10:
                    name = "DancingQueen";
                    break;
                case BackgroundType.MM9:
                    name = "HomecomingKing";
                    break;
                case BackgroundType.MM5:
                    name = "KingOfTheJungle";
                    break;
                case BackgroundType.MM7:
                    name = "LichKing";
                    break;
                case BackgroundType.MM4:
                    name = "QueenBee";
                    break;
                case BackgroundType.MM8:
                    name = "QueenOfHearts";
                    break;
                case BackgroundType.MM6:
                    name = "IceQueen";
                    break;
                case BackgroundType.DarkCloud:
                    name = "TheKing";
                    break;
            }
            return name;
        }
    }
}
