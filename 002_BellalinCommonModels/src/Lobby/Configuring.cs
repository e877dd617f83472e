/*
 * Runs the lobby state shown between matches. Enter harvests the finished match (placements,
 * stats, medal experience, achievements), builds one lobby slot per session player, and assigns
 * dancing avatars and the background. OnUpdate then ticks the slots and watches the session,
 * starting Playing once it reports InGame and pushing alerts on disconnects or idleness, while
 * OnInput routes controller actions to avatar selection, readying, joining, slot moves, player
 * types, leaderboards or leaving. Simulations exists only between Enter and a final Exit. The
 * navigatedToSettings flags mark a departure as temporary, so Enter skips first-run setup and Exit
 * keeps the slots and the MatchAction subscription.
 */
namespace Bellalin.Common.Models.Lobby
{
    using System;
    using System.Collections.Generic;
    using Bellalin.Common.Models.Achievements;
    using Bellalin.Common.Models.Bragging;
    using Bellalin.Common.Models.Commands;
    using Bellalin.Common.Models.DancingAvatars;
    using Bellalin.Common.Models.Entitlements;
    using Bellalin.Common.Models.Games;
    using Bellalin.Common.Models.Games.Modes;
    using Bellalin.Common.Models.Games.States;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Matches;
    using Bellalin.Common.Models.Medals;
    using Bellalin.Common.Models.Notifications;
    using Bellalin.Common.Models.Players;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.PlatformServices;
    using Bellalin.Common.Models.PuzzleMode.Cutscenes;
    using Bellalin.Common.Models.Replays;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Sessions;
    using Bellalin.Common.Models.Settings;
    using Bellalin.Common.Models.Simulations;
    using Bellalin.Common.Models.Sounds;
    using Bellalin.Common.Models.Stats;
    using Bellalin.Common.Models.Utilities;

    /// <summary>
    /// Model for the Configuring game state.
    /// </summary>
    public class Configuring : GameStateBase
    {
        /// <summary>
        /// Time to delay before a single player game to allow network io work to parallelize.
        /// </summary>
        public const float TimeToDelayForSinglePlayer = 0.25f;

        /// <summary>
        /// The IVersus we care about.
        /// </summary>
        private readonly IVersus versus;

        /// <summary>
        /// The notification factory.
        /// </summary>
        private readonly INotificationFactory notificationFactory;

        /// <summary>
        /// The notification manager.
        /// </summary>
        private readonly INotificationManager notificationManager;

        /// <summary>
        /// The platform services.
        /// </summary>
        private readonly IPlatformServices platformServices;

        /// <summary>
        /// The settings.
        /// </summary>
        private readonly ISettings settings;

        /// <summary>
        /// The sound player.
        /// </summary>
        private readonly ISoundPlayer soundPlayer;

        /// <summary>
        /// The previous player state.
        /// </summary>
        private readonly PlayerState[] previousPlayerState;

        /// <summary>
        /// The active avatars and their associated players.
        /// </summary>
        private readonly Dictionary<IPlayer, DancingAvatar> activeAvatars = new Dictionary<IPlayer, DancingAvatar>();

        /// <summary>
        /// The controller disconnect watcher.
        /// </summary>
        private readonly ControllerDisconnectWatcher controllerDisconnectWatcher;

        /// <summary>
        /// The recording repository.
        /// </summary>
        private readonly IRecordingRepository recordingRepository;

        /// <summary>
        /// The index into the simulations for whom we are configuring.
        /// </summary>
        private int selectedIndex;

        /// <summary>
        /// The number of slots.
        /// </summary>
        private int numberOfSlots = 0;

        /// <summary>
        /// True if the last configuration was player one host, false if not
        /// </summary>
        private bool previousIsHostMachine;

        /// <summary>
        /// True if this is navigating to another state.
        /// </summary>
        private bool navigatedToSettings = false;

        /// <summary>
        /// True if this is navigating to another state, for internal use only (external users do not clear this).
        /// </summary>
        private bool navigatedToSettingsInternalOnly = false;

        /// <summary>
        /// The background type to render.
        /// </summary>
        private BackgroundType? backgroundType;

        /// <summary>
        /// For making medals.
        /// </summary>
        private MedalMaker medalMaker;

        /// <summary>
        /// True if this was a single player game and the player won.
        /// </summary>
        private bool isSinglePlayerWinner;

        /// <summary>
        /// The time we have spent in the configuring state.
        /// </summary>
        private float timeInConfiguring = 0.0f;

        /// <summary>
        /// True if the previous game has had no winners.
        /// </summary>
        private bool previousGameHadNoWinner;

        /// <summary>
        /// True if we are starting the game.
        /// </summary>
        private bool startingGame;

        /// <summary>
        /// The scoreboard service, if any.
        /// </summary>
        private IScoreboardService scoreboardService;

        /// <summary>
        /// The platform overlay services for using system services.
        /// </summary>
        private IPlatformOverlay platformOverlay;

        /// <summary>
        /// The 'raw' configuration modifier settings that were used to compute the user-facing description.
        /// </summary>
        private ConfigurationModifierSettings previousConfigurationModifierSettings;

        /// <summary>
        /// The previous mode name. Used and saved in support of string caching.
        /// </summary>
        private StringId previousModeName;

        /// <summary>
        /// The previous score to win value. Used and saved in support of string caching.
        /// </summary>
        private int previousScoreToWin;

        /// <summary>
        /// The 'X' offset.
        /// </summary>
        private float xOffset;

        /// <summary>
        /// The entitlement manager.
        /// </summary>
        private EntitlementManager entitlementManager;

        /// <summary>
        /// A delay used to prevent users from instantly starting the game.
        /// </summary>
        private float setReadyDelay;

        /// <summary>
        /// True if we are listening to match actions, false otherwise.
        /// </summary>
        private bool registeredForMatchAction;

        /// <summary>
        /// They are exiting us due to an alert.
        /// </summary>
        private bool isExitingAlert;

        /// <summary>
        /// If greater than zero, the time to show an ad.
        /// </summary>
        private float timeTillAd;

        /// <summary>
        /// Initializes a new instance of the Configuring class.
        /// </summary>
        /// <param name="versus">The IVersus isntance the model cares about.</param>
        /// <param name="notificationFactory">The notification factory.</param>
        /// <param name="notificationManager">The notification manager.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="soundPlayer">The sound player to play sounds.</param>
        /// <param name="platformServices">The platform services.</param>
        /// <param name="scoreboardService">The service to work with scoreboards.</param>
        /// <param name="platformOverlay">The platform overlay.</param>
        /// <param name="entitlementManager">The entitlement manager.</param>
        /// <param name="recordingRepository">The recording repository.</param>
        public Configuring(
            IVersus versus,
            INotificationFactory notificationFactory,
            INotificationManager notificationManager,
            ISettings settings,
            ISoundPlayer soundPlayer,
            IPlatformServices platformServices,
            IScoreboardService scoreboardService,
            IPlatformOverlay platformOverlay,
            EntitlementManager entitlementManager,
            IRecordingRepository recordingRepository)
            : base(GameStateType.Configuring)
        {
            this.versus = versus;
            this.notificationFactory = notificationFactory;
            this.notificationManager = notificationManager;
            // -1 means no slot is highlighted. The SelectedIndex setter only flags slots whose
            // index lies inside 0..Simulations.Count-1, so -1 is a safe resting value before
            // Simulations exists.
            this.selectedIndex = -1;
            this.settings = settings;
            this.soundPlayer = soundPlayer;
            // numberOfSlots stays 0 until a first-run Enter copies MaxPlayers into it. Until then
            // the MenuLeft/MenuRight wrap and the MenuUp/MenuDown player-type cycling are
            // disabled, because they all require more than one slot.
            this.numberOfSlots = 0;
            // One MedalMaker serves this state for its whole life; every Enter that processes
            // match results reuses it to award medals.
            this.medalMaker = new MedalMaker();
            // Default is only the starting value. Enter replaces it from the host's avatar (story
            // or single-player) or from the session's active avatar, and OnInput replaces it again
            // when a single-player user commits a different avatar.
            this.backgroundType = Games.BackgroundType.Default;
            this.platformServices = platformServices;
            this.scoreboardService = scoreboardService;
            this.platformOverlay = platformOverlay;
            this.entitlementManager = entitlementManager;
            // This starts as a fresh settings object that UpdateDescription compares with Equals
            // and overwrites with UpdateTo. The first comparison therefore rebuilds the
            // description unless the current modifiers happen to equal the defaults, which the
            // SettingsStringDescription null check also covers.
            this.previousConfigurationModifierSettings = new ConfigurationModifierSettings();
            // The watcher is bound to this state type, the shared versus, the sound player and the
            // settings. OnUpdate polls CheckForDisconnects every frame and pushes any alert menu
            // it returns as an alert navigation.
            this.controllerDisconnectWatcher = new ControllerDisconnectWatcher(
                GameStateType.Configuring,
                versus,
                soundPlayer,
                settings);
            // Enter writes one entry per session player, and UpdatePlayerState compares each
            // player's state with the entry at the same list position. The length is the larger of
            // MaxPlayers and 4, so a MaxPlayers of 1 still gives 4 entries and a MaxPlayers of 6
            // gives 6.
            this.previousPlayerState = new PlayerState[Math.Max(this.settings.MatchPlayerSettings.MaxPlayers, 4)];
            this.recordingRepository = recordingRepository;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the challenges should be shown.
        /// </summary>
        public static bool ShowChallenges
        {
            // Static, so it is shared by every Configuring instance. Enter reads it to decide
            // whether match results are processed and which ConfiguringState new slots start in,
            // and Exit resets it to false, so it must be set again before each Enter that should
            // show results.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the 'X' offset in world space. This is used to account for the fact that there can be 1 or 2 slots. In the
        /// single player case, there is only one slot so we want it centered to make it look like it’s focused on the center stage, so
        /// we would set the offset to -4 world units, which is essentially the center of the second stage. In the 2 player case, we
        /// would not set any offset at all, setting it back to zero because the default viewing angle is the center of the two stages.
        /// </summary>
        public float XOffset
        {
            get
            {
                // In portrait mode the offset is stored on versus, where other code can read it,
                // and in landscape it is stored in the local field. Getter and setter test the
                // same flag, so a value set in one orientation is not seen after the orientation
                // flag changes.
                if (this.settings.GameServiceSettings.IsInPortraitMode)
                {
                    return this.versus.XOffset;
                }
                else
                {
                    return this.xOffset;
                }
            }

            set
            {
                if (this.settings.GameServiceSettings.IsInPortraitMode)
                {
                    this.versus.XOffset = value;
                }
                else
                {
                    this.xOffset = value;
                }
            }
        }

        /// <summary>
        /// Gets the foreground type to use.
        /// </summary>
        public override ForegroundType? ForegroundType
        {
            get
            {
                // The foreground is not chosen by this state; it mirrors whatever versus currently
                // holds.
                return this.versus.CurrentForeground;
            }
        }

        /// <summary>
        /// Gets the background type to use.
        /// </summary>
        public override BackgroundType? BackgroundType
        {
            get
            {
                // Nullable, but the constructor sets Default and Enter replaces it rather than
                // clearing it, so this state always reports some background.
                return this.backgroundType;
            }
        }

        /// <summary>
        /// Gets a value indicating whether to bring the avatar to the foreground when rendering.
        /// </summary>
        public override bool BringAvatarToForeground
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the state should use orthographic projection.
        /// </summary>
        public override bool IsGui
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this is a story puzzle game.
        /// </summary>
        public override bool IsStory
        {
            // Read live from the current mode type, so a mode change in settings is reflected at
            // once, without re-entering the state.
            get { return this.settings.MatchModeSettings.ModeType.IsStoryMode(); }
        }

        /// <summary>
        /// Gets a value indicating whether this is the multiplayer menu.
        /// </summary>
        public bool IsMultiplayerMenu
        {
            get { return this.settings.MatchPlayerSettings.IsMultiplayer; }
        }

        /// <summary>
        /// Gets a value indicating whether this game has been played.
        /// </summary>
        public bool HasGameBeenPlayed { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this state uses touch.
        /// </summary>
        public override bool IsTouch
        {
            get
            {
                // Players is null when there is no session, and the property then reports false.
                // Only local players with a controller are checked, and the first one whose input
                // type is Touch or None makes the whole state report touch, even if other local
                // players use gamepads.
                if (this.Players != null)
                {
                    foreach (var player in this.Players)
                    {
                        if (player.LocalController != null && player.PlayerType == PlayerType.Local)
                        {
                            if (player.LocalController.PlatformInputType == PlatformType.Touch ||
                                player.LocalController.PlatformInputType == PlatformType.None)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the Simulations we are configuring.
        /// </summary>
        public List<ILobbySlot> Simulations { get; private set; }

        /// <summary>
        /// Gets the simulation for configuring the host player.
        /// </summary>
        public SimulationToConfigure HostSimulation
        {
            get
            {
                // Linear scan for the first slot whose controller reports IsHost. Only that slot
                // is cast, so it must be a SimulationToConfigure. If Simulations is null, before
                // Enter or after a final Exit, reading Count throws NullReferenceException.
                for (int i = 0; i < this.Simulations.Count; i++)
                {
                    if (this.Simulations[i].Controller.IsHost)
                    {
                        return (SimulationToConfigure)this.Simulations[i];
                    }
                }

                // No host slot means failure rather than null. Music, BragButtonString,
                // CreateScoreboard, Enter and several input paths dereference the result directly,
                // so they depend on the session always providing a host slot.
                throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Gets a value indicating whether the user is currently navigating to the settings state.
        /// </summary>
        public bool IsNavigatingToSettings
        {
            get
            {
                return this.navigatedToSettings;
            }

            // The setter writes both flags together. navigatedToSettingsInternalOnly can also be
            // set on its own, by Exit for alerts and by the leaderboard path, which makes Enter
            // and Exit treat the departure as temporary while the public getter still reports
            // false.
            private set
            {
                this.navigatedToSettings = value;
                this.navigatedToSettingsInternalOnly = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user can go back from this state.
        /// </summary>
        public bool CanGoBack { get; set; }

        /// <summary>
        /// Gets the name of the current game mode which is shown on the Match Rules.
        /// </summary>
        public StringId ModeName
        {
            get { return this.settings.MatchModeSettings.ModeName; }
        }

        /// <summary>
        /// Gets the win limit formatted for display.
        /// </summary>
        public StringId ModeWinLimit { get; private set; }

        /// <summary>
        /// Gets the label to display for active modifiers in the match configuration step of puzzle race.
        /// </summary>
        public StringId ModifierLabel { get; private set; }

        /// <summary>
        /// Gets an object containing information about what modifiers are active and how many missions are required to complete.
        /// </summary>
        public ConfigurationModifierDescription ActiveModifiers { get; private set; }

        /// <summary>
        /// Gets or sets the number of wins needed to win a match;
        /// </summary>
        public int WinsNeededForMatch { get; set; }

        /// <summary>
        /// Gets the platform type we are using to configure with. This is used to determine if we should display gamepad or
        /// touch buttons.
        /// </summary>
        public PlatformType PlatformInputType
        {
            get
            {
                // If in the singleplayer flow, this is the best way to determine platform type
                if (this.versus == null ||
                    this.versus.SessionManager == null ||
                    this.versus.SessionManager.CurrentSession == null ||
                    this.versus.SessionManager.CurrentSession.Host == null ||
                    this.versus.SessionManager.CurrentSession.Host.LocalController == null ||
                    this.Players == null)
                {
                    // Any missing link in the session chain, or a missing player list, falls back
                    // to the platform type from settings; in a purely single-player flow this is
                    // the only source.
                    return this.settings.GameServiceSettings.PlatformType;
                }

                // Only try to update platform type if we're not host or if we're host using a touch device
                if (this.versus.SessionManager.CurrentSession.IsLocalPlayerHost == false ||
                    this.versus.SessionManager.CurrentSession.Host.LocalController.PlatformInputType == PlatformType.Touch)
                {
                    // When this machine is not the host, or the host plays on touch, the first
                    // local player with a real, non-touch controller decides the type. For
                    // example, a touch host plus a second local gamepad player yields the gamepad
                    // type, so gamepad prompts are shown.
                    IPlayer humanPlayer = null;

                    var len = this.Players.Count;
                    for (var i = 0; i < len; ++i)
                    {
                        var player = this.Players[i];
                        if (player.PlayerType == PlayerType.Local &&
                            !player.LocalController.Equals(NullController.Instance) &&
                            player.LocalController.PlatformInputType != PlatformType.Touch)
                        {
                            humanPlayer = player;
                            break;
                        }
                    }

                    if (humanPlayer != null)
                    {
                        return humanPlayer.LocalController.PlatformInputType;
                    }
                }

                // Reached when the host uses a non-touch controller, or when no local non-touch
                // player was found; the host's own controller type is then used.
                return this.versus.SessionManager.CurrentSession.Host.LocalController.PlatformInputType;
            }
        }

        /// <summary>
        /// Gets the sound player.
        /// </summary>
        public ISoundPlayer SoundPlayer
        {
            get { return this.soundPlayer; }
        }

        /// <summary>
        /// Gets or sets the index into the simulations for whom we are configuring.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return this.selectedIndex;
            }

            set
            {
                // Assigning the current value does nothing, so repeated writes from
                // UpdateHostSelection or the input handlers cause no flag churn.
                if (this.selectedIndex != value)
                {
                    // The previously selected slot loses its highlight first, but only if the old
                    // index was inside the list; an old value of -1 skips this step.
                    if (this.selectedIndex >= 0 && this.selectedIndex < this.Simulations.Count)
                    {
                        ILobbySlot i = this.Simulations[this.selectedIndex];
                        if (i != null)
                        {
                            i.IsSelected = false;
                        }
                    }

                    // The index is stored even when it is out of range, for example -1 or an index
                    // beyond Simulations.Count, so callers can move the selection without a
                    // matching slot existing.
                    this.selectedIndex = value;

                    // A slot is flagged as selected only in the multiplayer menu and outside story
                    // modes. In single-player or story play the index can still change, but no
                    // slot shows a highlight.
                    if (this.selectedIndex >= 0 &&
                        this.selectedIndex < this.Simulations.Count &&
                        this.IsMultiplayerMenu &&
                        !this.settings.MatchModeSettings.ModeType.IsStoryMode())
                    {
                        ILobbySlot i = this.Simulations[this.selectedIndex];
                        if (i != null)
                        {
                            i.IsSelected = true;
                        }
                    }
                }
            }
        }

        public bool ShouldShowLeaderboard
        {
            get
            {
                // Both the service-level leaderboard switch and the mode's scoreboard flag must be
                // on. OnInput uses this to turn ChangeHandicap into opening the arcade leaderboard
                // when the handicap branch is not taken.
                return
                    this.settings.GameServiceSettings.AllowLeaderboardsDynamicallyPlumbed &&
                    this.settings.MatchModeSettings.ShowScoreboard;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the optionPan state should pan up.
        /// </summary>
        public bool ShouldPan
        {
            get
            {
                // Single-player lobbies always pan, and multiplayer lobbies pan only in portrait
                // mode.
                return !this.IsMultiplayerMenu || this.settings.GameServiceSettings.IsInPortraitMode;
            }
        }

        /// <summary>
        /// Gets the music to play during the state.
        /// </summary>
        public override Music? Music
        {
            get
            {
                // The music follows the current mode type on every read, so a mode change is
                // reflected without re-entering the state.
                switch (this.settings.MatchModeSettings.ModeType)
                {
                    case ModeType.StandardStoryPuzzle:
                    case ModeType.PracticePuzzle:
                    case ModeType.PuzzleBossBattle:
                    case ModeType.InfinitePuzzleStory:
                    case ModeType.SpecialPortraitModeBossBattle:
                        // Story-style modes use the music of the host's selected world; whether
                        // the host's story access is trial-only is passed along, so trial players
                        // can get a different world lookup. This depends on HostSimulation, which
                        // throws when Simulations is null.
                        return Overworld.GetWorld(
                            this.settings.GameServiceSettings,
                            this.HostSimulation.Profile.SelectedWorld,
                            this.HostSimulation.Profile.Entitlement.CanPlayStory == FeatureAvailability.TrialOnly).Music;
                    case ModeType.Marathon:
                    case ModeType.Heartbeat:
                    case ModeType.InfinitePuzzle:
                        // Score-chase arcade modes share the default track; every other mode
                        // defers to the base state's music.
                        return Sounds.Music.Default;
                    default:
                        return base.Music;
                }
            }
        }

        /// <summary>
        /// Gets the string description for the current description mode.
        /// </summary>
        public IStringDescription SettingsStringDescription { get; private set; }

        /// <summary>
        /// Gets a value indicating whether we need to show a button to allow the user to select a given profile.
        /// </summary>
        public bool ShowSelectProfileButton
        {
            get
            {
                return this.IsMultiplayerMenu &&
                        this.settings.GameServiceSettings.PlatformServicesType == PlatformServicesType.XboxOne;
            }
        }

        /// <summary>
        /// Gets the string for the brag button. Will be Empty if we should not show the brag button.
        /// </summary>
        public StringId BragButtonString
        {
            get
            {
                // Returning StringId.Empty is the signal to hide the brag button, and OnInput
                // compares against Empty before allowing the OpenProfile brag. Multiplayer lobbies
                // and the practice and special boss modes never get a button.
                var result =
                    !this.IsMultiplayerMenu &&
                    this.settings.MatchModeSettings.ModeType != ModeType.PracticePuzzle &&
                    this.settings.MatchModeSettings.ModeType != ModeType.SpecialPortraitModeBossBattle;

                if (result)
                {
                    // In scoreboard modes the button needs the first slot's profile, a configured
                    // high-score stat, and a positive value of that stat; a first-time player with
                    // score 0 gets no button.
                    if (this.settings.MatchModeSettings.ShowScoreboard)
                    {
                        result = this.Simulations.Count > 0 && this.Simulations[0].Profile != null && this.settings.MatchModeSettings.HighscoreStat != null &&
                                 this.Simulations[0].Profile.Stats.Get(this.settings.MatchModeSettings.HighscoreStat.Value) > 0;
                    }
                    else
                    {
                        // In non-scoreboard modes the button appears only for a single-player
                        // winner whose host level status type is below 1000000; a loss or a status
                        // at or above that value hides it.
                        if (this.isSinglePlayerWinner)
                        {
                            var tournamentAnswer = this.HostSimulation.Profile.GetCurrentLevelStatus().Type >= 1000000;
                            result = !tournamentAnswer;
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }

                return result ? this.settings.GameServiceSettings.PlatformSpecificBragButtonText : StringId.Empty;
            }
        }

        /// <summary>
        /// Gets a value indicating whether recording is currently enabled.
        /// </summary>
        public bool IsRecordingEnabled
        {
            get
            {
                // With no recording repository, recording is reported as disabled instead of
                // failing.
                return this.recordingRepository != null && this.recordingRepository.IsRecordingEnabled;
            }
        }

        /// <summary>
        /// Gets the players.
        /// </summary>
        private List<IPlayer> Players
        {
            get
            {
                // Null means no session. IsTouch, PlatformInputType, UpdatePlayerState and the ad
                // check test for null first, while paths such as OnInput, NotEnoughPlayers and
                // StartGame use the list directly and so run only while a session exists.
                if (this.versus.SessionManager == null || this.versus.SessionManager.CurrentSession == null)
                {
                    return null;
                }

                return this.versus.SessionManager.CurrentSession.Players;
            }
        }

        /// <summary>
        /// Gets a value indicating whether there are not enough players to start a match.
        /// </summary>
        private bool NotEnoughPlayers
        {
            get
            {
                // Only human or robot players are counted; empty slots are ignored. With one human
                // and three empty slots the count is 1 and the property is true; with a human and
                // a robot it is 2 and the property is false.
                var numPlayers = 0;
                for (var i = 0; i < this.Players.Count; ++i)
                {
                    if (this.Players[i].PlayerType.IsHumanOrRobot())
                    {
                        ++numPlayers;
                    }
                }

                // If only 1 valid player, not enough to start!
                return numPlayers == 1;
            }
        }

        /// <summary>
        /// Determine if any machine currently in the session is up and away from the keyboard
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>returns True if any machine is up and away from the keyboard</returns>
        public static bool IsLocalMachineAwayFromKeyboard(ISession session, ISettings settings)
        {
            // Starting at float.MaxValue means a session without any local controller player
            // yields MaxValue, which passes the threshold, so such a machine counts as away.
            float minTimeSinceLastInput = float.MaxValue;

            // The smallest idle time among local players decides, so one active local player keeps
            // the whole machine present. For example, idle times of 40 and 5 seconds give 5.
            for (int i = 0; i < session.Players.Count; ++i)
            {
                IPlayer player = session.Players[i];
                if (player.PlayerType == PlayerType.Local && player.LocalController != null)
                {
                    minTimeSinceLastInput = Math.Min(minTimeSinceLastInput, player.LocalController.TimeSinceLastInput);
                }
            }

            // With a threshold of 30 seconds, the example minimum of 5 returns false; only when
            // every local player has been idle for at least the threshold does this return true.
            return minTimeSinceLastInput >= settings.ConfiguringSettings.TimeTillAwayFromKeyboard;
        }

        /// <summary>
        /// Calculates the scoreboard ID based on the player selections.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>The scoreboard ID.</returns>
        public static ScoreboardId CalculateScoreboardId(ISettings settings)
        {
            // A mode without its own scoreboard ID falls back to the Heartbeat board.
            if (settings.MatchModeSettings.ScoreboardId == null)
            {
                return ScoreboardId.Heartbeat;
            }

            // Only the Infinipuzzle ID is refined by modifiers; every other configured ID is
            // returned unchanged through the default case.
            switch (settings.MatchModeSettings.ScoreboardId.Value)
            {
                case ScoreboardId.Infinipuzzle:
                    ConfigurationModifierSettings modifierSettings = settings.MatchModeSettings.MatchLimitSetting.ConfigurationModifierSettings;
                    // Modifiers are tested in a fixed priority order and the first enabled one
                    // picks the board. With both ShotBlockers and Sprouts enabled, the
                    // ShotBlockers board wins because it is tested earlier.
                    if (modifierSettings.HasModifierEnabled(ConfigurationModifier.Wildcards))
                    {
                        return ScoreboardId.InfinipuzzleWildcards;
                    }
                    else if (modifierSettings.HasModifierEnabled(ConfigurationModifier.ShotBlockers))
                    {
                        return ScoreboardId.InfinipuzzleShotBlockers;
                    }
                    else if (modifierSettings.HasModifierEnabled(ConfigurationModifier.FloatingBlockers))
                    {
                        return ScoreboardId.InfinipuzzleFloatingBlockers;
                    }
                    else if (modifierSettings.HasModifierEnabled(ConfigurationModifier.DoubleShot))
                    {
                        return ScoreboardId.InfinipuzzleDoubleShot;
                    }
                    else if (modifierSettings.HasModifierEnabled(ConfigurationModifier.RepeatedColorLock))
                    {
                        return ScoreboardId.InfinipuzzleRepeatedColorLock;
                    }
                    else if (modifierSettings.HasModifierEnabled(ConfigurationModifier.Sprouts))
                    {
                        return ScoreboardId.InfinipuzzleSprouts;
                    }
                    else if (modifierSettings.HasModifierEnabled(ConfigurationModifier.StaggeredBlockLock))
                    {
                        return ScoreboardId.InfinipuzzleStaggeredBlockLock;
                    }
                    else if (modifierSettings.HasModifierEnabled(ConfigurationModifier.ColumnFlip))
                    {
                        return ScoreboardId.InfinipuzzleColumnFlip;
                    }
                    else if (modifierSettings.HasModifierEnabled(ConfigurationModifier.SecondShotPassThrough))
                    {
                        return ScoreboardId.InfinipuzzleSecondShotPassThrough;
                    }
                    else if (modifierSettings.HasModifierEnabled(ConfigurationModifier.NoRepeatedColumns3))
                    {
                        return ScoreboardId.InfinipuzzleNoRepeatedColumns3;
                    }
                    else if (modifierSettings.HasModifierEnabled(ConfigurationModifier.RowShift))
                    {
                        return ScoreboardId.InfinipuzzleRowShift;
                    }

                    // No recognised modifier enabled means the plain Infinipuzzle board.
                    return ScoreboardId.Infinipuzzle;
                default:
                    return settings.MatchModeSettings.ScoreboardId.Value;
            }
        }

        /// <inheritdoc/>
        public override void Enter(IGameState previousGameState)
        {
            // Music speed-up is switched off before the base Enter runs, so the lobby never
            // inherits a sped-up track from the match.
            Game.ShouldSpeedUpMusic = false;

            base.Enter(previousGameState);

            // Back navigation is allowed on every entry; Exit clears it again, and startingGame is
            // reset so UpdateWhenBelowOverlay works again after a previous StartGame.
            this.CanGoBack = true;
            this.startingGame = false;

            // These defaults of four zero placements and four null award entries are what the
            // slots receive when no match results are processed below. When results are processed
            // they are replaced by the arrays from CalculatePlacements and AwardMedals.
            int[] placements = new int[4];
            Utilities.Tuple<IPlayer, IMedal[]>[] awardsForPlayers = new Utilities.Tuple<IPlayer, IMedal[]>[4];

            // Fireworks are re-enabled on every entry; a game with a winner may also queue some
            // further down.
            Versus.CanShowFireworks = true;

            var numberOfHumanPlayers = 0;
            var simulationIndex = 0;
            // The loop snapshots every session player. Human and robot players record their
            // best-in-round stat and are counted, every player's state is stored by list position
            // for UpdatePlayerState, and each player is detached from its match simulation.
            if (this.Players != null)
            {
                foreach (var player in this.Players)
                {
                    if (player.PlayerTypeForDisplay.IsHumanOrRobot())
                    {
                        player.Stats.RecordBestInRound();
                        numberOfHumanPlayers++;
                    }

                    // Storing the current state here means UpdatePlayerState reacts only to ready
                    // changes made in the lobby, not to the state a player carried over from the
                    // match.
                    this.previousPlayerState[simulationIndex] = player.PlayerState;
                    player.SetSimulation(null);
                    ++simulationIndex;
                }
            }

            bool isHost = false;
            // First run is any entry that does not follow an internal navigation and does not come
            // back from an alert; a null previous state counts as first run. Returning from
            // LobbyMenu, a leaderboard or an alert skips the reset block and keeps slot state.
            bool firstRun = !this.navigatedToSettingsInternalOnly &&
                (previousGameState == null || !previousGameState.IsAlert);

            if (firstRun)
            {
                var maxPlayers = this.settings.MatchPlayerSettings.MaxPlayers;

                // The session is returned to the lobby before the host flag is read, and that flag
                // seeds previousIsHostMachine so UpdateHostSelection only reacts when host status
                // later changes.
                this.versus.SessionManager.CurrentSession.ReturnToLobby();
                this.previousIsHostMachine = this.versus.SessionManager.CurrentSession.IsLocalPlayerHost;

                isHost = this.previousIsHostMachine;

                // numberOfSlots follows MaxPlayers, so a single-player setup has one slot and the
                // menu wrap and player-type cycling stay disabled.
                this.numberOfSlots = maxPlayers;
                this.isSinglePlayerWinner = false;

                // SetReady is ignored until OnUpdate counts this half second down to zero, so a
                // button still held from the match cannot ready a player the moment the lobby
                // appears.
                this.setReadyDelay = 0.5f;

                // Arcade modes with an ad manager arm a one-second timer that OnUpdate counts
                // down; 0 disables the post-match ad check for this entry.
                if (this.settings.MatchModeSettings.ModeType.IsArcade() && this.platformServices.AdManager != null)
                {
                    this.timeTillAd = 1;
                }
                else
                {
                    this.timeTillAd = 0;
                }

                // The start-round stinger plays only for the listed single-player style modes, and
                // only on first run, so returning from a menu does not replay it.
                switch (this.settings.MatchModeSettings.ModeType)
                {
                    case ModeType.Marathon:
                    case ModeType.StandardStoryPuzzle:
                    case ModeType.PracticePuzzle:
                    case ModeType.Heartbeat:
                    case ModeType.InfinitePuzzle:
                    case ModeType.PuzzleBossBattle:
                    case ModeType.InfinitePuzzleStory:
                    case ModeType.SpecialPortraitModeBossBattle:
                        this.soundPlayer.Play(SoundEffect.StartRoundStinger);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // On a return trip the only reset done is re-checking whether this machine became
                // or stopped being host.
                this.UpdateHostSelection();
            }

            // Both navigation flags are cleared on every entry, so the next Exit is treated as
            // final unless some later navigation marks it temporary again.
            this.IsNavigatingToSettings = false;

            // Only record challenge progress if the match has been played
            if (this.versus.Match != null && Configuring.ShowChallenges)
            {
                // HasGameBeenPlayed, together with previousGameHadNoWinner, later decides whether
                // fireworks are queued.
                this.HasGameBeenPlayed = true;

                if (this.IsMultiplayerMenu)
                {
                    this.soundPlayer.Play(SoundEffect.MultiplayerVictory);
                }

                // The crowd chant is played only for multiplayer setups, even though the victory
                // sound above depends on the multiplayer menu flag instead.
                if (this.settings.MatchPlayerSettings.IsMultiplayer)
                {
                    // Play the crowd cheer for the winning avatar after chant subsides
                    this.PlayCrowdChantSoundForWinningPlayer();
                }

                // players is an array snapshot of the session list, and it is indexed in the same
                // order as the placements below. winningPlayer defaults to the first player in
                // case nobody is marked first.
                var players = this.Players.ToArray();
                var maxStatForMatch = 0;
                var winningPlayer = players[0];

                // Empty slots have their match and round stats reset, so leftover values are not
                // carried into medals or the next round.
                foreach (var player in players)
                {
                    if (!player.PlayerTypeForDisplay.IsHumanOrRobot())
                    {
                        player.Stats.ResetMatchStats();
                        player.Stats.ResetRoundStats();
                    }
                }

                var winnerIsLocal = false;
                // CalculatePlacements gives a placement per player index and reports through its
                // out argument whether the game had no winner. In the loop, every first-placed
                // player becomes winningPlayer, so with several first places the last one in list
                // order wins, and any first-placed human sets winnerIsLocal.
                placements = this.versus.CalculatePlacements(out this.previousGameHadNoWinner);
                for (int i = 0; i < placements.Length; ++i)
                {
                    if (placements[i] == 1 && players[i].IsHuman)
                    {
                        winnerIsLocal = true;
                    }

                    if (placements[i] == 1)
                    {
                        winningPlayer = players[i];
                    }

                    // maxStatForMatch is the sum of every player's WinsInSession; for example, 3
                    // and 1 give 4. It is handed to AwardMedals below.
                    maxStatForMatch += players[i].Stats.Get(StatType.WinsInSession);
                    // Each player's PlaceInSession stat is offered this match's placement through
                    // TrySetMin.
                    players[i].Stats.TrySetMin(StatType.PlaceInSession, placements[i]);
                }

                // The Complete3StarPuzzle achievement goes to the winning player's profile only in
                // practice puzzles played at difficulty index 2 or higher.
                if (this.settings.PuzzleSettings.IsPracticePuzzle && PracticePuzzleDifficultySelectionMenu.DifficultyIndex >= 2)
                {
                    AchievementTracker.Instance.CompleteAchievementDirect(
                        winningPlayer.Profile,
                        AchievementId.Complete3StarPuzzle);
                }

                if (this.settings.MatchModeSettings.ModeType.IsStoryMode())
                {
                    // In story modes a solo run always counts as a winner, because one human or
                    // robot player makes this true whatever the placement; with several players a
                    // human must have placed first.
                    this.isSinglePlayerWinner = (winnerIsLocal || numberOfHumanPlayers == 1);

                    // World achievements are considered only when the selected level index is 29,
                    // and then only when several players were present with a local human winner,
                    // or when the mode is the special portrait boss battle.
                    if (this.settings.PuzzleSettings.SelectedLevelIndex == 29)
                    {
                        if ((numberOfHumanPlayers > 1 && winnerIsLocal != false) ||
                            this.settings.MatchModeSettings.ModeType == ModeType.SpecialPortraitModeBossBattle)
                        {
                            // World indices 0 to 10 map to CompleteWorld1 to CompleteWorld11, and
                            // index 11 maps to CompleteStory; any other index awards nothing,
                            // though the cleared-stat update below still runs.
                            switch (this.settings.PuzzleSettings.SelectedWorld.Index)
                            {
                                case 0:
                                    AchievementTracker.Instance.CompleteAchievementDirect(
                                        winningPlayer.Profile,
                                        AchievementId.CompleteWorld1);
                                    break;
                                case 1:
                                    AchievementTracker.Instance.CompleteAchievementDirect(
                                        winningPlayer.Profile,
                                        AchievementId.CompleteWorld2);
                                    break;
                                case 2:
                                    AchievementTracker.Instance.CompleteAchievementDirect(
                                        winningPlayer.Profile,
                                        AchievementId.CompleteWorld3);
                                    break;
                                case 3:
                                    AchievementTracker.Instance.CompleteAchievementDirect(
                                        winningPlayer.Profile,
                                        AchievementId.CompleteWorld4);
                                    break;
                                case 4:
                                    AchievementTracker.Instance.CompleteAchievementDirect(
                                        winningPlayer.Profile,
                                        AchievementId.CompleteWorld5);
                                    break;
                                case 5:
                                    AchievementTracker.Instance.CompleteAchievementDirect(
                                        winningPlayer.Profile,
                                        AchievementId.CompleteWorld6);
                                    break;
                                case 6:
                                    AchievementTracker.Instance.CompleteAchievementDirect(
                                        winningPlayer.Profile,
                                        AchievementId.CompleteWorld7);
                                    break;
                                case 7:
                                    AchievementTracker.Instance.CompleteAchievementDirect(
                                        winningPlayer.Profile,
                                        AchievementId.CompleteWorld8);
                                    break;
                                case 8:
                                    AchievementTracker.Instance.CompleteAchievementDirect(
                                        winningPlayer.Profile,
                                        AchievementId.CompleteWorld9);
                                    break;
                                case 9:
                                    AchievementTracker.Instance.CompleteAchievementDirect(
                                        winningPlayer.Profile,
                                        AchievementId.CompleteWorld10);
                                    break;
                                case 10:
                                    AchievementTracker.Instance.CompleteAchievementDirect(
                                        winningPlayer.Profile,
                                        AchievementId.CompleteWorld11);
                                    break;
                                case 11:
                                    AchievementTracker.Instance.CompleteAchievementDirect(
                                        winningPlayer.Profile,
                                        AchievementId.CompleteStory);
                                    break;
                            }

                            // Every player, not just the winner, has the world's cleared stat
                            // offered today's date value through TrySetMin.
                            var completedStat = this.settings.PuzzleSettings.SelectedWorld.ClearedStat;
                            var currentDate = Constants.Today();
                            for (var i = 0; i < placements.Length; ++i)
                            {
                                players[i].Stats.TrySetMin(completedStat, currentDate);
                            }
                        }
                    }
                }

                // AwardMedals returns one entry per player, each holding the player and that
                // player's medals. Each medal's experience is scaled by
                // CalculateMedalMultiplierFor, so facing higher-level opponents or scoring highly
                // earns more.
                awardsForPlayers =
                    this.medalMaker.AwardMedals(this.settings.MatchModeSettings.ModeType, maxStatForMatch, players);

                for (var playerIndex = 0; playerIndex < awardsForPlayers.Length; ++playerIndex)
                {
                    Utilities.Tuple<IPlayer, IMedal[]> medalsForPlayer = awardsForPlayers[playerIndex];
                    // A null medal array ends the inner loop immediately, so a player without
                    // medals adds no experience.
                    for (var medalIndex = 0; medalsForPlayer.Two != null && medalIndex < medalsForPlayer.Two.Length;
                         ++medalIndex)
                    {
                        IMedal award = medalsForPlayer.Two[medalIndex];
                        var xpForMedal = award.GetXpFor(players[playerIndex], this.CalculateMedalMultiplierFor(players[playerIndex]));
                        players[playerIndex].Challenges.Progress.AddExperience(award.Id, xpForMedal);
                    }
                }

                // Leaderboard recording is done for every player after all medal experience has
                // been added.
                foreach (var player in players)
                {
                    player.Challenges.Progress.RecordToLeaderboard();
                }
            }

            // Simulations is null only on the first entry or after a final Exit. A return trip
            // keeps the existing slots, so avatar selection and ready markers survive a visit to a
            // menu.
            if (this.Simulations == null)
            {
                var simulations = new List<ILobbySlot>();
                var simulationsIndex = 0;
                var host = this.versus.SessionManager.CurrentSession.Host;
                foreach (var simulationToConfigure in this.Players)
                {
                    // Slots open in Showing when match results are being presented, and in Default
                    // otherwise.
                    var state = ShowChallenges ? ConfiguringState.Showing : ConfiguringState.Default;
                    // Each slot is built from the player's placement, the pedestal derived from
                    // it, and whether it is a single-player view. It also gets that player's
                    // medals or an empty array, the human count, and an avatar selector tied to
                    // the host's profile and the whole player list.
                    simulations.Add(
                        new SimulationToConfigure(
                            simulationToConfigure,
                            state,
                            PedestalTypeHelper.PlaceToPedestalType(placements[simulationsIndex], numberOfHumanPlayers, placements),
                            this.isSinglePlayerWinner || !this.IsMultiplayerMenu,
                            placements[simulationsIndex] == numberOfHumanPlayers,
                            awardsForPlayers[simulationsIndex] != null ? awardsForPlayers[simulationsIndex].Two : new IMedal[0],
                            numberOfHumanPlayers,
                            this.settings,
                            new AvatarSelector(host.Profile, simulationToConfigure, this.Players, this.settings.AvatarsAvailable, this.soundPlayer),
                            this.CalculateMedalMultiplierFor(simulationToConfigure)));

                    ++simulationsIndex;
                }

                // The list is built in session order, so slot index and player index match;
                // ChangeSelectedPlayerType and the OpenProfile path rely on that.
                this.Simulations = simulations;

                // Twelve fireworks are queued when a game was played with a winner, and either the
                // lobby is not single-player or the host's player was the solo winner; a solo loss
                // gets none.
                if (this.HasGameBeenPlayed && !this.previousGameHadNoWinner)
                {
                    if (!this.HostSimulation.IsSinglePlayer || this.HostSimulation.Player.GamePerformance.IsSoloWinner)
                    {
                        Versus.FireworksToLaunch += 12;
                    }
                }
            }

            // Puzzle Race and Tug of War clamp the modifier ranges to what the host has unlocked,
            // so the configured totals never exceed the host's unlock.
            if (this.settings.MatchModeSettings.ModeType == ModeType.PuzzleRace ||
                this.settings.MatchModeSettings.ModeType == ModeType.TugOfWar)
            {
                ConfigurationModifierSettings configurationModifierSettings =
                    this.settings.MatchModeSettings.MatchLimitSetting.ConfigurationModifierSettings;
                // The host's unlocked maximum is cast to byte before it is passed to
                // SetMinMaxRanges.
                var maxModifiersAndPowerUps = (byte)this.HostSimulation.Profile.UnlockableSettings.MaxNumberOfConcurrentModifiers;
                // A total of 0 (unset) and a total above the host's maximum are both reset to
                // 0..max for all three ranges. For example, a host max of 3 with a stored total of
                // 5 becomes SetMinMaxRanges(0, 3, 0, 3, 0, 3); a total of 2 is left as it is.
                if (configurationModifierSettings.MaximumTotalPropAndModifierCount == 0)
                {
                    configurationModifierSettings.SetMinMaxRanges(0, maxModifiersAndPowerUps, 0, maxModifiersAndPowerUps, 0, maxModifiersAndPowerUps);
                }
                else if (configurationModifierSettings.MaximumTotalPropAndModifierCount >
                         this.HostSimulation.Profile.UnlockableSettings.MaxNumberOfConcurrentModifiers)
                {
                    configurationModifierSettings.SetMinMaxRanges(0, maxModifiersAndPowerUps, 0, maxModifiersAndPowerUps, 0, maxModifiersAndPowerUps);
                }
            }

            var localHostAvatar = this.versus.SessionManager.CurrentSession.ActiveAvatar;

            // The background type is chosen based on your selected avatar in story mode or arcade mode
            if (this.settings.MatchModeSettings.ModeType.IsStoryMode() || !this.settings.MatchPlayerSettings.IsMultiplayer)
            {
                // Story and single-player lobbies take the background from the host player's
                // character index, read as an avatar type.
                AvatarType avatarType = (AvatarType)this.versus.SessionManager.CurrentSession.Host.CharacterIndex;
                this.backgroundType = avatarType.GetBackgroundForAvatar();
            }
            else if (localHostAvatar != null) // the background type is chosen based on your selected avatar when the host
            {
                // Multiplayer lobbies use the session's active avatar, and keep the previous
                // background when there is none.
                this.backgroundType = localHostAvatar.GetBackgroundForAvatar();
            }

            // If you are in a single-player game, you can navigate back to overworld after the description. But if you are a peon, then you cannot.
            // If  IsMultiplayerMenu == false, the local host should be a valid player and should either be player 1 or a peon
            // Essentially, host is the only person who can navigate away here.
            if (isHost)
            {
                // Only a host machine starts with slot 0 highlighted; non-host machines keep their
                // previous index until UpdateHostSelection sees a change.
                this.SelectedIndex = 0;
            }

            // The match is destroyed only after its placements and simulations have been read
            // above and by PlayCrowdChantSoundForWinningPlayer.
            this.versus.DestroyCurrentMatch();

            // The flag keeps the handler from being attached twice across return trips. Exit,
            // ExitWhenBelowOverlay and the leave-confirmation callback detach it and clear the
            // flag, so the next Enter attaches it again.
            if (!this.registeredForMatchAction)
            {
                this.registeredForMatchAction = true;
                this.versus.SessionManager.CurrentSession.MatchAction += this.OnMatchAction;
            }

            // Create dancing avatars for all active avatars, even in the ending game states
            for (int i = 0; i < Versus.DancingAvatars.Count; i++)
            {
                foreach (var player in this.Players)
                {
                    // Global dancing avatars are matched to session players by profile PlayerId
                    // and recorded in activeAvatars. On first run their Slot is reset to -1 so the
                    // block below assigns the player's real slot.
                    if (Versus.DancingAvatars[i].Player != null &&
                        player.Profile.PlayerId == Versus.DancingAvatars[i].Player.Profile.PlayerId)
                    {
                        this.activeAvatars[player] = Versus.DancingAvatars[i];
                        // After a match the map is refreshed from the global list in both cases;
                        // only the slot reset differs between first run and a return trip.
                        if (!firstRun)
                        {
                            break;
                        }
                        else
                        {
                            this.activeAvatars[player].Slot = -1;
                            break;
                        }
                    }
                }
            }

            // Expo setups reset the match mode after any multiplayer game with more than one
            // player, picking entry 6 of the available modes and re-applying expo mode.
            if (firstRun && this.settings.ExpoSettings.ResetAllSettingsAndRecreateExpoSettingsAfterMultiplayerGame &&
                this.Players.Count > 1)
            {
                this.settings.CreateMatchModeSettings();
                this.settings.MatchModeSettings = this.settings.MatchModesAvailable[6];
                this.settings.SetToExpoMode();

                foreach (var player in this.Players)
                {
                    if (player.PlayerType.IsRobot() && player.PlayerType != PlayerType.RobotBeginner)
                    {
                        // The match stats are copied aside before the robot's type is stepped back
                        // and copied in afterwards, so stepping the type down does not lose the
                        // match results.
                        var statsTracker = new StatTracker(player.Profile);
                        StatTracker.CopyMatchStats(player.Stats, statsTracker);
                        // Robots other than RobotBeginner are stepped back with
                        // AdvanceToPreviousType until their type value is 2 or lower.
                        while ((int)player.PlayerType > 2)
                        {
                            player.AdvanceToPreviousType();
                        }

                        StatTracker.CopyMatchStats(statsTracker, player.Stats);
                    }
                }
            }

            if (firstRun)
            {
                foreach (var player in this.Players)
                {
                    if (player.PlayerTypeForDisplay.IsHumanOrRobot())
                    {
                        // On first run, players without an avatar get a new one. An existing
                        // avatar is recreated after a 0.1 second delay when the character changed
                        // or it was hidden, then it is given the player's slot.
                        if (!this.activeAvatars.ContainsKey(player))
                        {
                            this.CreateAvatar(player, true);
                        }
                        else
                        {
                            DancingAvatar avatar = this.activeAvatars[player];
                            if (avatar.CharacterIndex != player.CharacterIndex || avatar.ShouldHide)
                            {
                                this.RemoveAvatar(player);
                                avatar = this.CreateAvatar(player, false);
                                avatar.Delay = 0.1f;
                            }

                            avatar.Slot = player.Slot;

                            // Animation choice: a winning pedestal plays victory, a robot shows
                            // ready, and anyone else shows unready, because humans must ready up
                            // again in the lobby.
                            if (avatar.PedestalType.HasValue && PedestalTypeHelper.IsWinner(avatar.PedestalType.Value))
                            {
                                avatar.OnVictory(player.IsRobot);
                            }
                            else if (player.IsRobot)
                            {
                                avatar.OnReady();
                            }
                            else
                            {
                                avatar.OnUnready();
                            }
                        }
                    }
                }
            }

            // The description is refreshed on every entry, because the mode or modifiers may have
            // changed in a menu.
            this.UpdateDescription();
            if (firstRun)
            {
                // Trial achievement upsells are checked only on first run, so coming back from a
                // menu or the upsell itself does not prompt again.
                this.TestForPendingAchievements();
            }

            // Pending achievements are cleared for any listed player whose entitlement has at
            // least one achievement category fully Unlocked.
            if (AchievementTracker.PendingAchievements.Count > 0 && this.Players != null)
            {
                for (var i = 0; i < this.Players.Count; ++i)
                {
                    var player = this.Players[i];
                    if (AchievementTracker.ContainsPlayerId(AchievementTracker.PendingAchievements, player.Profile.PlayerId))
                    {
                        var entitlement = player.Profile.Entitlement;
                        if (entitlement.CanAwardArcadeAchievements == FeatureAvailability.Unlocked ||
                            entitlement.CanAwardMultiplayerAchievements == FeatureAvailability.Unlocked ||
                            entitlement.CanAwardGeneralAchievements == FeatureAvailability.Unlocked ||
                            entitlement.CanAwardStoryAchievements == FeatureAvailability.Unlocked)
                        {
                            AchievementTracker.ClearPendingAchievements(player.Profile, entitlement);
                        }
                    }
                }
            }

            // With a single slot there is no pan down, so the camera target is shifted toward the
            // center of the stage. Tablets use -2.5 and other devices -4, and the shift applies
            // only when menus do not zoom or the device is a tablet.
            if (this.settings.MatchPlayerSettings.MaxPlayers == 1)
            {
                // single-player mode does not pan down, so move the camera to the right so that it looks like it's centered
                if (!this.settings.GameServiceSettings.ShouldZoomInMenus || this.platformServices.IsTablet)
                {
                    this.versus.TargetXOffset = this.platformServices.IsTablet ? -2.5f : -4.0f;
                }

                // Single-player lobbies also let the music advance to the next track.
                MusicExtensions.ShouldAdvanceMusic = true;
            }
        }

        /// <summary>
        /// Exits the state.
        /// </summary>
        /// <param name="nextGameState">The game state to transition to.</param>
        public override void Exit(IGameState nextGameState)
        {
            // Going to an alert counts as a temporary departure unless this state started the
            // alert itself because the session disconnected. In that case isExitingAlert is set,
            // and the exit stays final.
            if (nextGameState != null && nextGameState.IsAlert)
            {
                if (!this.isExitingAlert)
                {
                    this.navigatedToSettingsInternalOnly = true;
                }
            }

            // The MatchAction handler stays attached across temporary departures, and is detached
            // only on a final exit while a session still exists.
            if (this.versus.SessionManager.CurrentSession != null && this.registeredForMatchAction &&
                !this.navigatedToSettingsInternalOnly)
            {
                this.registeredForMatchAction = false;
                this.versus.SessionManager.CurrentSession.MatchAction -= this.OnMatchAction;
            }

            // Pending experience is flushed on every exit, temporary ones included, so it is
            // recorded even if the lobby is never re-entered.
            for (int index = 0; index < this.Simulations.Count; index++)
            {
                if (this.Simulations[index].ChallengeMaker != null)
                {
                    this.Simulations[index].ChallengeMaker.Progress.FlushPendingExperience();
                }
            }

            // base.Exit runs after the flush and before the flags below are reset.
            base.Exit(nextGameState);
            this.CanGoBack = false;
            // ShowChallenges is static, so clearing it means the next Enter shows no results
            // unless something sets it again.
            ShowChallenges = false;
            this.previousGameHadNoWinner = false;

            // A final exit clears notifications, disposes scoreboard slots, drops the slot list so
            // the next Enter rebuilds it, recenters the camera target and clears pending
            // achievements.
            if (!this.navigatedToSettingsInternalOnly)
            {
                this.notificationManager.Clear();
                for (var i = 0; i < this.Simulations.Count; ++i)
                {
                    // Only slots that are Scoreboard instances hold something to dispose; player
                    // slots are simply dropped.
                    if (this.Simulations[i] is Scoreboard)
                    {
                        ((Scoreboard)this.Simulations[i]).Dispose();
                    }
                }

                this.Simulations = null;

                this.versus.TargetXOffset = 0;

                if (AchievementTracker.PendingAchievements.Count > 0)
                {
                    AchievementTracker.PendingAchievements.Clear();
                }
            }

            // In portrait mode, moving on to the arcade leaderboard hides every tracked dancing
            // avatar. RemoveAvatar ignores players that are not in activeAvatars.
            if (this.versus.GameServiceSettings.IsInPortraitMode && nextGameState.GameStateType == GameStateType.ArcadeLeaderboard)
            {
                for (int i = 0; i < Versus.DancingAvatars.Count; i++)
                {
                    this.RemoveAvatar(Versus.DancingAvatars[i].Player);
                }
            }
        }

        /// <inheritdoc/>
        public override void ExitWhenBelowOverlay()
        {
            base.ExitWhenBelowOverlay();

            // While this state sits under an overlay, the handler is detached and the flag
            // cleared, so a later Enter attaches it again.
            if (this.versus.SessionManager.CurrentSession != null && this.registeredForMatchAction)
            {
                this.registeredForMatchAction = false;
                this.versus.SessionManager.CurrentSession.MatchAction -= this.OnMatchAction;
            }
        }

        /// <summary>
        /// Does simulation-independent updates (things that don't affect gameplay).
        /// </summary>
        /// <param name="elapsedTime">The elapsed time.</param>
        public override void UpdateAfterTransition(ref float elapsedTime)
        {
            // After the transition only the slots are ticked; session checks and input run in
            // OnUpdate.
            for (var i = 0; i < this.Simulations.Count; i++)
            {
                this.Simulations[i].Update(elapsedTime);
            }
        }

        /// <summary>
        /// Updates the state.
        /// </summary>
        /// <param name="elapsedTime">The elapsed time.</param>
        public override void UpdateWhenBelowOverlay(float elapsedTime)
        {
            // Once StartGame has begun, or a disconnect alert is being raised, the lobby stops
            // syncing, so avatars that StartGame removed are not recreated.
            if (this.startingGame || this.isExitingAlert)
            {
                return;
            }

            // While covered by an overlay, avatars, the description, ready animations and host
            // selection stay in sync, but slots are not ticked and the session is not watched.
            this.UpdateDancingAvatars();
            this.UpdateDescription();
            this.UpdatePlayerState();
            this.UpdateHostSelection();
        }

        /// <summary>
        /// Updates the state.
        /// </summary>
        /// <param name="elapsedTime">The elapsed time.</param>
        public override void OnUpdate(ref float elapsedTime)
        {
            // A completed state ignores further updates, so no second navigation can start.
            if (this.IsComplete)
            {
                return;
            }

            // setReadyDelay only counts down; OnInput reads it to allow SetReady once it reaches
            // zero or below.
            if (this.setReadyDelay > 0)
            {
                this.setReadyDelay -= elapsedTime;
            }

            // The ad check fires once, on the frame the timer crosses zero; later frames see a
            // non-positive timer and skip it.
            if (this.timeTillAd > 0)
            {
                this.timeTillAd -= elapsedTime;
                if (this.timeTillAd <= 0)
                {
                    //Instead of changing ShowInterstitial, this is a performance-based decision
                    bool showAd = false;
                    // showAd becomes true only for a lone player whose round score is below the
                    // mode's threshold: Heartbeat under 100, Marathon under 150, or Infinipuzzle
                    // under 75. Any other player count or mode leaves it false.
                    if (this.Players != null && this.Players.Count == 1 && this.Players[0].Stats != null && this.settings != null && this.settings.MatchModeSettings != null)
                    {
                        if (this.settings.MatchModeSettings.ModeType == ModeType.Heartbeat)
                        {
                            if (this.Players[0].Stats.Get(StatType.HeartbeatScoreInRound) < 100)
                            {
                                showAd = true;
                            }
                        }
                        else if (this.settings.MatchModeSettings.ModeType == ModeType.Marathon)
                        {
                            if (this.Players[0].Stats.Get(StatType.MarathonScoreInRound) < 150)
                            {
                                showAd = true;
                            }
                        }
                        else if (this.settings.MatchModeSettings.ModeType == ModeType.InfinitePuzzle)
                        {
                            if (this.Players[0].Stats.Get(StatType.InfinipuzzleScoreInRound) < 75)
                            {
                                showAd = true;
                            }
                        }
                    }

                    // ShowPostArcadeAd is called only when showAd stayed false. A lone Heartbeat
                    // player with 120 points sees the call, while one with 80 points does not.
                    if (this.platformServices.AdManager != null && !showAd)
                    {
                        this.platformServices.AdManager.ShowPostArcadeAd();
                    }
                }
            }

            int i;
            // Slots are ticked with the real frame time before the elapsed time is zeroed below.
            for (i = 0; i < this.Simulations.Count; i++)
            {
                this.Simulations[i].Update(elapsedTime);
            }

            // timeInConfiguring accumulates across frames and feeds the away-from-keyboard
            // threshold.
            this.timeInConfiguring += elapsedTime;
            // The caller sees zero after this method, so time spent in the lobby is not passed on
            // to anything the caller advances afterwards.
            elapsedTime = 0;
            var sessionState = this.versus.SessionManager.CurrentSession.SessionState;

            // This is a little convoluted. When a session state, we move from Transition to InGame. But we don't want the user
            // to be stuck in this state in the event that the user starts up a game, disconnects their controller, configures game,
            // etc. So we'll look for when this is an online game.
            if (sessionState == SessionState.InGame)
            {
                // Once the session moves to InGame, every machine starts the game from here, host
                // or not, so a machine whose player is still configuring is not left behind.
                this.StartGame();
            }
            else if (!this.versus.SessionManager.CurrentSession.IsSessionConnected)
            {
                // A lost connection raises an alert built for the current session state, except
                // for the error used when the player leaves to join an invite.
                if (sessionState != SessionState.ErrorForcedOutOfSessionToJoinInvite)
                {
                    // isExitingAlert stops UpdateWhenBelowOverlay and makes Exit treat the
                    // departure as final, so the slots are dropped.
                    this.isExitingAlert = true;
                    IGameState alertState = this.versus.CreateAlertMenuForSessionState(sessionState, this.HostSimulation.Controller);
                    this.NavigateTo(alertState, GameStateChangeType.Alert);
                }
            }
            else if (
                this.versus.SessionManager.CurrentSession.IsLocalPlayerHost &&
                this.settings.MatchPlayerSettings.OnlineSession &&
                this.versus.SessionManager.CurrentSession.SessionPrivacy == SessionPrivacy.PublicAway &&
                IsLocalMachineAwayFromKeyboard(this.versus.SessionManager.CurrentSession, this.settings) &&
                this.timeInConfiguring >= this.settings.ConfiguringSettings.TimeInLobbyBeforeAwayFromKeyboard)
            {
                // An online public-away lobby hosted here, with every local player idle beyond the
                // threshold and at least the minimum lobby time spent, pushes the
                // away-from-keyboard menu. It is marked as settings navigation so the return is
                // not a first run.
                this.IsNavigatingToSettings = true;
                IGameState alertState = this.versus.CreateGameState(
                    GameStateType.AwayFromKeyboardMenu,
                    this.versus.SessionManager.CurrentSession.Host.LocalController);
                this.NavigateTo(alertState, GameStateChangeType.Alert);
            }

            // IsComplete is read again because the branches above may have called NavigateTo or
            // StartGame this frame.
            if (!this.IsComplete)
            {
                // A disconnect alert ends the frame's work before any syncing, so avatars are not
                // rebuilt for a player who just left.
                var alertMenu = this.controllerDisconnectWatcher.CheckForDisconnects();
                if (alertMenu != null)
                {
                    this.IsNavigatingToSettings = true;
                    this.NavigateTo(alertMenu, GameStateChangeType.Alert);
                    return;
                }

                // This is the same sync sequence that UpdateWhenBelowOverlay runs, so avatars
                // behave the same whether or not an overlay covers the lobby.
                this.UpdateDancingAvatars();
                this.UpdateDescription();
                this.UpdatePlayerState();
                this.UpdateHostSelection();
            }
        }

        /// <summary>
        /// Inputs the given into the state.
        /// </summary>
        /// <param name="controller">The controller making the input.</param>
        /// <param name="inputType">The input type.</param>
        /// <returns>True if input was processed, false otherwise.</returns>
        public override bool OnInput(IController controller, ActionType inputType)
        {
            // A completed state reports the input as not handled, so the caller can route it
            // elsewhere.
            if (this.IsComplete)
            {
                return false;
            }
            else if (controller.LinkedController != null)
            {
                // Input from a linked controller is treated as input from the controller it links
                // to, so both reach the same player.
                controller = controller.LinkedController;
            }

            IPlayer localPlayer = null;
            // localPlayer stays null for controllers not bound to a local player, such as a new
            // controller trying to join or touch input in a single-player lobby.
            for (var j = 0; j < this.Players.Count; ++j)
            {
                if (this.Players[j].PlayerType == PlayerType.Local &&
                    this.Players[j].LocalController.Equals(controller))
                {
                    localPlayer = this.Players[j];
                    break;
                }
            }

            var settings = this.settings;
            // SimulationForPlayer returns null for a null player, so simulationToConfigure
            // non-null also means localPlayer is non-null.
            SimulationToConfigure simulationToConfigure = this.SimulationForPlayer(localPlayer);
            var isHost = this.versus.SessionManager.CurrentSession.IsLocalPlayerHost;

            bool inputProcessed = false;
            bool isStory = settings.MatchModeSettings.ModeType.IsStoryMode();

            // The highlighted slot gets first chance at every input, and anything it consumes
            // stops all further handling.
            if (this.SelectedIndex >= 0 && this.SelectedIndex < this.Simulations.Count)
            {
                if (this.Simulations[this.SelectedIndex].OnInput(inputType))
                {
                    return true;
                }
            }

            // always let them select an avatar if they are looking at a players avatar selection
            if (simulationToConfigure != null &&
                simulationToConfigure.CurrentConfiguringState == ConfiguringState.ShowingAvatarSelection)
            {
                // While a slot is in avatar selection every input is swallowed, as the
                // unconditional true return below shows: the selector sees the input first, then
                // Change or SetReady try to commit and CloseMenu backs out.
                simulationToConfigure.AvatarSelector.OnInput(inputType);
                if (ActionTypeHelpers.Matches(inputType, ActionType.Change) ||
                    ActionTypeHelpers.Matches(inputType, ActionType.SetReady))
                {
                    // The character index is captured before committing, so a real avatar change
                    // can be detected afterwards.
                    var originalModelCharacterIndex = localPlayer.CharacterIndex;
                    IPlayer conflictingPlayer = null;
                    int conflictingPlayerSlot = -1;

                    // CommitChanges fails when the chosen avatar conflicts with another player;
                    // the conflict details are ignored here and the slot shakes instead.
                    if (simulationToConfigure.AvatarSelector.CommitChanges(out conflictingPlayer, out conflictingPlayerSlot))
                    {
                        localPlayer.AvatarType = simulationToConfigure.AvatarSelector.CurrentAvatar;
                        simulationToConfigure.ExitAvatarSelect();

                        // Only single-player lobbies switch the background when the committed
                        // avatar differs; multiplayer lobbies keep the host-based background.
                        if (originalModelCharacterIndex != localPlayer.CharacterIndex &&
                            !settings.MatchModeSettings.MatchPlayerSettings.IsMultiplayer)
                        {
                            this.backgroundType = AvatarTypeExtensions.GetBackgroundForAvatar(
                                simulationToConfigure.AvatarSelector.CurrentAvatar);
                        }
                    }
                    else
                    {
                        // Each failed commit adds 0.1 to the shake time, so repeated attempts
                        // shake longer.
                        simulationToConfigure.TimeToShake += 0.1f;
                    }
                }
                else if (ActionTypeHelpers.Matches(inputType, ActionType.CloseMenu))
                {
                    // In portrait mode, closing the menu tries to keep the choice and discards it
                    // only on a conflict; in landscape, closing always discards it.
                    if (this.settings.GameServiceSettings.IsInPortraitMode)
                    {
                        var originalModelCharacterIndex = localPlayer.CharacterIndex;
                        IPlayer conflictingPlayer = null;
                        int conflictingPlayerSlot = -1;

                        if (simulationToConfigure.AvatarSelector.CommitChanges(out conflictingPlayer, out conflictingPlayerSlot))
                        {
                            localPlayer.AvatarType = simulationToConfigure.AvatarSelector.CurrentAvatar;
                            simulationToConfigure.ExitAvatarSelect();

                            if (originalModelCharacterIndex != localPlayer.CharacterIndex &&
                                !settings.MatchModeSettings.MatchPlayerSettings.IsMultiplayer)
                            {
                                this.backgroundType = AvatarTypeExtensions.GetBackgroundForAvatar(
                                    simulationToConfigure.AvatarSelector.CurrentAvatar);
                            }
                        }
                        else
                        {
                            simulationToConfigure.AvatarSelector.DiscardChanges();
                            simulationToConfigure.ExitAvatarSelect();
                        }
                    }
                    else
                    {
                        simulationToConfigure.AvatarSelector.DiscardChanges();
                        simulationToConfigure.ExitAvatarSelect();
                    }
                }

                // True even when nothing matched, so no other control reacts while avatar
                // selection is open.
                return true;
            }

            // Prevent user from backing out in any story mode (simply because its messy and easier to zig zag from other worlds if you did).
            if (!this.IsComplete && !isStory && ActionTypeHelpers.Matches(inputType, ActionType.Pause) &&
                settings.MatchPlayerSettings.MaxPlayers > 1 &&
                localPlayer != null)
            {
                // Pause opens the lobby menu only in non-story multi-slot lobbies with a known
                // local player. The opener's profile is passed on, and the settings flag makes the
                // return trip skip first-run setup.
                this.IsNavigatingToSettings = true;
                IGameState settingsState = this.versus.CreateGameState(GameStateType.LobbyMenu, null);
                ((LobbyMenu)settingsState).Opener = localPlayer.Profile;

                this.NavigateTo(settingsState, GameStateChangeType.Push);
                return true;
            }

            // Infinipuzzle lets an entitled host edit modifiers. In a single-slot lobby Pause
            // reaches this branch because the lobby-menu branch above requires more than one slot.
            if (!this.IsComplete &&
                !isStory &&
                settings.MatchModeSettings.ModeType == ModeType.InfinitePuzzle &&
                this.HostSimulation != null &&
                this.HostSimulation.Profile != null &&
                this.HostSimulation.Profile.Entitlement.CanUseInfinipuzzleModifiers &&
                simulationToConfigure != null)
            {
                //Editor controls
                bool isInputCorrect;

                // The keyboard uses a dedicated change-modifier action so its pause key keeps its
                // usual role; touch and gamepads use Pause.
                if (localPlayer.LocalController.Id == ControllerId.Keyboard)
                {
                    // Keyboard
                    isInputCorrect = ActionTypeHelpers.Matches(inputType, ActionType.ChangeModifierKeyboard);
                }
                else
                {
                    // Touch or Gamepad
                    isInputCorrect = ActionTypeHelpers.Matches(inputType, ActionType.Pause);
                }

                if (isInputCorrect)
                {
                    this.IsNavigatingToSettings = true;
                    IGameState configureModifiersState =
                        this.versus.CreateGameState(GameStateType.ConfigureModifiersMenu, null);
                    this.NavigateTo(configureModifiersState, GameStateChangeType.Push);
                    return true;
                }
            }

            // Moving a player between slots is offered only in local sessions, and only while the
            // slot allows avatar changes. MoveSimulation clears that permission until the swap
            // message arrives.
            if (this.versus.SessionManager.CurrentSession.IsLocal)
            {
                if (!this.IsComplete &&
                    !isStory &&
                    ActionTypeHelpers.Matches(inputType, ActionType.SnapRight) &&
                    settings.MatchPlayerSettings.MaxPlayers > 1 &&
                    localPlayer != null &&
                    simulationToConfigure.CanChangeAvatar)
                {
                    this.MoveSimulation(simulationToConfigure, true);
                    return true;
                }
                else if (!this.IsComplete &&
                    !isStory &&
                    ActionTypeHelpers.Matches(inputType, ActionType.SnapLeft) &&
                    settings.MatchPlayerSettings.MaxPlayers > 1 &&
                    localPlayer != null &&
                    simulationToConfigure.CanChangeAvatar)
                {
                    this.MoveSimulation(simulationToConfigure, false);
                    return true;
                }
            }

            if (!isStory &&
                simulationToConfigure != null &&
                ActionTypeHelpers.Matches(inputType, ActionType.Change) &&
                simulationToConfigure.CurrentConfiguringState != ConfiguringState.ShowingAvatarSelection)
            {
                // Change opens an upsell when the player's entitlement does not fully unlock
                // character changes. Otherwise it enters avatar selection, but only in the
                // multiplayer menu or when slot 0 is highlighted.
                if (localPlayer.Profile.Entitlement.CanChangeCharacter != FeatureAvailability.Unlocked)
                {
                    this.IsNavigatingToSettings = true;
                    // Both requests pop back to Configuring, so the upsell returns here either
                    // way.
                    var popRequest = new GameStateChangeRequest(GameStateType.Configuring, GameStateChangeType.Pop);
                    var replaceRequest = new GameStateChangeRequest(GameStateType.Configuring, GameStateChangeType.Pop);
                    this.NavigateTo(
                        new TrialExpired(
                            this.soundPlayer,
                            this.versus,
                            localPlayer.Profile,
                            localPlayer.LocalController,
                            entitlement => entitlement.CanChangeCharacter == FeatureAvailability.Unlocked,
                            popRequest,
                            replaceRequest,
                            this.entitlementManager,
                            StringId.TrialExpired,
                            StringId.TrialCharactersExplanation,
                            StringId.TrialExtrasExplanation,
                            StringId.StarterPackerUpgradeHeader,
                            StringId.TrialExtrasUpgradeHeaderXbox,
                            StringId.TrialNoLimitsUpgradeHeaderXbox,
                            StringId.FullGameUpgradeHeader,
                            StringId.Null,
                            new IconId[]
                            {
                                IconId.UpsellCharacters,
                                IconId.UpsellNoLimit,
                                IconId.UpsellExtras,
                            },
                            new StringId[]
                            {
                                StringId.TrialCharactersBlurb,
                                StringId.TrialNoLimitsBlurb,
                                StringId.TrialExtrasBlurb,
                            },
                            true,
                            TrialExpired.UpsellReason.ChangeCharacter),
                        GameStateChangeType.Push);
                    return true;
                }
                else if (this.IsMultiplayerMenu || this.SelectedIndex == 0)
                {
                    // Move to avatar select mode
                    simulationToConfigure.MoveToAvatarSelect();
                    return true;
                }
            }

            // SetReady acts only after the half-second entry delay. For a controller without a
            // player it attempts a join; for a waiting player it readies, starts the next puzzle,
            // or moves on.
            if (ActionTypeHelpers.Matches(inputType, ActionType.SetReady) && this.setReadyDelay <= 0)
            {
                // To execute they must be a valid player, not confirmed, and not locked. Locked means they are host or peon
                // View category states. Configuring is always UNLOCKED!
                if (localPlayer == null)
                {
                    // Allow adding more players when host is a current prestiged user
                    if (!isStory)
                    {
                        // Joining mid-lobby depends on the host's entitlement; without it, the
                        // join attempt turns into an upsell shown to the host's controller.
                        if (this.HostSimulation.Profile.Entitlement.CanJoinInProgress)
                        {
                            // AddLocalPlayer may refuse the controller, for example when there is
                            // no free place, and then nothing further happens.
                            if (this.versus.SessionManager.CurrentSession.AddLocalPlayer(controller))
                            {
                                this.soundPlayer.Play(SoundEffect.PlayerJoin);
                                // The new player's slot is found by controller and marked active
                                // so its avatar is set up immediately.
                                SimulationToConfigure player = this.SimulationForPlayer(controller);
                                if (player != null)
                                {
                                    player.MarkPlayerActive();
                                }
                            }
                        }
                        else
                        {
                            // Show the feature is locked menu for adding multiple players on someone who is not prestige. WAIT!
                            // If you are trialling then this is an upsell!
                            this.IsNavigatingToSettings = true;
                            // Both requests pop back to Configuring, so the upsell returns here
                            // either way.
                            var popRequest = new GameStateChangeRequest(
                                GameStateType.Configuring,
                                GameStateChangeType.Pop);
                            var replaceRequest = new GameStateChangeRequest(
                                GameStateType.Configuring,
                                GameStateChangeType.Pop);
                            this.NavigateTo(
                                new TrialExpired(
                                    this.soundPlayer,
                                    this.versus,
                                    this.HostSimulation.Profile,
                                    this.HostSimulation.Player.LocalController,
                                    entitlement => entitlement.Name != StringId.ViralSku,
                                    popRequest,
                                    replaceRequest,
                                    this.entitlementManager,
                                    StringId.TrialLimitless,
                                    StringId.TrialLimitlessExplanation,
                                    StringId.TrialExtrasExplanation,
                                    StringId.StarterPackerUpgradeHeader,
                                    StringId.TrialExtrasUpgradeHeaderXbox,
                                    StringId.TrialNoLimitsUpgradeHeaderXbox,
                                    StringId.FullGameUpgradeHeader,
                                    StringId.Null,
                                    new IconId[]
                                    {
                                        IconId.UpsellNoLimit,
                                        IconId.UpsellCharacters,
                                        IconId.UpsellExtras,
                                    },
                                    new StringId[]
                                    {
                                        StringId.TrialNoLimitsBlurb,
                                        StringId.TrialCharactersBlurb,
                                        StringId.TrialExtrasBlurb,
                                    },
                                    true,
                                    TrialExpired.UpsellReason.LocalGuestJoined),
                                GameStateChangeType.Push);
                        }
                    }
                }
                else if (localPlayer.PlayerState == PlayerState.Waiting)
                {
                    // Every ready attempt by a waiting player plays the confirm sound and counts
                    // as processed, even when a branch below only shows a notification or a trial
                    // prompt.
                    this.soundPlayer.Play(SoundEffect.Confirm);
                    inputProcessed = true;

                    // A practice puzzle winner skips the ready-up wait: the match is created and
                    // started here, difficulty bounds come from the practice difficulty index, and
                    // the next puzzle ID is chosen before Playing replaces this state.
                    if (this.settings.MatchModeSettings.ModeType == ModeType.PracticePuzzle &&
                        this.isSinglePlayerWinner)
                    {
                        localPlayer.Confirm();
                        this.versus.CreateMatch();
                        this.versus.SessionManager.CurrentSession.StartGame();
                        // Replicate the logic that is used to choose levels in story mode for practice puzzle mode.
                        // Since practice puzzle is not really story mode, we can't take advantage of these calculations.
                        Overworld.SetDifficultyBoundsBasedOnPracticePuzzleDifficultyIndex(
                            this.settings.PuzzleSettings,
                            this.settings.MatchModeSettings.MatchLimitSetting.ConfigurationModifierSettings,
                            this.settings.MatchModeSettings.ModeType == ModeType.PracticePuzzle
                                ? PracticePuzzleDifficultySelectionMenu.DifficultyIndex
                                : 1);
                        // A fresh RandomHelper is used for each pick, and the chosen ID is stored
                        // in the puzzle settings that Playing reads.
                        this.settings.PuzzleSettings.PuzzleId = this.versus.PuzzleFactory.GetNextPuzzleID(
                            new RandomHelper(),
                            this.settings.PuzzleSettings,
                            this.settings.MatchModeSettings.MatchLimitSetting.ConfigurationModifierSettings);
                        // Replace navigation removes this state from the stack instead of layering
                        // Playing on top of it.
                        this.NavigateTo(this.versus.CreateGameState(GameStateType.Playing, null), GameStateChangeType.Replace);
                    }
                    else if (isStory && this.isSinglePlayerWinner)
                    {
                        // The cleared check is made before MarkCurrentLevelAsCompleted, so
                        // LevelJustCleared is true only on the first clear; replaying a cleared
                        // level sets it false.
                        bool alreadyCleared = this.HostSimulation.Profile.GetCurrentLevelStatus().Type >= 1000000;

                        localPlayer.Confirm();
                        // The win is recorded now, after the check above; the round's time was
                        // already counted with the attempt when the board shut down.
                        this.HostSimulation.Profile.MarkCurrentLevelAsCompleted(this.HostSimulation.Profile.SelectedLevelId, 0);
                        // Both automatic flags are set on versus so the next match and puzzle
                        // begin without another trip through this lobby.
                        this.versus.AutomaticallyStartNextMatch = true;
                        this.versus.AutomaticallyMoveToNextPuzzle = true;
                        this.versus.LevelJustCleared = this.isSinglePlayerWinner && !alreadyCleared;

                        CutscenePlayer levelCompletedCutscene = null;
                        // A completion cutscene is looked for only when the platform supports
                        // cutscenes and the level has any.
                        if (this.settings.GameServiceSettings.SupportsCutscenes &&
                            this.settings.PuzzleSettings.SelectedLevelCutscenes.Length > 0)
                        {
                            levelCompletedCutscene = this.TryNavigateToCutscene(localPlayer);
                        }

                        // A pending notification screen takes priority and carries the cutscene
                        // forward through PendingCutscene. Otherwise the cutscene plays, or the
                        // player returns to the overworld. Each route waits the 0.25 second
                        // single-player delay.
                        if (NotificationStateManager.CanShowState(
                            this.GameStateType,
                            this.versus,
                            this.Players != null && this.Players.Count > 0 && this.Players[0].Profile.Entitlement.CanPlayStory == FeatureAvailability.TrialOnly,
                            out var nextGameStateType))
                        {
                            NotificationStateManager.PendingCutscene = levelCompletedCutscene;
                            var request = new GameStateChangeRequest(nextGameStateType, GameStateChangeType.ReplaceNonOverlay);
                            this.NavigateUsing(request, this.versus, TimeToDelayForSinglePlayer);
                        }
                        else if (levelCompletedCutscene != null)
                        {
                            this.NavigateTo(levelCompletedCutscene, GameStateChangeType.ReplaceNonOverlay, TimeToDelayForSinglePlayer);
                        }
                        else
                        {
                            this.soundPlayer.Play(SoundEffect.BackToMap);
                            this.NavigateBack(GameStateType.Overworld, TimeToDelayForSinglePlayer);
                        }
                    }
                    else if (settings.MatchPlayerSettings.IsMultiplayer && this.NotEnoughPlayers)
                    {
                        // In multiplayer a lone human or robot player cannot ready; a notification
                        // appears instead.
                        Notification notification = this.notificationFactory.CreateNotEnoughPlayersNotification();
                        this.notificationManager.AddNotification(notification);
                    }
                    else if (this.TestNumberOfGamesForTrials(false, false))
                    {
                        // Trialing user is unable to select ready since they have hit their max games; NOP!
                    }
                    else
                    {
                        // Ordinary ready: the player is confirmed, and the session moving to
                        // InGame later triggers StartGame in OnUpdate.
                        localPlayer.Confirm();
                        if (simulationToConfigure != null)
                        {
                            simulationToConfigure.MarkPlayerActive();
                        }
                    }
                }
            }

            // Let the Window choose which simulation is in-focus when in a single player session
            if (
                !isStory &&
                (localPlayer != null || controller.Id == ControllerId.TouchOrMouse) &&
                ActionTypeHelpers.Matches(inputType, ActionType.MenuLeft))
            {
                // Moving left wraps around. Adding numberOfSlots keeps the operand non-negative,
                // so with 4 slots index 0 becomes 3, and a starting index of -1 becomes (−1 − 1 +
                // 4) % 4 = 2.
                if (isHost && this.numberOfSlots > 1)
                {
                    // When in touch mode, and in single player mode, you are host, but no local player.
                    this.SelectedIndex =
                        (this.SelectedIndex - 1 + this.numberOfSlots) %
                        this.numberOfSlots; // avoid negatives, add numOfSlots
                    this.soundPlayer.Play(SoundEffect.MenuUp);
                }
            }

            if (
                !isStory &&
                (localPlayer != null || controller.Id == ControllerId.TouchOrMouse) &&
                ActionTypeHelpers.Matches(inputType, ActionType.MenuRight))
            {
                if (isHost && this.numberOfSlots > 1)
                {
                    // Moving right wraps too: with 4 slots, index 3 becomes (3 + 1 + 4) % 4 = 0.
                    this.SelectedIndex = (this.SelectedIndex + 1 + this.numberOfSlots) % this.numberOfSlots;
                    this.soundPlayer.Play(SoundEffect.MenuDown);
                }
            }

            if (!isStory &&
                localPlayer != null &&
                simulationToConfigure.CanChangeAvatar &&
                settings.MatchPlayerSettings.MaxPlayers > 1 &&
                ActionTypeHelpers.Matches(inputType, ActionType.ChangeHandicap))
            {
                // When expo settings allow it, the handicap steps 0, 1, 2, 3. At 3 it returns to 0
                // only when the slot has no handicap locks; otherwise it stays at 3 silently, but
                // the slot is still marked active.
                if (settings.ExpoSettings.AllowChangingHandicap)
                {
                    // Change players handicap, 0 -> 3 -> 0; COOL!
                    if (localPlayer.Profile.Handicap < 3)
                    {
                        localPlayer.Profile.Handicap += 1;
                        this.soundPlayer.Play(SoundEffect.ChangePlayer);
                    }
                    else if (simulationToConfigure.HandicapLocks == 0)
                    {
                        localPlayer.Profile.Handicap = 0;
                        this.soundPlayer.Play(SoundEffect.ChangePlayer);
                    }

                    simulationToConfigure.MarkPlayerActive();
                }
            }
            else if (!isStory &&
                localPlayer != null &&
                simulationToConfigure.CanChangeAvatar &&
                this.ShouldShowLeaderboard &&
                ActionTypeHelpers.Matches(inputType, ActionType.ChangeHandicap))
            {
                // The leaderboard is a temporary departure: only the internal flag is set, so
                // Enter skips first-run setup and Exit keeps the slots, while
                // IsNavigatingToSettings stays false.
                this.IsNavigatingToSettings = false;
                this.navigatedToSettingsInternalOnly = true;
                this.soundPlayer.Play(SoundEffect.CancelOption);

                // CreateScoreboard returns null when no scoreboard types are configured, and that
                // null is passed straight into the leaderboard state.
                this.NavigateTo(
                    new ArcadeLeaderboard(
                        this.versus,
                        localPlayer.Profile,
                        localPlayer.LocalController,
                        this.CreateScoreboard(),
                        this.soundPlayer),
                    GameStateChangeType.Push,
                    TimeToDelayForSinglePlayer);
            }

            if (ActionTypeHelpers.Matches(inputType, ActionType.OpenProfile) &&
                localPlayer != null &&
                simulationToConfigure != null &&
                simulationToConfigure.CanChangeAvatar &&
                this.BragButtonString != StringId.Empty)
            {
                // The brag is gated on BragButtonString being non-empty, so the button rules
                // decide when bragging is possible.
                var playerProfile = localPlayer.Profile;
                // A single-player winner brags about the level; otherwise a scoreboard mode brags
                // the player's high-score stat under the modifier-specific scoreboard ID.
                if (this.isSinglePlayerWinner)
                {
                    var bragInfo = new BragInfo(playerProfile.SelectedLevelId);
                    this.platformServices.BragToService(bragInfo);
                }
                else if (this.settings.MatchModeSettings.ShowScoreboard)
                {
                    var bragInfo = new BragInfo(
                        CalculateScoreboardId(this.settings),
                        playerProfile.Stats.Get(settings.MatchModeSettings.HighscoreStat.Value));
                    this.platformServices.BragToService(bragInfo);
                }
            }
            else if (ActionTypeHelpers.Matches(inputType, ActionType.OpenProfile) &&
                    this.ShowSelectProfileButton &&
                    simulationToConfigure != null &&
                    this.SelectedIndex >= 0 &&
                    this.SelectedIndex < this.Players.Count)
            {
                // Players and slots share an order, so the highlighted index picks the player
                // whose profile is shown.
                var selectedPlayer = this.Players[this.SelectedIndex];
                if (selectedPlayer.Profile != null && selectedPlayer.Profile.HasNetworkProfile)
                {
                    // The profile view needs a network profile on both sides. The viewer is this
                    // controller's own slot profile, or failing that the first local player with a
                    // network profile; without one nothing is shown.
                    IPlayerProfile localHostProfile = simulationToConfigure.Profile != null && simulationToConfigure.Profile.HasNetworkProfile ?
                        simulationToConfigure.Profile :
                        null;

                    if (localHostProfile == null)
                    {
                        IPlayer localHumanPlayer = null;
                        var len = this.Players.Count;
                        for (var i = 0; i < len; ++i)
                        {
                            var player = this.Players[i];
                            if (player.PlayerType == PlayerType.Local &&
                                player.Profile != null &&
                                player.Profile.HasNetworkProfile)
                            {
                                localHumanPlayer = player;
                                break;
                            }
                        }

                        if (localHumanPlayer != null)
                        {
                            localHostProfile = localHumanPlayer.Profile;
                        }
                    }

                    if (localHostProfile != null)
                    {
                        this.platformOverlay.ShowProfileUX(controller, localHostProfile, selectedPlayer.Profile);
                    }
                }
            }
            else if (ActionTypeHelpers.Matches(inputType, ActionType.CloseMenu))
            {
                // If you don't have an IPlayer associated with you and you press backspace, buh bye!
                bool forceSettingsExit = false;
                // CloseMenu first unreadies a ready player. Otherwise it leaves the lobby when
                // that player's removal should end configuring, or it drops just that player.
                IPlayer targetPlayer = null;

                // The null controller has no player, so it always heads for the leave path.
                if (controller.Equals(NullController.Instance))
                {
                    forceSettingsExit = true;
                }
                else
                {
                    targetPlayer = null;
                    for (var i = 0; i < this.Players.Count; ++i)
                    {
                        IPlayer player = this.Players[i];
                        if (player.PlayerType == PlayerType.Local &&
                            player.LocalController.Equals(controller))
                        {
                            targetPlayer = this.Players[i];
                            break;
                        }
                    }

                    if (targetPlayer != null)
                    {
                        // A ready player only steps back to waiting; closing the menu again is
                        // needed to leave.
                        if (targetPlayer.PlayerState == PlayerState.Ready)
                        {
                            targetPlayer.Unconfirm();
                            this.soundPlayer.Play(SoundEffect.SelectOption);
                            SimulationToConfigure simulation = this.SimulationForPlayer(controller);
                            if (simulation != null)
                            {
                                simulation.MarkPlayerActive();
                            }
                        }
                        else if (this.ShouldExitConfiguringIfRemoved(controller))
                        {
                            // handledByTouch marks that a multiplayer touch user was already sent
                            // to the lobby menu or the overworld, so the generic leave path below
                            // must not run as well.
                            bool handledByTouch = false;
                            if (settings.MatchPlayerSettings.IsMultiplayer && localPlayer != null)
                            {
                                if (localPlayer.LocalController.PlatformInputType == PlatformType.None ||
                                    localPlayer.LocalController.PlatformInputType == PlatformType.Touch)
                                {
                                    handledByTouch = true;
                                    // Touch users in multiplayer open the lobby menu when the mode
                                    // shows it; otherwise they leave for the overworld through the
                                    // cutscene and notification chain.
                                    if (settings.MatchModeSettings.MatchPlayerSettings.ShowMultiplayerMenu)
                                    {
                                        this.IsNavigatingToSettings = true;
                                        IGameState settingsState = this.versus.CreateGameState(GameStateType.LobbyMenu, null);
                                        ((LobbyMenu)settingsState).Opener = localPlayer.Profile;
                                        this.NavigateTo(settingsState, GameStateChangeType.Push);
                                    }
                                    else
                                    {
                                        this.soundPlayer.Play(SoundEffect.BackToMap);
                                        // The cleared check uses the host profile's level status
                                        // before any completion is recorded on this path.
                                        var tournamentAnswer =
                                            this.HostSimulation.Profile.GetCurrentLevelStatus().Type >= 1000000;
                                        this.versus.LevelJustCleared =
                                            this.isSinglePlayerWinner && !tournamentAnswer;

                                        CutscenePlayer cutscenePlayer = null;
                                        // Cutscenes are offered only for real story levels, not
                                        // practice puzzles, and only if the level lists any.
                                        if (isStory &&
                                            !settings.PuzzleSettings.IsPracticePuzzle &&
                                            settings.PuzzleSettings.SelectedLevelCutscenes.Length > 0)
                                        {
                                            // The current level can have directors commentary, but does not currently have a cutscene.
                                            cutscenePlayer = this.TryNavigateToCutscene(localPlayer);
                                        }

                                        // The notification screen takes priority and carries any
                                        // cutscene forward, matching the ready path above.
                                        if (NotificationStateManager.CanShowState(
                                            this.GameStateType,
                                            this.versus,
                                            this.Players != null && this.Players.Count > 0 && this.Players[0].Profile.Entitlement.CanPlayStory == FeatureAvailability.TrialOnly,
                                            out var nextGameStateType))
                                        {
                                            NotificationStateManager.PendingCutscene = cutscenePlayer;
                                            var request = new GameStateChangeRequest(nextGameStateType, GameStateChangeType.ReplaceNonOverlay);
                                            this.NavigateUsing(request, this.versus, TimeToDelayForSinglePlayer);
                                        }
                                        else if (cutscenePlayer != null)
                                        {
                                            this.NavigateTo(cutscenePlayer, GameStateChangeType.ReplaceNonOverlay,
                                                TimeToDelayForSinglePlayer);
                                        }
                                        else
                                        {
                                            this.soundPlayer.Play(SoundEffect.BackToMap);
                                            this.NavigateBack(GameStateType.Overworld, TimeToDelayForSinglePlayer);
                                        }
                                    }
                                }
                            }

                            // Non-touch users take the generic leave path.
                            if (!handledByTouch)
                            {
                                forceSettingsExit = true;
                            }
                        }
                        else
                        {
                            // A player whose removal should not end configuring simply leaves the
                            // session slot, and the host's saved robot defaults are refreshed.
                            targetPlayer.RevertToNone(false);
                            this.soundPlayer.Play(SoundEffect.PlayerLeave);
                            this.UpdateDefaultPlayerTypes();
                        }
                    }
                }

                if (forceSettingsExit)
                {
                    // Leaving outright is allowed only when expo settings permit it or the lobby
                    // has a single slot; otherwise the request is ignored.
                    if (settings.ExpoSettings.AllowExitMultiplayerConfiguring ||
                        settings.MatchPlayerSettings.MaxPlayers == 1)
                    {
                        if (!isStory)
                        {
                            // The selectOption sound is the unlock and forward sound... we don't want it to play for story mode.
                            this.soundPlayer.Play(SoundEffect.SelectOption);
                        }

                        // Sessions that ask before leaving push a yes/no box on the leaving
                        // player's controller, or the host's when no player was found.
                        if (this.versus.SessionManager.CurrentSession.ShouldPromptBeforeLeaving)
                        {
                            // Show yes-no message box here
                            IController controllerForDisplay =
                                this.versus.SessionManager.CurrentSession.Host.LocalController;
                            if (targetPlayer != null)
                            {
                                controllerForDisplay = targetPlayer.LocalController;
                            }

                            this.IsNavigatingToSettings = true;
                            // The callback runs only on confirmation: it detaches the handler,
                            // clears the match and pops back to multiplayer mode selection.
                            IGameState confirmationState = new ConfirmationMenu(
                                controllerForDisplay,
                                this.soundPlayer,
                                this.versus,
                                this.settings,
                                StringId.AreYouSureYouWantToLeaveTheMatch,
                                (versus) =>
                                {
                                    if (this.registeredForMatchAction)
                                    {
                                        this.registeredForMatchAction = false;
                                        this.versus.SessionManager.CurrentSession.MatchAction -= this.OnMatchAction;
                                    }

                                    this.versus.ClearMatch();

                                    return new GameStateChangeRequest(
                                        GameStateType.SelectMultiplayerMode,
                                        GameStateChangeType.Pop);
                                });
                            this.NavigateTo(confirmationState, GameStateChangeType.Push);
                        }
                        else
                        {
                            // The handler is detached before ClearMatch so no swap message reaches
                            // slots that are about to go away.
                            if (this.registeredForMatchAction)
                            {
                                this.registeredForMatchAction = false;
                                this.versus.SessionManager.CurrentSession.MatchAction -= this.OnMatchAction;
                            }

                            this.versus.ClearMatch();

                            // The cleared flag is computed the same way as in the touch path,
                            // before leaving.
                            var tournamentAnswer =
                                this.HostSimulation.Profile.GetCurrentLevelStatus().Type >= 1000000;
                            this.versus.LevelJustCleared = this.isSinglePlayerWinner && !tournamentAnswer;

                            CutscenePlayer cutscenePlayer = null;
                            if (isStory &&
                                !settings.PuzzleSettings.IsPracticePuzzle &&
                                settings.PuzzleSettings.SelectedLevelCutscenes.Length > 0)
                            {
                                // The current level can have directors commentary, but does not currently have a cutscene.
                                cutscenePlayer = this.TryNavigateToCutscene(localPlayer);
                            }

                            if (NotificationStateManager.CanShowState(
                                this.GameStateType,
                                this.versus,
                                this.Players != null && this.Players.Count > 0 && this.Players[0].Profile.Entitlement.CanPlayStory == FeatureAvailability.TrialOnly,
                                out var nextGameStateType))
                            {
                                NotificationStateManager.PendingCutscene = cutscenePlayer;
                                var request = new GameStateChangeRequest(nextGameStateType, GameStateChangeType.ReplaceNonOverlay);
                                this.NavigateUsing(request, this.versus, TimeToDelayForSinglePlayer);
                            }
                            else if (cutscenePlayer != null)
                            {
                                this.NavigateTo(cutscenePlayer, GameStateChangeType.ReplaceNonOverlay,
                                    TimeToDelayForSinglePlayer);
                            }
                            else
                            {
                                // The back-to-map sound plays only for a winner or the boss modes;
                                // other exits leave silently.
                                if (this.isSinglePlayerWinner ||
                                    this.settings.MatchModeSettings.ModeType == ModeType.PuzzleBossBattle ||
                                    this.settings.MatchModeSettings.ModeType == ModeType.SpecialPortraitModeBossBattle)
                                {
                                    this.soundPlayer.Play(SoundEffect.BackToMap);
                                }

                                // GameStateType.None is passed as the target of this back
                                // navigation.
                                this.NavigateBack(GameStateType.None, TimeToDelayForSinglePlayer);
                            }
                        }
                    }
                }
            }

            // Change player types for those simulations that are not human, settings, or are locked to host type on!
            if (
                !isStory &&
                ActionTypeHelpers.Matches(inputType, ActionType.MenuUp) &&
                this.numberOfSlots > 1)
            {
                // Only do this if no simulation or they are the host
                if (isHost && localPlayer != null)
                {
                    // Only the host's own local player can cycle the highlighted slot's player
                    // type, and only in non-story lobbies with more than one slot.
                    this.ChangeSelectedPlayerType(true);
                }
            }

            if (
                !isStory &&
                ActionTypeHelpers.Matches(inputType, ActionType.MenuDown) &&
                this.numberOfSlots > 1)
            {
                // Only do this if no simulation or they are the host and the simulation is not confirmed!
                if (isHost && localPlayer != null)
                {
                    // MenuDown steps the player type backward, mirroring MenuUp.
                    this.ChangeSelectedPlayerType(false);
                }
            }

            // Only the waiting-player SetReady path sets this flag. Paths that returned early
            // report true, and every other path reports false.
            return inputProcessed;
        }

        /// <summary>
        /// Removes the avatar for the given player.
        /// </summary>
        /// <param name="player">The player to remove.</param>
        private void RemoveAvatar(IPlayer player)
        {
            // A player without an avatar is ignored. A removed avatar is only marked hidden; it
            // stays in the global dancing-avatar list, and only this state's map forgets it, so
            // CreateAvatar can add a fresh one.
            if (this.activeAvatars.ContainsKey(player))
            {
                this.activeAvatars[player].ShouldHide = true;
                this.activeAvatars.Remove(player);
            }
        }

        /// <summary>
        /// Creates the avatar for the player and adds it to the active collection.
        /// </summary>
        /// <param name="configuringPlayer">The player we are configuring.</param>
        /// <param name="isFirstRun">True if this is the first run.</param>
        /// <returns>The new DancingAvatar.</returns>
        private DancingAvatar CreateAvatar(IPlayer configuringPlayer, bool isFirstRun)
        {
            // Winners of single-player games, and every human in a one-slot lobby, get a happy
            // avatar; robots keep their default emotion.
            DancingAvatar avatar = DancingAvatar.Create(configuringPlayer, isFirstRun);

            // HAPPY AVATAR YOU WON YOU ARE PERSON!
            if (this.isSinglePlayerWinner || this.settings.MatchPlayerSettings.MaxPlayers == 1)
            {
                if (configuringPlayer.IsHuman)
                {
                    avatar.EmotionType = EmotionType.Happy;
                }
            }

            // The avatar joins the shared global list, which the match-result block in Enter later
            // matches to players by PlayerId.
            Versus.DancingAvatars.Add(avatar);

            // The indexer overwrites any existing entry, so a player maps to one avatar at a time
            // here.
            this.activeAvatars[configuringPlayer] = avatar;

            // Outside the multiplayer menu new avatars appear after 0.125 seconds (0.1 × 1.25);
            // multiplayer keeps the avatar's own default delay.
            if (!this.IsMultiplayerMenu)
            {
                // At last!
                avatar.Delay = 0.1f * 1.25f;
            }

            return avatar;
        }


        /// <summary>
        /// When a match action message is received.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="e">The MatchActionEventArgs.</param>
        private void OnMatchAction(object sender, MatchActionEventArgs e)
        {
            // Only slot swaps are handled; every other match action is ignored by this state.
            switch (e.MatchAction.MatchActionType)
            {
                case MatchActionType.SwapSimulations:
                    this.SwapSimulations(e.MatchAction.SourcePlayer, e.MatchAction.TargetPlayer);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Moves the simulation.
        /// </summary>
        /// <param name="configuringSim">The configuring simulation to move.</param>
        /// <param name="moveRight">True if we should move right, false if left.</param>
        private void MoveSimulation(SimulationToConfigure configuringSim, bool moveRight)
        {
            // need to mark them active here otherwise the avatar will try to be re-created the player for a single frame.
            // And MOST IMPORTANTLY! We need to prevent the host from triggering another move till after the move message has
            // been sent and the states are swapped.
            configuringSim.CanChangeAvatar = false;
            // CanChangeAvatar is cleared before the request goes out and restored in
            // SwapSimulations. Without this the host could send a second move before the first
            // swap arrives.
            configuringSim.MarkPlayerActive();
            // The move is requested from the session; the slots change only when the resulting
            // SwapSimulations action arrives through OnMatchAction.
            this.versus.SessionManager.CurrentSession.MoveSimulation(configuringSim.Player, moveRight);
        }

        /// <summary>
        /// Swaps the simulations of player1 and player2, ordered on their slot numbers.
        /// </summary>
        /// <param name="player1">The first simulation.</param>
        /// <param name="player2">The second simulation.</param>
        private void SwapSimulations(IPlayer player1, IPlayer player2)
        {
            // IDs are read before the null check; a missing player or profile gives
            // PlayerId.Empty, and a missing source player ends the swap.
            var player1Id = player1 != null && player1.Profile != null ? player1.Profile.PlayerId : PlayerId.Empty;
            var player2Id = player2 != null && player2.Profile != null ? player2.Profile.PlayerId : PlayerId.Empty;

            if (player1 == null)
            {
                return;
            }

            // At this point, it doesn't matter what the host thinks player 1 and player 2 are. In fact, they may be the host's
            // player 3 and player 4. But what this means it that we will match from the start of the simulations array to
            // find the simulation for player 1 and player 2.
            SimulationToConfigure selectedPlayer = null;
            SimulationToConfigure targetPlayer = null;
            // Slots are matched by both PlayerId and slot number, because one profile can fill
            // several slots, for example several local guests.
            for (var i = 0; i < this.Simulations.Count; i++)
            {
                SimulationToConfigure sim = (SimulationToConfigure)this.Simulations[i];
                if (sim.Player.Profile != null)
                {
                    if (sim.Player.Profile.PlayerId == player1Id && sim.Player.Slot == player1.Slot)
                    {
                        selectedPlayer = sim;
                    }
                    else if (player2 != null && sim.Player.Profile.PlayerId == player2Id && sim.Player.Slot == player2.Slot)
                    {
                        targetPlayer = sim;
                    }
                }
            }

            // The source slot may change avatars again once its swap arrives, even if no target
            // slot was found.
            if (selectedPlayer != null)
            {
                // Here we will mark the player as not changeable; it keeps the user from weirdness.
                selectedPlayer.CanChangeAvatar = true;
                if (targetPlayer != null)
                {
                    // Each found slot is stored at the index given by its own Slot, so the list
                    // order follows the swapped slot numbers.
                    this.Simulations[selectedPlayer.Slot] = selectedPlayer;
                    this.Simulations[targetPlayer.Slot] = targetPlayer;

                    // Make sure we remove the selected player and put in on the target player; the internal state will remain but the visual state
                    // will shift (i.e. we are just swapping profiles).
                    if (selectedPlayer.IsSelected)
                    {
                        // The highlight follows the slot it was on: whichever of the two slots was
                        // selected hands the selection to the other, and SelectedIndex is moved to
                        // match.
                        selectedPlayer.IsSelected = false;
                        this.SelectedIndex = targetPlayer.Slot;
                        targetPlayer.IsSelected = true;
                    }
                    else if (targetPlayer.IsSelected)
                    {
                        targetPlayer.IsSelected = false;
                        this.SelectedIndex = selectedPlayer.Slot;
                        selectedPlayer.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Determines if the session should be exited if the controller signs out. We do NOT always want to do this since
        /// if this is an online game, we should not exit!
        /// </summary>
        /// <param name="controller">The controller in question.</param>
        /// <returns>True if we should exit, false otherwise.</returns>
        private bool ShouldExitConfiguringIfRemoved(IController controller)
        {
            // If you are the host, it's going to exit anyway. SNORE! So we will honor the normal path.
            if (this.IsHostController(controller))
            {
                // Removing the host's controller always ends configuring.
                return true;
            }
            else if (this.settings.MatchPlayerSettings.OnlineSession)
            {
                // Here we are online. We need to test and see if there are any other local players. If so, we do not want to exit if this is an online game.
                for (var i = 0; i < this.Players.Count; i++)
                {
                    // Online, another local player on a different controller whose PlayerId is a
                    // network type keeps the lobby open, so only that one player leaves.
                    var player = this.Players[i];
                    if (player.PlayerType == PlayerType.Local && !player.LocalController.Equals(controller))
                    {
                        if (player.Profile.PlayerId.PlayerType == PlayerType.Network)
                        {
                            return false;
                        }
                    }
                }

                // Online with no such other local player, configuring ends.
                return true;
            }
            else
            {
                // Offline, a non-host controller never ends configuring; its player just leaves
                // the slot.
                return false;
            }
        }

        /// <summary>
        /// Starts the game.
        /// </summary>
        private void StartGame()
        {
            // The highlight is cleared and startingGame stops the overlay sync, before the match
            // is built.
            this.SelectedIndex = -1;
            this.startingGame = true;
            // The match is created before the Playing state, which is then entered after the delay
            // computed below.
            this.versus.CreateMatch();
            IGameState next = this.versus.CreateGameState(GameStateType.Playing, null);

            // Flush any pending experience.
            for (int index = 0; index < this.Simulations.Count; index++)
            {
                // Pending experience is flushed before the slots are discarded by the Exit that
                // follows.
                if (this.Simulations[index].ChallengeMaker != null)
                {
                    this.Simulations[index].ChallengeMaker.Progress.FlushPendingExperience();
                }
            }

            for (int index = 0; index < this.Players.Count; index++)
            {
                IPlayer player = this.Players[index];
                // Human ViralSku players use up one multiplayer game per start; Math.Max keeps the
                // count at zero or above before the byte cast.
                if (player.IsHuman && player.Profile.Entitlement.Name == StringId.ViralSku)
                {
                    // Decrease the number of multiplayer games
                    var remainingGames = (byte)Math.Max(0, player.Profile.PlayerSettings.MultiplayerGamesRemaining - 1);
                    player.Profile.PlayerSettings.MultiplayerGamesRemaining = remainingGames;
                }

                // Every player's avatar is hidden before gameplay begins.
                this.RemoveAvatar(player);
            }

            // Multiplayer waits 0.1 seconds per possible player plus 0.25; 4 players give 0.4 +
            // 0.25 = 0.65 seconds. Single-player waits 0.25 seconds in total.
            var wait = this.settings.MatchPlayerSettings.MaxPlayers * 0.1f;
            var secondWait = Configuring.TimeToDelayForSinglePlayer;
            if (!this.IsMultiplayerMenu)
            {
                wait = Configuring.TimeToDelayForSinglePlayer;
                secondWait = 0.0f;
            }

            this.NavigateTo(next, GameStateChangeType.Replace, wait + secondWait);
        }

        /// <summary>
        /// Changes the selected player type.
        /// </summary>
        /// <param name="advanceToNext">True to advance to next value, false to backup to the previous.</param>
        private void ChangeSelectedPlayerType(bool advanceToNext)
        {
            // An index outside the player list, including -1, makes this a no-op.
            if (this.Players.Count <= this.SelectedIndex || this.SelectedIndex < 0)
            {
                return;
            }

            IPlayer player = this.Players[this.SelectedIndex];
            var oldPlayerType = player.PlayerType;

            if (advanceToNext)
            {
                // AdvanceToNextType and AdvanceToPreviousType may refuse the change; comparing
                // with the old type below detects that.
                player.AdvanceToNextType();
            }
            else
            {
                player.AdvanceToPreviousType();
            }

            // The sound reports the outcome: failure when the type did not change, leave when it
            // became None, confirm when a player was added, and a cursor sound for robot-to-robot
            // changes.
            if (oldPlayerType == player.PlayerType)
            {
                this.soundPlayer.Play(SoundEffect.ChangePlayerFailed);
            }
            else if (player.PlayerType == PlayerType.None)
            {
                // A slot whose player became None is reset as well, so its configuration is
                // cleared along with the player.
                this.soundPlayer.Play(SoundEffect.PlayerLeave);
                ((SimulationToConfigure)this.Simulations[this.selectedIndex]).RevertToNone();
            }
            else if (oldPlayerType == PlayerType.None)
            {
                this.soundPlayer.Play(SoundEffect.Confirm);
            }
            else
            {
                this.soundPlayer.Play(advanceToNext ? SoundEffect.CursorRight3 : SoundEffect.CursorRight4);
            }

            // Every change is saved as the host's default robot lineup.
            this.UpdateDefaultPlayerTypes();
        }

        /// <summary>
        /// Test to see if the given controller is the host TM controller for this session.
        /// </summary>
        /// <param name="controller">The controller to test.</param>
        /// <returns>True if this is the owner, false otherwise.</returns>
        private bool IsHostController(IController controller)
        {
            IPlayer host = this.versus.SessionManager.CurrentSession.Host;
            // Only a local host can own a controller; a remote host always yields false.
            return host.PlayerType == PlayerType.Local && host.LocalController.Equals(controller);
        }

        /// <summary>
        /// Gets the dancing avatar, if any for a given slot number.
        /// </summary>
        /// <param name="slot">The slot number.</param>
        /// <returns>The avatar or null.</returns>
        private DancingAvatar GetAvatarForSlot(int slot)
        {
            // The first active avatar in the map with that slot number is returned, or null when
            // no avatar has that slot.
            foreach (var entry in this.activeAvatars)
            {
                if (entry.Value.Slot == slot)
                {
                    return entry.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Updates the dancing avatars in both the dancing avatar collection as well as the simulation collection.
        /// </summary>
        private void UpdateDancingAvatars()
        {
            // recreate records whether any avatar was removed this pass; new avatars then appear
            // after a short delay instead of instantly.
            bool recreate = false;
            var players = this.Players;

            if (players != null)
            {
                // Scan the players to see if any are missing or need to be hidden. But we can remove simultaneously since it could be
                // the set a player had previously.
                foreach (var player in players)
                {
                    // The avatar is looked up by the player's slot, not by player, so an avatar
                    // left behind at a slot the player has moved away from is still found and
                    // checked.
                    var avatarForSlot = this.GetAvatarForSlot(player.Slot);
                    if (player.PlayerTypeForDisplay.IsHumanOrRobot())
                    {
                        if (avatarForSlot != null)
                        {
                            // An avatar showing the wrong character, or one already hidden, is
                            // removed so the second pass can build a correct one.
                            if (avatarForSlot.CharacterIndex != player.CharacterIndex || avatarForSlot.ShouldHide)
                            {
                                recreate = true;
                                this.RemoveAvatar(player);
                                avatarForSlot = null;
                            }
                        }

                        // The player has no avatar at their slot but still has one in the map, for
                        // example after moving slots, so the stale one is removed.
                        if (avatarForSlot == null)
                        {
                            if (this.activeAvatars.ContainsKey(player))
                            {
                                recreate = true;
                                this.RemoveAvatar(player);
                            }
                        }
                    }
                    else
                    {
                        // A slot whose player is empty drops that player's avatar.
                        if (avatarForSlot != null)
                        {
                            recreate = true;
                            this.RemoveAvatar(player);
                        }
                    }
                }

                // Scan the players to see if any needs to be created. If they do, we need to see if they have an existing simulation.
                // If they have control over it and there is an existing simulation, we will use that and mark the player active. If
                // not, we create the player fresh without animation.
                foreach (var player in players)
                {
                    // The second pass creates avatars for human or robot players with none at
                    // their slot.
                    var avatarForSlot = this.GetAvatarForSlot(player.Slot);
                    if (player.PlayerTypeForDisplay.IsHumanOrRobot() && avatarForSlot == null)
                    {
                        var simulation = this.SimulationForPlayer(player);
                        // Players in avatar selection get no avatar until they leave it, and
                        // players without a slot are skipped.
                        if (simulation != null && simulation.CurrentConfiguringState != ConfiguringState.ShowingAvatarSelection)
                        {
                            avatarForSlot = this.CreateAvatar(player, false);
                            if (recreate)
                            {
                                // Recreated avatars appear 0.1 seconds later, so a removal and a
                                // re-creation are not shown in the same frame.
                                avatarForSlot.Delay = 0.1f;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores the robot player types as the host's defaults.
        /// </summary>
        private void UpdateDefaultPlayerTypes()
        {
            // Saved robot defaults are only updated from the multiplayer menu.
            if (!this.IsMultiplayerMenu)
            {
                return;
            }

            // Entries follow player order: robot types are kept and everything else becomes None.
            // For example, Local, RobotHard, None, RobotEasy becomes None, RobotHard, None,
            // RobotEasy.
            var newDefaults = new PlayerType[4];
            var index = 0;

            foreach (var player in this.Players)
            {
                switch (player.PlayerType)
                {
                    case PlayerType.RobotBeginner:
                    case PlayerType.RobotEasy:
                    case PlayerType.RobotMedium:
                    case PlayerType.RobotHard:
                    case PlayerType.RobotNightmare:
                        newDefaults[index] = player.PlayerType;
                        break;
                    default:
                        newDefaults[index] = PlayerType.None;
                        break;
                }

                ++index;
            }

            this.versus.SessionManager.CurrentSession.Host.Profile.DefaultPlayerTypes = newDefaults;
        }

        /// <summary>
        /// Updates the description.
        /// </summary>
        private void UpdateDescription()
        {
            // Each mode maps to a description string and a modifier label. Infinipuzzle only
            // tracks modifiers, and any other mode leaves the existing description properties
            // unchanged.
            StringId settingName;
            StringId modifierDescription;
            var done = false;

            // Set up the description for the game mode we are configuring
            switch (this.settings.MatchModeSettings.ModeType)
            {
                case ModeType.Freeplay:
                    settingName = StringId.FreeplaySettingsDescription;
                    modifierDescription = StringId.TripletBasedHeader;
                    break;
                case ModeType.Elimination:
                    settingName = StringId.EliminationSettingsDescription;
                    modifierDescription = StringId.RoundBasedHeader;
                    break;
                case ModeType.PuzzleRace:
                case ModeType.PuzzleBossBattle:
                case ModeType.TugOfWar:
                    settingName = StringId.PuzzleRaceSettingsDescription;
                    modifierDescription = StringId.ActiveModifiers;
                    break;
                case ModeType.InfinitePuzzle:
                    modifierDescription = StringId.ActiveModifiers;
                    settingName = StringId.Null;
                    done = true;
                    break;
                default:
                    modifierDescription = StringId.Null;
                    settingName = StringId.Null;
                    break;
            }

            // Modes with a description rebuild it only when something it shows changed: the string
            // ID, the mode name, the score to win, or the modifier settings.
            if (settingName != StringId.Null)
            {
                StringId modeName = this.settings.MatchModeSettings.ModeName;
                var scoreToWin = this.settings.MatchModeSettings.MatchLimitSetting.ScoreToWin;
                ConfigurationModifierSettings activeModifierSettings =
                    this.settings.MatchModeSettings.MatchLimitSetting.ConfigurationModifierSettings;

                // The cached values let this run every frame from OnUpdate without rebuilding
                // strings each time.
                if (this.SettingsStringDescription == null ||
                    this.SettingsStringDescription.StringId != settingName ||
                    modeName != this.previousModeName ||
                    scoreToWin != this.previousScoreToWin ||
                    !activeModifierSettings.Equals(this.previousConfigurationModifierSettings))
                {
                    this.ModeWinLimit = this.settings.MatchModeSettings.ModeWinLimit;
                    this.WinsNeededForMatch = scoreToWin;
                    this.ModifierLabel = modifierDescription;
                    this.ActiveModifiers = new ConfigurationModifierDescription(activeModifierSettings);
                    // The new description is marked dirty so consumers redraw it; the arguments
                    // are the mode name, the score to win and the modifier description.
                    this.SettingsStringDescription = new StringDescription(settingName, new object[]
                    {
                        modeName,
                        scoreToWin,
                        this.ActiveModifiers
                    }) { IsDirty = true };
                    // The comparison state is copied afterwards, so the next frame sees no change
                    // until the settings actually move.
                    this.previousConfigurationModifierSettings.UpdateTo(activeModifierSettings);
                    this.previousModeName = modeName;
                    this.previousScoreToWin = scoreToWin;
                }
            }
            else if (done)
            {
                ConfigurationModifierSettings activeModifierSettings =
                    this.settings.MatchModeSettings.MatchLimitSetting.ConfigurationModifierSettings;
                // Infinipuzzle rebuilds only the modifier description, on first use or when the
                // modifier settings change.
                if (this.ActiveModifiers == null || !activeModifierSettings.Equals(this.previousConfigurationModifierSettings))
                {
                   this.ModifierLabel = modifierDescription;
                   this.ActiveModifiers = new ConfigurationModifierDescription(activeModifierSettings) { IsDirty = true };
                   this.previousConfigurationModifierSettings.UpdateTo(activeModifierSettings);
                }
            }
        }

        /// <summary>
        /// Updates the index into the simulations we are configuring.
        /// </summary>
        private void UpdateHostSelection()
        {
            // Every link is checked, so a missing session counts as not host.
            bool isHost = this.versus != null &&
                this.versus.SessionManager != null &&
                this.versus.SessionManager.CurrentSession != null &&
                this.versus.SessionManager.CurrentSession.IsLocalPlayerHost;

            // Only a change in host status moves the highlight: becoming host selects slot 0 and
            // losing host clears it to -1.
            if (isHost != this.previousIsHostMachine)
            {
                this.previousIsHostMachine = isHost;
                this.SelectedIndex = isHost ? 0 : -1;
            }
        }

        /// <summary>
        /// Updates the player state.
        /// </summary>
        private void UpdatePlayerState()
        {
            // Player states are compared by list position with the previous frame's snapshot,
            // which Enter seeds.
            var players = this.Players;
            if (players != null)
            {
                for (var i = 0; i < players.Count; ++i)
                {
                    var player = players[i];
                    PlayerState playerState = player.PlayerState;
                    // Only human or robot players with an avatar animate; the snapshot is updated
                    // either way so each change is seen once.
                    if (playerState != this.previousPlayerState[i])
                    {
                        if (player.PlayerTypeForDisplay.IsHumanOrRobot() && this.activeAvatars.ContainsKey(player))
                        {
                            // Ready back to Waiting plays the unready animation.
                            if (playerState == PlayerState.Waiting && this.previousPlayerState[i] == PlayerState.Ready)
                            {
                                this.activeAvatars[player].OnUnready();
                            }
                            else if (playerState == PlayerState.Ready && this.previousPlayerState[i] == PlayerState.Waiting)
                            {
                                // Waiting to Ready plays the ready animation only while some human
                                // is still waiting, so the last human to ready does not play it.
                                bool allReady = true;
                                for (int j = 0; j < players.Count; j++)
                                {
                                    if (players[j].IsHuman && players[j].PlayerState != PlayerState.Ready)
                                    {
                                        allReady = false;
                                        break;
                                    }
                                }

                                if (!allReady)
                                {
                                    this.activeAvatars[player].OnReady();
                                }
                            }
                        }

                        this.previousPlayerState[i] = playerState;
                    }
                }
            }
        }

        /// <summary>
        /// Plays an AvatarType-specific crowd cheer sound based on winning avatar who could have won for multiple previously won matches.
        /// </summary>
        private void PlayCrowdChantSoundForWinningPlayer()
        {
            // Among human or robot simulations, the player with the highest primary stat is found,
            // and ties at the top are tracked.
            AvatarType avatarWithMostWins = AvatarType.GoblinKing;
            int maxNumberOfHumanWinsInSession = -1;

            // tied is set when a later value equals the current maximum and reset by a new
            // maximum. Stats 3, 3, 5 are not a tie, while 5, 3, 5 are.
            bool tied = false;
            foreach (ISimulation simulation in this.versus.Match.Simulations)
            {
                if (simulation.Player.PlayerType.IsHumanOrRobot())
                {
                    if (simulation.PrimaryStat >
                        maxNumberOfHumanWinsInSession)
                    {
                        maxNumberOfHumanWinsInSession = simulation.PrimaryStat;
                        avatarWithMostWins = (AvatarType) simulation.CharacterIndex;
                        tied = false;
                    }
                    else if (simulation.PrimaryStat == maxNumberOfHumanWinsInSession)
                    {
                        tied = true;
                    }
                }
            }

            // One win is enough except in Infinipuzzle, which needs a primary stat of 50 or more.
            var requiredWinsForAffirm = 1;

            // Infinipuzzle scores are much higher than in other modes, so a higher score is required
            if (this.settings.MatchModeSettings.ModeType == ModeType.InfinitePuzzle)
            {
                requiredWinsForAffirm = 50;
            }

            // A top stat below the requirement plays nothing; with no human or robot simulations
            // the maximum stays -1, and that also returns here.
            if (maxNumberOfHumanWinsInSession < requiredWinsForAffirm)
            {
                return;
            }

            // A tie at the top plays no cheer.
            if (tied)
            {
                return;
            }

            // Each listed avatar type has its own cheer, and any type not listed plays nothing.
            switch (avatarWithMostWins)
            {
                case AvatarType.DancingQueen:
                    this.soundPlayer.Play(SoundEffect.DancingQueenCrowdCheer);
                    break;
                case AvatarType.GoblinKing:
                    this.soundPlayer.Play(SoundEffect.GoblinKingCrowdCheer);
                    break;
                case AvatarType.HomecomingKing:
                    this.soundPlayer.Play(SoundEffect.PromKingCrowdCheer);
                    break;
                case AvatarType.JungleKing:
                    this.soundPlayer.Play(SoundEffect.KingOfTheJungleCrowdCheer);
                    break;
                case AvatarType.LichKing:
                    this.soundPlayer.Play(SoundEffect.SkullKingCrowdCheer);
                    break;
                case AvatarType.QueenBee:
                    this.soundPlayer.Play(SoundEffect.QueenBeeCrowdCheer);
                    break;
                case AvatarType.QueenOfHearts:
                    this.soundPlayer.Play(SoundEffect.QueenOfHeartsCrowdCheer);
                    break;
                case AvatarType.QueenOfTheNile:
                    this.soundPlayer.Play(SoundEffect.QueenOfTheNileCrowdCheer);
                    break;
                case AvatarType.SausageKing:
                    this.soundPlayer.Play(SoundEffect.SausageKingCrowdCheer);
                    break;
                case AvatarType.SeaQueen:
                    this.soundPlayer.Play(SoundEffect.SeaQueenCrowdCheer);
                    break;
                case AvatarType.SnowQueen:
                    this.soundPlayer.Play(SoundEffect.IceQueenCrowdCheer);
                    break;
                case AvatarType.TheKing:
                    this.soundPlayer.Play(SoundEffect.TheKingCrowdCheer);
                    break;
            }
        }

        /// <summary>
        /// Gets the simulation for a given player.
        /// </summary>
        /// <param name="player">The player to get the simulation.</param>
        /// <returns>The simulation or null if none found.</returns>
        private SimulationToConfigure SimulationForPlayer(IPlayer player)
        {
            // Slots are matched by the player's local controller.
            if (player == null)
            {
                return null;
            }

            for (var i = 0; i < this.Simulations.Count; i++)
            {
                // The first slot whose controller equals the player's controller is returned.
                if (player.LocalController.Equals(this.Simulations[i].Controller))
                {
                    return (SimulationToConfigure)this.Simulations[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the simulation for a given controller.
        /// </summary>
        /// <param name="controller">The controller to find.</param>
        /// <returns>The simulation or null.</returns>
        private SimulationToConfigure SimulationForPlayer(IController controller)
        {
            // Same lookup as the player overload, for a controller that may not belong to any
            // player yet, such as one that just joined.
            for (var i = 0; i < this.Simulations.Count; i++)
            {
                if (controller.Equals(this.Simulations[i].Controller))
                {
                    return (SimulationToConfigure)this.Simulations[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Creates a new scoreboard for display.
        /// </summary>
        /// <returns>The new scoreboard instance, or null if no scoreboard was created.</returns>
        private IScoreboard CreateScoreboard()
        {
            // No configured scoreboard types means no scoreboard at all.
            if (this.settings.GameServiceSettings.ScoreboardTypesToDisplay == null ||
                this.settings.GameServiceSettings.ScoreboardTypesToDisplay.Length == 0)
            {
                return null;
            }

            // The board ID includes the active Infinipuzzle modifier, so the title and subtitle
            // match the modifier board.
            ScoreboardId currentScoreboardId = CalculateScoreboardId(this.settings);
            // The title comes from the first configured scoreboard type; the full type list is
            // still passed to the scoreboard.
            StringId header =
                Scoreboard.ScoreboardIdToTitle(
                    currentScoreboardId,
                    this.settings.GameServiceSettings.ScoreboardTypesToDisplay[0]);
            StringId subTitle = Scoreboard.ScoreboardIdAndModifierToSubtitle(currentScoreboardId);

            var scoreboardsIds = new[]
            {
                currentScoreboardId
            };

            // The scoreboard is built for the host's controller, profile and challenges, and is
            // sized by the slot count.
            return new Scoreboard(
                this.scoreboardService,
                header,
                scoreboardsIds,
                this.settings.GameServiceSettings.ScoreboardTypesToDisplay,
                this.platformOverlay,
                this.HostSimulation.Controller,
                this.HostSimulation.Profile,
                this.HostSimulation.Player.Challenges,
                this.Simulations.Count,
                this.settings,
                this.soundPlayer)
            { Subtitle = subTitle };
        }

        /// <summary>
        /// Navigates to a given cutscene if there is one for the configuring player.
        /// </summary>
        /// <param name="configuringPlayer">The configuring player.</param>
        /// <returns>The cutscene player, or null if there is no cutscene to show.</returns>
        private CutscenePlayer TryNavigateToCutscene(IPlayer configuringPlayer)
        {
            // Nothing is navigated to here: the player for the first eligible cutscene is
            // returned, and callers decide how to show it.
            var cutscenes = this.settings.PuzzleSettings.SelectedLevelCutscenes;
            for (int index = 0; index < cutscenes.Length; index++)
            {
                // Cutscenes that play before a level are skipped; only after-level cutscenes
                // qualify.
                if (cutscenes[index].PlayBeforeLevel)
                {
                    continue;
                }

                // A cutscene qualifies when the level status says it has not been seen, or when
                // expo settings always play cutscenes.
                if (!configuringPlayer.Profile.GetCurrentLevelStatus().HasSeenCutscene ||
                    this.settings.ExpoSettings.AlwaysPlayCutScenes)
                {
                    GameStateChangeRequest nextState;
                    // The world 11, level 1229 combination continues to Credits by replacement;
                    // every other cutscene pops back to the overworld.
                    if (configuringPlayer.Profile.SelectedWorld == 11 &&
                        configuringPlayer.Profile.SelectedLevelId == 1229)
                    {
                        nextState = new GameStateChangeRequest(GameStateType.Credits, GameStateChangeType.Replace);
                    }
                    else
                    {
                        nextState = new GameStateChangeRequest(GameStateType.Overworld, GameStateChangeType.Pop);
                    }

                    return new CutscenePlayer(
                        this.HostSimulation.Controller,
                        this.versus,
                        this.soundPlayer,
                        configuringPlayer.Profile,
                        cutscenes[index],
                        nextState,
                        this.settings);
                }
            }

            // Null means no after-level cutscene qualified.
            return null;
        }

        /// <summary>
        /// Test to see if the pending achievements should be navigated to.
        /// </summary>
        private void TestForPendingAchievements()
        {
            // Entry is gated on the general pending list, and players are then matched against the
            // alert list.
            if (AchievementTracker.PendingAchievements.Count > 0 && this.Players != null)
            {
                for (var i = 0; i < this.Players.Count; ++i)
                {
                    var player = this.Players[i];
                    if (AchievementTracker.ContainsPlayerId(AchievementTracker.PendingAlertAchievements, player.Profile.PlayerId))
                    {
                        var entitlement = player.Profile.Entitlement;
                        // A prompt is shown when any achievement category for that player is
                        // trial-only.
                        if (entitlement.CanAwardArcadeAchievements == FeatureAvailability.TrialOnly ||
                            entitlement.CanAwardMultiplayerAchievements == FeatureAvailability.TrialOnly ||
                            entitlement.CanAwardGeneralAchievements == FeatureAvailability.TrialOnly ||
                            entitlement.CanAwardStoryAchievements == FeatureAvailability.TrialOnly)
                        {
                            // The player is removed from the alert list first, so the upsell is
                            // shown only once for them.
                            AchievementTracker.RemovePlayerId(AchievementTracker.PendingAlertAchievements, player.Profile.PlayerId);
                            // The settings flag makes the return from the upsell skip first-run
                            // setup.
                            this.IsNavigatingToSettings = true;
                            var popRequest = new GameStateChangeRequest(
                                GameStateType.Configuring,
                                GameStateChangeType.Pop);
                            var replaceRequest = new GameStateChangeRequest(
                                GameStateType.Configuring,
                                GameStateChangeType.Pop);
                            StringId blurb = StringId.TrialGeneralAchievementsExplanation;

                            StringId starterHeader = StringId.StarterPackerUpgradeBullet3;
                            StringId badge2Xbox = StringId.StarterPackerUpgradeBullet2Xbox;
                            StringId badge3Xbox = StringId.StarterPackerUpgradeBullet3Xbox;
                            StringId badge4 = StringId.Null;

                            bool showFullbackscreen = true;

                            // The explanation follows the current context: arcade in a
                            // single-player non-story lobby, story in story modes, or multiplayer
                            // in the multiplayer menu, which also switches to the multiplayer
                            // bullet strings. Otherwise the general text stays.
                            if (entitlement.CanAwardArcadeAchievements == FeatureAvailability.TrialOnly && this.IsMultiplayerMenu == false && this.IsStory == false)
                            {
                                // For that one starter entitlement the full backscreen is skipped
                                // and a different arcade text is used.
                                if (entitlement.Name == StringId.XboxStarterSku)
                                {
                                    // Other platforms don't need to show this screen at all
                                    showFullbackscreen = false;
                                    blurb = StringId.TrialArcadeAchievementsExplanationXbox;
                                }
                                else
                                {
                                    blurb = StringId.TrialArcadeAchievementsExplanation;
                                }
                            }
                            else if (entitlement.CanAwardStoryAchievements == FeatureAvailability.TrialOnly &&
                                     this.IsStory)
                            {
                                blurb = StringId.TrialStoryAchievementsExplanation;
                            }
                            else if (entitlement.CanAwardMultiplayerAchievements == FeatureAvailability.TrialOnly &&
                                     this.IsMultiplayerMenu)
                            {
                                blurb = StringId.TrialMultiplayerAchievementsExplanation;
                                starterHeader = StringId.ViralPackUpgradeBullet1;
                                badge2Xbox = StringId.ViralPackUpgradeBullet2;
                                badge3Xbox = StringId.ViralPackUpgradeBullet3;
                                badge4 = StringId.ViralPackUpgradeBullet4;
                            }

                            // The upsell is pushed after a 0.5 second delay (twice the
                            // single-player delay), and only the first qualifying player gets it,
                            // because the method returns right after.
                            this.NavigateTo(
                                new TrialExpired(
                                    this.soundPlayer,
                                    this.versus,
                                    player.Profile,
                                    player.LocalController,
                                    entitlement => entitlement.Name != StringId.ViralSku,
                                    popRequest,
                                    replaceRequest,
                                    this.entitlementManager,
                                    StringId.TrialAchievementUnlocked,
                                    blurb,
                                    StringId.TrialExtrasExplanation,
                                    StringId.StarterPackerUpgradeHeader,
                                    starterHeader,
                                    badge2Xbox,
                                    badge3Xbox,
                                    badge4,
                                    new IconId[]
                                    {
                                        IconId.UpsellExtras,
                                        IconId.UpsellNoLimit,
                                        IconId.UpsellCharacters,
                                        IconId.UpsellModifiers
                                    },
                                    new StringId[]
                                    {
                                        StringId.TrialExtrasBlurb,
                                        StringId.TrialNoLimitsBlurb,
                                        StringId.TrialCharactersBlurb,
                                        StringId.TrialModifiersBlurb
                                    },
                                    showFullbackscreen,
                                    TrialExpired.UpsellReason.AchievementUnlocked),
                                GameStateChangeType.Push,
                                TimeToDelayForSinglePlayer * 2);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Test to see if the trial has run out of games and then runs appropriate action in that case.
        /// </summary>
        /// <param name="testAlmostFinished">If we only want to test if they are close to finished, as would be the case
        /// with the player type locks.</param>
        /// <param name="doNotAskTwice">If true, this will not prompt if they have already seen the prompt.</param>
        /// <returns>True if navigated to alert state.</returns>
        private bool TestNumberOfGamesForTrials(bool testAlmostFinished, bool doNotAskTwice)
        {
            // Human ViralSku players get their multiplayer allowance reset to 5 whenever the
            // locale-specific date number is later than the last stored one.
            bool result = false;

            if (this.Players != null)
            {
                // We have to test if any local user needs to switch. We don't really know when we've been picked to switch, so we
                // have to assume it's anyone.
                IPlayer playerToPromptFor = null;
                for (var i = 0; i < this.Players.Count; i++)
                {
                    // The date number is read per player, but all players are compared against it
                    // in the same way.
                    int dateNumber = Constants.TodayLocaleSpecific();
                    IPlayer player = this.Players[i];
                    if (player.IsHuman && player.Profile.Entitlement.Name == StringId.ViralSku)
                    {
                        if (dateNumber > player.Profile.PlayerSettings.DateLastPlayed)
                        {
                            player.Profile.PlayerSettings.DateLastPlayed = dateNumber;
                            player.Profile.PlayerSettings.MultiplayerGamesRemaining = 5;
                        }

                        // A player with zero games left becomes the prompt target; with several
                        // such players, the last one in list order is chosen.
                        if (player.Profile.PlayerSettings.MultiplayerGamesRemaining == 0)
                        {
                            playerToPromptFor = player;
                        }
                    }
                }

                StringId trialExpiredTitle = StringId.Null;
                StringId trialExpiredDetail = StringId.Null;

                IPlayer localPlayer = null;

                if (playerToPromptFor != null)
                {
                    // doNotAskTwice suppresses the prompt for a player who has already seen it.
                    // OnInput passes false, so every ready attempt while out of games prompts
                    // again.
                    if (!doNotAskTwice || !playerToPromptFor.HasShownOutOfGames)
                    {
                        trialExpiredTitle = StringId.TrialOutOfGames;
                        trialExpiredDetail = StringId.TrialOutOfGamesExplanation;

                        localPlayer = playerToPromptFor;
                        localPlayer.HasShownOutOfGames = true;
                        result = true;
                    }
                }

                // The title is set only when a prompt is due, and that is when the upsell is
                // pushed and true is returned.
                if (trialExpiredTitle != StringId.Null)
                {
                    this.IsNavigatingToSettings = true;
                    var popRequest = new GameStateChangeRequest(GameStateType.Configuring, GameStateChangeType.Pop);
                    var replaceRequest = new GameStateChangeRequest(
                        GameStateType.Configuring,
                        GameStateChangeType.Pop);
                    // The upsell is tied to the out-of-games player's profile and controller.
                    this.NavigateTo(
                        new TrialExpired(
                            this.soundPlayer,
                            this.versus,
                            localPlayer.Profile,
                            localPlayer.LocalController,
                            entitlement => entitlement.Name != StringId.ViralSku,
                            popRequest,
                            replaceRequest,
                            this.entitlementManager,
                            trialExpiredTitle,
                            trialExpiredDetail,
                            StringId.TrialExtrasExplanation,
                            StringId.StarterPackerUpgradeHeader,
                            StringId.TrialExtrasUpgradeHeaderXbox,
                            StringId.TrialNoLimitsUpgradeHeaderXbox,
                            StringId.FullGameUpgradeHeader,
                            StringId.Null,
                            new IconId[]
                            {
                                IconId.UpsellNoLimit,
                                IconId.UpsellCharacters,
                                IconId.UpsellExtras
                            },
                            new StringId[]
                            {
                                StringId.TrialNoLimitsBlurb,
                                StringId.TrialCharactersBlurb,
                                StringId.TrialExtrasBlurb
                            },
                            true,
                            TrialExpired.UpsellReason.OutOfMultiplayerGames),
                        GameStateChangeType.Push);
                }
            }

            // True means an upsell was pushed; a player out of games who has already been prompted
            // under doNotAskTwice gives false.
            return result;
        }

        /// <summary>
        /// Calculates a multiplier for medals based on other players' levels.
        /// </summary>
        /// <param name="player">The player for reporting.</param>
        /// <returns>The multiplier.</returns>
        private float CalculateMedalMultiplierFor(IPlayer player)
        {
            // Each other human or robot player adds a bonus based on how far their start-of-match
            // level is above this player's; 1.0 is the base.
            var multiplier = 1.0f;

            // Add to multiplier for every player ahead of the player.
            for (int i = 0; i < this.Players.Count; i++)
            {
                if (!player.Equals(this.Players[i]) && this.Players[i].PlayerTypeForDisplay.IsHumanOrRobot())
                {
                    // A positive difference means the opponent started at a higher level.
                    int difference = this.Players[i].Challenges.Progress.LevelAtStartOfMatch -
                                     player.Challenges.Progress.LevelAtStartOfMatch;
                    // Bands: 40 or more adds 0.7, 30 adds 0.6, 20 adds 0.5, 10 adds 0.4, 5 adds
                    // 0.3, above -5 adds 0.2, and above -10 adds 0.1; -10 or lower adds nothing. A
                    // level 10 player facing levels 35 and 8 (differences 25 and -2) gets 1 + 0.5
                    // + 0.2 = 1.7.
                    if (difference >= 40)
                    {
                        multiplier += 0.7f;
                    }
                    else if (difference >= 30)
                    {
                        multiplier += 0.6f;
                    }
                    else if (difference >= 20)
                    {
                        multiplier += 0.5f;
                    }
                    else if (difference >= 10)
                    {
                        multiplier += 0.4f;
                    }
                    else if (difference >= 5)
                    {
                        multiplier += 0.3f;
                    }
                    else if (difference > -5)
                    {
                        multiplier += 0.2f;
                    }
                    else if (difference > -10)
                    {
                        multiplier += 0.1f;
                    }
                }
            }

            int score = 0;
            // Round-based modes and Freeplay add a score bonus; Heartbeat, Infinipuzzle and other
            // modes add none.
            switch (this.settings.MatchModeSettings.ModeType)
            {
                case ModeType.Elimination:
                case ModeType.PuzzleRace:
                case ModeType.PuzzleBossBattle:
                case ModeType.TugOfWar:
                    score = player.Stats.Get(this.settings.MatchModeSettings.PrimaryStat.Value);
                    if (score > 3)
                    {
                        // The bonus is sqrt(score − 3) / 10 for scores above 3: a score of 7 adds
                        // 0.2, and a score of 3 or less adds nothing.
                        multiplier += (float) Math.Sqrt(score - 3)/10;
                    }
                    break;
                case ModeType.Freeplay:
                    score = player.Stats.Get(this.settings.MatchModeSettings.PrimaryStat.Value);
                    if (score > 50)
                    {
                        // Freeplay's bonus starts above 50: a score of 66 adds sqrt(16) / 10 =
                        // 0.4.
                        multiplier += (float)Math.Sqrt(score - 50) / 10;
                    }
                    break;
                case ModeType.Heartbeat:
                    break;
                case ModeType.InfinitePuzzle:
                    break;
            }

            // The multiplier has no cap; it grows with more and stronger opponents and with higher
            // scores.
            return multiplier;
        }
    }
}
