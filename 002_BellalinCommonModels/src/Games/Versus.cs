/*
 * Coordinates the game's top level: it owns the current match, builds each game state screen on
 * request, and derives display values such as pause, avatar, background, scroll speed and
 * foreground from the match and settings. CreateMatch and DestroyCurrentMatch shut the outgoing
 * match down and move it to a cleanup list. Update keeps ticking those matches until each one
 * reports itself inactive. CreateGameState settles which controller drives the new screen and
 * records it as host, so later requests that pass no controller fall back to it. The static avatar
 * list and flags are shared by every instance, and CalculatePlacements turns the match's
 * simulations into competition-style ranks.
 */
using System;
using System.Collections.Generic;
using Bellalin.Common.Models.DancingAvatars;
using Bellalin.Common.Models.Entitlements;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Games.Modes.Puzzle;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Lobby;
using Bellalin.Common.Models.Matches;
using Bellalin.Common.Models.Network;
using Bellalin.Common.Models.Network.Presence;
using Bellalin.Common.Models.Notifications;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Replays;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Sessions;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.Sounds;
using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.Games
{
    public sealed class Versus : IVersus
    {        
        public static int FireworksToLaunch { get; set; }
        public static bool CanShowFireworks { get; set; }
        public static bool IsPlaying { get; set; }
        public static int WildcardFireworksToLaunch { get; set; }

        /// <summary>
        /// Shared across all instances. Update advances each entry on every call and HideAvatars
        /// flags them all, but neither of them adds or removes entries.
        /// </summary>
        public static readonly List<DancingAvatar> DancingAvatars = new List<DancingAvatar>();

        readonly IMatchFactory matchFactory;
        readonly IInputManager inputManager;
        readonly INotificationFactory notificationFactory;
        readonly INotificationManager notificationManager;
        readonly IPlatformServices platformServices;
        readonly IPlayerProfileManager profileManager;
        readonly ISessionManager sessionManager;
        readonly ISettings settings;
        readonly ISoundPlayer soundPlayer;
        readonly IRecordingRepository recordingRepository;

        /// <summary>
        /// Holds matches that are already shut down but may still report IsActive. Update keeps
        /// calling their Update until they go inactive, then drops them.
        /// </summary>
        readonly List<IMatch> cleanupMatches;
        /// <summary>
        /// Backing field for HostController. Write through the property so the IsHost flags stay in
        /// step.
        /// </summary>
        IController hostController;
        IRandomHelper random;

        public Versus(
            IPlayerProfileManager profileManager,
            IMatchFactory matchFactory,
            IInputManager inputManager,
            INotificationFactory notificationFactory,
            INotificationManager notificationManager,
            IPlatformServices platformServices,
            ISessionManager sessionManager,
            ISettings settings,
            ISoundPlayer soundPlayer,
            IPuzzleModeFactory puzzleFactory,
            IPresenceFactory presenceFactory,
            IRandomHelper random,
            IRecordingRepository recordingRepository)
        {
            this.profileManager = profileManager;
            this.matchFactory = matchFactory;
            this.inputManager = inputManager;
            this.notificationFactory = notificationFactory;
            this.notificationManager = notificationManager;
            this.platformServices = platformServices;
            this.sessionManager = sessionManager;
            this.settings = settings;
            this.soundPlayer = soundPlayer;
            this.cleanupMatches = new List<IMatch>();
            this.PuzzleFactory = puzzleFactory;
            this.PresenceFactory = presenceFactory;
            this.random = random;
            this.recordingRepository = recordingRepository;
        }
        
        public IMatch Match { get; private set; }

        /// <summary>
        /// True as soon as any one simulation in the match is paused. It is false when there is no
        /// match or no simulation is paused.
        /// </summary>
        public bool IsPaused
        {
            get 
            {
                if (Match == null)
                {
                    return false;
                }

                foreach (ISimulation simulation in Match.Simulations)
                {
                    if (simulation.SimulationState == SimulationState.Paused)
                    {
                        return true;                
                    }
                }

                return false;
            }
        }

        public ISessionManager SessionManager
        {
            get { return sessionManager; }
        }

        /// <summary>
        /// In story mode the avatar comes from the match avatar selector, queried with -1 for both
        /// character index and slot. Otherwise it is the primary profile's CharacterIndex cast to
        /// AvatarType, falling back to GoblinKing when there is no primary profile.
        /// </summary>
        public AvatarType CurrentAvatar
        {
            get 
            {
                if (settings.MatchModeSettings.ModeType.IsStoryMode())
                {
                    return (AvatarType)settings.MatchModeSettings.AvatarSelector.GetCharacterIndex(-1, -1);
                }

                return profileManager.PrimaryProfile == null ? AvatarType.GoblinKing : (AvatarType)profileManager.PrimaryProfile.CharacterIndex;
            }
        }

        /// <summary>
        /// Null until both a match and a primary profile exist. Outside story mode it follows the
        /// match's ActiveAvatar, so it changes whenever that avatar does.
        /// </summary>
        public BackgroundType? CurrentBackground
        {
            get
            {
                if (Match != null && profileManager.PrimaryProfile != null)
                {
                    //Overworld state calculates background for itself so we don't allow
                    //the match to change background and we do so here instead.
                    if (settings.MatchModeSettings.ModeType.IsStoryMode())
                    {
                        // Passes the selected world, and whether story access is TrialOnly, into
                        // ToAvatar, then takes that avatar's background.
                        return Overworld.ToAvatar(GameServiceSettings, profileManager.PrimaryProfile.SelectedWorld, profileManager.PrimaryProfile.Entitlement.CanPlayStory == FeatureAvailability.TrialOnly).GetBackgroundForAvatar();
                    }

                    AvatarType? currentAvatar = GetAvatarTypeForMatch();
                    return currentAvatar.GetBackgroundForAvatar();
                }

                return null;
            }
        }

        /// <summary>
        /// Without a match the speed is 1.
        /// </summary>
        public int CurrentBackgroundSpeed
        {
            get
            {
                if (Match != null)
                {
                    bool isPaused = false;

                    foreach (ISimulation simulation in Match.Simulations)
                    {
                        if (simulation.SimulationState == SimulationState.Paused)
                        {
                            isPaused = true;
                            break;
                        }
                    }

                    // 0 while any simulation is paused, GameSpeed itself when it is at most 1, and
                    // double GameSpeed above that, cast to int. For example, a GameSpeed of 3
                    // gives 6 while 1 stays 1.
                    return (int)(isPaused ? 0 : (Match.GameSpeed <= 1 ? Match.GameSpeed : (Match.GameSpeed * 2)));
                }

                return 1;
            }
        }

        /// <summary>
        /// Depends only on MatchPlayerSettings.IsMultiplayer, whether or not a match exists.
        /// </summary>
        public ForegroundType CurrentForeground
        {
            get
            {
                if (settings.MatchPlayerSettings.IsMultiplayer)
                {
                    return ForegroundType.Multiplayer;
                }
                else
                {
                    return ForegroundType.Singleplayer;
                }
            }
        }
        
        public bool AutomaticallyStartNextMatch { get; set; }

        public bool LevelJustCleared { get; set; }

        public bool AutomaticallyMoveToNextPuzzle { get; set; }
        public bool AutomaticallyLaunchDifficultySelectionMenu { get; set; }

        public IPuzzleModeFactory PuzzleFactory { get; private set; }

        public IPresenceFactory PresenceFactory { get; private set; }
        
        public MatchModeSettings MatchSettings
        {
            get { return settings.MatchModeSettings; }
        }

        public GameServiceSettings GameServiceSettings
        {
            get { return settings.GameServiceSettings; }
        }

        /// <summary>
        /// Update eases XOffset toward TargetXOffset. Set only TargetXOffset to animate, or set
        /// both to jump at once.
        /// </summary>
        public float XOffset { get; set; }
        public float TargetXOffset { get; set; }

        public IInputManager InputManager
        {
            get { return inputManager; }
        }

        public ISoundPlayer SoundPlayer
        {
            get { return soundPlayer; }
        }

        /// <summary>
        /// At most one controller set through this property carries IsHost. A new value clears the
        /// flag on the previous controller before marking the new one, the same value changes
        /// nothing, and null just clears the old flag.
        /// </summary>
        IController HostController
        {
            get { return this.hostController; }

            set
            {
                if (this.hostController != value)
                {
                    if (this.hostController != null)
                    {
                        this.hostController.IsHost = false;
                    }

                    this.hostController = value;

                    if (this.hostController != null)
                    {
                        this.hostController.IsHost = true;
                    }
                }
            }
        }

        /// <summary>
        /// Only sets ShouldHide. The avatars stay in the list and keep receiving Update calls.
        /// </summary>
        public static void HideAvatars()
        {
            for (var dancingAvatarCounter = 0; dancingAvatarCounter < Versus.DancingAvatars.Count; dancingAvatarCounter++)
            {
                Versus.DancingAvatars[dancingAvatarCounter].ShouldHide = true;
            }
        }

        /// <summary>
        /// Maps the session error to a title and a message. Any state not listed keeps the generic
        /// connection-lost pair. The match is torn down and the session closed before the alert is
        /// built, and backing out of the alert goes to multiplayer mode selection.
        /// </summary>
        public IGameState CreateAlertMenuForSessionState(SessionState sessionState, IController hostController)
        {
            StringId titleId = StringId.ErrorConnectionLostFormalTitle;
            StringId messageId = StringId.ErrorConnectionLostExplanation;

            switch (sessionState)
            {
                case SessionState.ErrorBooted:
                    titleId = StringId.ErrorBooted;
                    messageId = StringId.ErrorBootedExplanation;
                    break;

                case SessionState.ErrorNoNetworkConnectivity:
                    titleId = StringId.ErrorNoNetworkConnectivity;
                    messageId = StringId.ErrorNoNetworkConnectivityExplanation;
                    break;

                case SessionState.ErrorSuspended:
                    titleId = StringId.ErrorConnectionLostFormalTitle;
                    messageId = StringId.ErrorSuspendedExplanation;
                    break;
            }
            
            ClearMatch();

            return new AlertMenu(hostController, soundPlayer, this, platformServices.PlatformOverlay, settings.GameServiceSettings.PlatformServicesType, titleId, new ContentString(messageId))
            {
                BackTargetState = GameStateType.SelectMultiplayerMode,
            };
        }

        /// <summary>
        /// The new match is built from the current session before the old one is shut down. The old
        /// match goes to cleanupMatches instead of being dropped, so Update can let it finish.
        /// </summary>
        public void CreateMatch()
        {
            IMatch origMatch = Match;

            this.Match = matchFactory.CreateMatch(this.sessionManager.CurrentSession);

            if (origMatch != null)
            {
                origMatch.Shutdown();
                cleanupMatches.Add(origMatch);
            }
        }

        /// <summary>
        /// Same handoff as CreateMatch, but with no replacement. With no match it does nothing, so
        /// a second call has no effect.
        /// </summary>
        public void DestroyCurrentMatch()
        {
            if (Match != null)
            {
                Match.Shutdown();
                this.cleanupMatches.Add(Match);
                Match = null;
            }
        }

        /// <summary>
        /// The controller is chosen in order: the passed controller, then the current host, then
        /// the touch controller, with null and NullController.Instance both treated as absent. A
        /// linked controller then stands in for the result, one level only, and whatever remains
        /// becomes the host even for states that ignore the controller.
        /// </summary>
        public IGameState CreateGameState(GameStateType gameStateType, IController controller)
        {
            IController localController = controller;

            if (localController == null || localController.Equals(NullController.Instance))
            {
                localController = HostController;
            }

            if (localController == null || localController.Equals(NullController.Instance))
            {
                localController = this.inputManager.TouchController;
            }

            if (localController != null)
            {
                if (localController.LinkedController != null)
                {
                    localController = localController.LinkedController;
                }
            }
            
            if (localController != null)
            {
                HostController = localController;
            }
            
            switch (gameStateType)
            {
                case GameStateType.AwayFromKeyboardMenu:
                    return new States.AwayFromKeyboardMenu(this, localController, soundPlayer, settings);
                case GameStateType.Configuring:
                    return new Configuring(this, notificationFactory, notificationManager, this.settings, this.soundPlayer, platformServices, platformServices.ScoreboardService, platformServices.PlatformOverlay, platformServices.EntitlementManager, recordingRepository);
                case GameStateType.ConnectToPendingSession:
                    return new States.ConnectToPendingSession(this, localController, soundPlayer, settings.GameServiceSettings.PlatformServicesType);
                case GameStateType.LobbyMenu:
                    return new States.LobbyMenu(localController, soundPlayer, this, settings, this.profileManager.PrimaryProfile, platformServices.PlatformOverlay);
                case GameStateType.LobbySettingsMenu:
                    // Battle and Elimination share their own settings screen; every other mode
                    // uses the general lobby settings.
                    if (settings.MatchModeSettings.ModeType == ModeType.Battle || settings.MatchModeSettings.ModeType == ModeType.Elimination)
                    {
                        return new States.BattleSettings(localController, soundPlayer, this, settings, this.profileManager.PrimaryProfile);
                    }
                    else
                    {
                        return new States.LobbySettings(localController, soundPlayer, this, settings, this.profileManager.PrimaryProfile);
                    }
                case GameStateType.OnlineSettingsMenu:
                    return new States.OnlineSettingsMenu(localController, soundPlayer, this, settings);
                case GameStateType.PlayerListMenu:
                    return new States.PlayerListMenu(localController, platformServices.PlatformOverlay, soundPlayer, this, this.settings);
                case GameStateType.Playing:
                    // Receives Match as it stands at this call, which is null if no match has been
                    // created.
                    return new States.Playing(this, this.Match, platformServices, this.settings, this.soundPlayer, platformServices.EntitlementManager, recordingRepository);
                case GameStateType.Pausing:
                    return new States.Pausing(this, localController, settings, soundPlayer, platformServices.PlatformOverlay);
                case GameStateType.WaitingOnSession:
                    // Passes the three session getters as delegates, so the waiting state reads
                    // the session manager's current values each time it calls them, not a
                    // snapshot.
                    return new States.WaitingOnSession(this, localController, platformServices, GetSessionState, GetSessionErrorCode, GetSessionErrorMessage);
                case GameStateType.SigningIn:
                    return new States.SigningIn();
                case GameStateType.Overworld:
                    // The selector is cast with as, giving null when the configured selector is
                    // not a PuzzleAvatarSelector.
                    return new States.Overworld(this, localController, soundPlayer, this.profileManager.PrimaryProfile, settings.MatchModeSettings.AvatarSelector as PuzzleAvatarSelector, settings.PuzzleSettings, settings.MatchModeSettings, settings, random, platformServices.EntitlementManager);
                case GameStateType.ConfigureModifiersMenu:
                    return new States.ConfigureModifiersMenu(localController, soundPlayer, this, this.settings, this.profileManager.PrimaryProfile);
                case GameStateType.SelectModifierFlow:
                case GameStateType.PracticeMatchModifierSelection:
                    return new States.SelectModifierFlowMenu(localController, soundPlayer, this, this.settings, this.profileManager.PrimaryProfile);
                case GameStateType.ChallengeUnlockedMenu:
                    return new States.ChallengeUnlockedMenu(localController, soundPlayer, this, settings, platformServices, recordingRepository);
                case GameStateType.PracticePuzzlesDifficultySelectionMenu:
                case GameStateType.HintPracticePuzzle:
                    return new States.PracticePuzzleDifficultySelectionMenu(localController, soundPlayer, this, this.settings, this.profileManager.PrimaryProfile, this.settings.PuzzleSettings, random);
                case GameStateType.AvatarUnlockedMenu:
                    return new States.AvatarUnlockedMenu(GameServiceSettings, this.profileManager.PrimaryProfile);
                case GameStateType.ModifierUnlockedMenu:
                    return new States.ModifierUnlockedMenu(GameServiceSettings, this.profileManager.PrimaryProfile);
                case GameStateType.SkipTokenUnlockedMenu:
                    return new States.SkipTokenUnlockedMenu(GameServiceSettings, this.profileManager.PrimaryProfile);
                case GameStateType.MaxModifiersUnlockedMenu:
                    return new States.MaxModifiersUnlockedMenu(GameServiceSettings, this.profileManager.PrimaryProfile);
                case GameStateType.Credits:
                    return new States.Credits(soundPlayer, GameServiceSettings, true);
                case GameStateType.SelectMode:
                    return new States.SelectMode(settings.SinglePlayerModes, this, localController, settings, soundPlayer, platformServices, this.profileManager);
            }

            // Reached for any GameStateType without a case above.
            throw new ArgumentException("GameStateType " + gameStateType + " is not implemented in Versus.CreateGameState");
        }

        /// <summary>
        /// Ends both the match and the network session; CreateAlertMenuForSessionState relies on
        /// this.
        /// </summary>
        public void ClearMatch()
        {
            DestroyCurrentMatch();
            this.sessionManager.CloseCurrentSession();
        }

        public void Update(float elapsedTime)
        {
            // Walks backwards so that RemoveAt cannot shift an unvisited entry into the current
            // index and skip it.
            for (int cleanupCounter = this.cleanupMatches.Count - 1; cleanupCounter >= 0; cleanupCounter--)
            {
                cleanupMatches[cleanupCounter].Update(elapsedTime);

                if (!cleanupMatches[cleanupCounter].IsActive)
                {
                    cleanupMatches.RemoveAt(cleanupCounter);
                }
            }
            
            for (int dancingAvatarCounter = 0; dancingAvatarCounter < DancingAvatars.Count; dancingAvatarCounter++)
            {
                DancingAvatars[dancingAvatarCounter].Update(elapsedTime);
            }

            if (TargetXOffset != XOffset)
            {
                float delta = TargetXOffset - XOffset;
                // Moves by a share of the remaining gap scaled by elapsed time at a rate of 8, and
                // snaps to the target when that step would overshoot. For example, going from 0 to
                // 100 with elapsedTime 0.05 gives a step of 40 and lands at 40, while elapsedTime
                // 0.2 gives 160 and snaps to 100.
                float move = delta * elapsedTime * 8;

                if (Math.Abs(move) > Math.Abs(delta))
                {
                    move = delta;
                    XOffset = TargetXOffset;
                }
                else
                {
                    XOffset += move;
                }
            }
        }

        /// <summary>
        /// Ranks human or robot players by PrimaryStat and leaves all other simulations at 0. The
        /// out flag reports when no distinct winner emerges. Without a match it returns four zeros
        /// and reports no winner.
        /// </summary>
        public int[] CalculatePlacements(out bool previousGameHadNoWinner)
        {
            if (Match == null)
            {
                previousGameHadNoWinner = true;
                return new int[4];
            }

            // Indexes line up with the order of Match.Simulations, and 0 means not yet placed.
            int[] placements = new int[this.Match.Simulations.Count];
            int simulationsPlayed = this.Match.Simulations.Count;
            int placementType = 1;

            // Each pass places everyone tied for the best remaining score, so one pass per
            // simulation is enough. Once every human or robot player is placed, the remaining
            // passes change nothing.
            for (int counter = 0; counter < simulationsPlayed; counter++)
            {
                int bestScore = -1;
                int i = 0;

                foreach (ISimulation simulation in Match.Simulations)
                {
                    if (placements[i] == 0)
                    {
                        if (simulation.Player.PlayerType.IsHumanOrRobot() && simulation.PrimaryStat > bestScore)
                        {
                            bestScore = simulation.PrimaryStat;
                        }
                    }

                    i++;
                }

                // Tied players share a rank and the next rank skips past them. Scores 50, 50, 30
                // give 1, 1, 3, because the counter starts at the current rank and rises once per
                // tied player.
                int numberOfPlayersWithThisPlacement = placementType;

                i = 0;

                foreach (ISimulation simulation in Match.Simulations)
                {
                    if (placements[i] == 0)
                    {
                        if (simulation.PrimaryStat == bestScore && simulation.Player.PlayerType.IsHumanOrRobot())
                        {
                            placements[i] = placementType;
                            numberOfPlayersWithThisPlacement++;
                        }
                    }

                    i++;
                }

                placementType = numberOfPlayersWithThisPlacement;
            }

            // If nobody ranked below first, then every placed player tied or nobody was placed. In
            // that case the result is wiped to zeros and flagged as having no winner, and a lone
            // player ranked 1 also lands here.
            bool indeterminatePlacement = true;

            for (int counter = 0; counter < placements.Length; counter++)
            {
                if (placements[counter] > 1)
                {
                    indeterminatePlacement = false;
                    break;
                }
            }

            previousGameHadNoWinner = false;

            if (indeterminatePlacement)
            {
                previousGameHadNoWinner = true;

                for (int counter = 0; counter < placements.Length; counter++)
                {
                    placements[counter] = 0;
                }
            }

            // High-score modes override the ranking for player 0. When their HighscoreStat equals
            // BestHighscoreStat, they are ranked first and a winner is reported. HighscoreStat
            // must have a value whenever BestHighscoreStat does, because .Value is read.
            if (MatchSettings.BestHighscoreStat != null)
            {
                int score = Match.Players[0].Stats.Get(settings.MatchModeSettings.HighscoreStat.Value);
                int bestScore = Match.Players[0].Stats.Get(settings.MatchModeSettings.BestHighscoreStat.Value);

                if (score == bestScore)
                {
                    placements[0] = 1;
                    previousGameHadNoWinner = false;
                }
            }

            return placements;
        }

        /// <summary>
        /// Keeps the entitlement manager and the profile manager in agreement on party mode.
        /// </summary>
        public void SetPartyMode(bool enabled)
        {
            platformServices.EntitlementManager.SetPartyMode(enabled);
            profileManager.PartyMode = enabled;
        }

        /// <summary>
        /// Returns null without a match, and CurrentBackground passes that null on to
        /// GetBackgroundForAvatar.
        /// </summary>
        AvatarType? GetAvatarTypeForMatch()
        {
            if (Match == null)
            {
                return null;
            }

            return Match.ActiveAvatar;
        }

        SessionState GetSessionState()
        {
            return this.sessionManager.SessionState; 
        }

        int GetSessionErrorCode()
        {
            return this.sessionManager.ErrorCode;
        }

        string GetSessionErrorMessage()
        {
            return this.sessionManager.ErrorMessage;
        }
    }
}
