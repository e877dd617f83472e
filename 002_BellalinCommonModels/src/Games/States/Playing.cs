/*
 * Runs live gameplay for a match. Enter starts or resumes the replay recording, starts the round
 * or a countdown, and subscribes to the overlay's background event and to out-of-lives events;
 * Exit writes the share message and stops the recording, or pauses it, then removes those
 * handlers. Each OnUpdate advances the match, runs the hold-to-pause and drop-out timers, and then
 * takes at most one route: host drop-out, online abandonment, return to the lobby, session loss,
 * or a remote-disconnect alert. OnInput fills the same timer lists from controller actions, pauses
 * the game, and lets new controllers join mid-game. Moving to or from the Pausing state pauses and
 * resumes the recording instead of stopping it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Bellalin.Common.Models.Challenges;
using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.Entitlements;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Lobby;
using Bellalin.Common.Models.Matches;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Replays;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Sessions;
using Bellalin.Common.Models.Sounds;
using Bellalin.Common.Models.Stats;
using Bellalin.Common.Models.Simulations;

namespace Bellalin.Common.Models.Games.States
{
    public class Playing : GameStateBase
    {
        /// <summary>
        /// Static, so every Playing instance shares it. Once the ViralSku trial menu has been
        /// pushed it stays true, and nothing in this class sets it back, so that menu opens at most
        /// once while the process runs.
        /// </summary>
        private static bool hasShownTrialMenu;

        private readonly IVersus versus;
        private readonly IMatch match;
        private readonly IPlatformServices platformServices;
        private readonly ISettings settings;
        /// <summary>
        /// Parallel to controllersWaitingToLeave: entry i is the number of seconds left before
        /// controller i drops out. Both lists must be added to and removed from together, or the
        /// indexes stop matching.
        /// </summary>
        private readonly List<float> waitingToLeaveTime;
        private readonly List<IController> controllersWaitingToLeave;
        /// <summary>
        /// Parallel to controllersWaitingToPause: entry i counts down the hold-to-pause time for
        /// controller i. OnInput adds entries and OnUpdate uses them.
        /// </summary>
        private readonly List<float> waitingToPause;
        private readonly List<IController> controllersWaitingToPause;
        /// <summary>
        /// Polled in the last branch of OnUpdate. It returns an alert state when a remote player
        /// has left the session.
        /// </summary>
        private readonly ControllerDisconnectWatcher controllerDisconnectWatcher;
        private readonly ISoundPlayer soundPlayer;
        private readonly EntitlementManager entitlementManager;
        private readonly IRecordingRepository recordingRepository;
        /// <summary>
        /// Always set in the constructor, so TransitionType can read .Value without it throwing.
        /// </summary>
        private Nullable<TransitionType> transitionType;
        private bool canPause;
        /// <summary>
        /// Seconds left until every simulation board is hidden. The lobby branch of OnUpdate sets
        /// it and UpdateAfterTransition counts it down.
        /// </summary>
        private float hideTimer;
        /// <summary>
        /// Adds up frame time while the primary player holds the ViralSku entitlement. The trial
        /// menu opens once the total is past one second.
        /// </summary>
        private float trialTimer;
        /// <summary>
        /// A countdown in seconds, not a flag. Enter sets it to 0.1 when a story player already has
        /// no lives left, so PlayerIsOutOfLives runs from OnUpdate about a tenth of a second later
        /// and not during Enter.
        /// </summary>
        private float shouldExitDueToLives;
        /// <summary>
        /// The last value read from Simulation.FinalShotLocked. OnUpdate compares against it so a
        /// screenshot is taken only when that value turns true, not on every frame it stays true.
        /// </summary>
        private bool finalShotFired;

        public Playing(
            IVersus versus, 
            IMatch match, 
            IPlatformServices platformServices,
            ISettings settings, 
            ISoundPlayer soundPlayer,
            EntitlementManager entitlementManager,
            IRecordingRepository recordingRepository
        )
            : base(GameStateType.Playing)
        {
            this.versus = versus;
            this.match = match;
            this.platformServices = platformServices;
            this.settings = settings;
            this.soundPlayer = soundPlayer;

            this.controllersWaitingToLeave = new List<IController>();
            // The watcher is tied to the Playing state type and shares this state's versus, sound
            // player and settings.
            this.controllerDisconnectWatcher = new ControllerDisconnectWatcher(GameStateType.Playing, versus, soundPlayer, settings);
            this.waitingToLeaveTime = new List<float>();
            this.controllersWaitingToPause = new List<IController>();
            this.waitingToPause = new List<float>();
            // Story modes cross-fade; every other mode slides from left to right.
            // TransitionOverride can replace this choice.
            this.transitionType = settings.MatchModeSettings.ModeType.IsStoryMode() ? TransitionType.StoryCrossFade : TransitionType.LeftToRight;

            // The state lambda runs each time the command is queried, so the pause button always
            // reflects the current canPause and touch state.
            this.PauseCommand = new ControllerCommand(StringId.Pause, PauseGame, (IController controller) => PauseState);
            this.entitlementManager = entitlementManager;
            // Enter sets this to true each time gameplay starts, so the flag is raised only while
            // the state is active.
            this.ForceResetOfTouchButtons = false;
            this.recordingRepository = recordingRepository;
        }

        /// <summary>
        /// Shared by all instances and cleared in Exit, so an override lasts for one stay in
        /// gameplay only.
        /// </summary>
        public static Nullable<TransitionType> TransitionOverride { get; set; }

        /// <summary>
        /// Infinite puzzle story has its own track, and both boss battle modes share the boss
        /// track. Every other mode uses the base state's music.
        /// </summary>
        public override Nullable<Music> Music 
        {
            get
            {
                if (settings.MatchModeSettings.ModeType == ModeType.InfinitePuzzleStory)
                {
                    return Sounds.Music.Infinipuzzle;
                }
                else if (settings.MatchModeSettings.ModeType == ModeType.PuzzleBossBattle || settings.MatchModeSettings.ModeType == ModeType.SpecialPortraitModeBossBattle)
                {
                    return Sounds.Music.BossBattle;
                }

                return base.Music;
            }
        }

        public override TransitionType TransitionType
        {
            get 
            { 
                // A static override, if set, wins over the transition chosen from the mode in the
                // constructor.
                return TransitionOverride.HasValue ? TransitionOverride.Value : this.transitionType.Value; 
            }
        }

        public override Nullable<ForegroundType> ForegroundType
        {
            get { return this.versus.CurrentForeground; }
        }

        public override bool IsStory
        {
            get
            {
                return this.settings.MatchModeSettings.ModeType.IsStoryMode();
            }
        }

        /// <summary>
        /// Reads the match's own flag, while IsStory reads the mode in the settings. This one
        /// returns false while versus or its match is null.
        /// </summary>
        public bool IsStoryMode { get { return (this.versus != null && this.versus.Match != null && this.versus.Match.IsStoryMode); } }

        public override bool IsTouch
        {
            get
            {
                // Returns true as soon as any player's local controller reports Touch or Any
                // input. It returns false when there is no match or no player has a local
                // controller.
                if (this.versus != null && this.versus.Match != null)
                {
                    for (int i = 0; i < this.versus.Match.Players.Count; ++i)
                    {
                        var player = this.versus.Match.Players[i];
                        if (player != null && player.LocalController != null)
                        {
                            if (player.LocalController.PlatformInputType == PlatformType.Touch || player.LocalController.PlatformInputType == PlatformType.Any)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
        }

        public IEnumerable<ISimulation> Simulations
        {
            get { return this.match.Simulations; }
        }

        /// <summary>
        /// Only players of type Local count as human here. Network or robot players do not count.
        /// </summary>
        public bool HasHumanPlayers
        {
            get
            {
                bool hasHumanPlayers = false;
                foreach (IPlayer player in match.Players)
                {
                    if (player.PlayerType == PlayerType.Local)
                    {
                        hasHumanPlayers = true;
                        break;
                    }
                }
                return hasHumanPlayers;
            }
        }

        public ISettings Settings { get { return this.settings; } }

        public ControllerCommand PauseCommand
        {
            get;
            set;
        }

        public bool CanResetPuzzle { get; set; }

        public bool ForceResetOfTouchButtons {  get; set; }

        /// <summary>
        /// The pause command stays Hidden unless a touch player is present and the expo setting
        /// shows the menu button. When the button is shown, it is Disabled outside the span from
        /// Enter to Exit, because canPause is true only then.
        /// </summary>
        private CommandState PauseState
        {
            get
            {
                if (IsTouch == true && this.Settings.ExpoSettings.ShowMenuButtonWhenUsingTouch)
                {
                    if (this.canPause == false)
                    {
                        return CommandState.Disabled;
                    }
                    
                    return CommandState.Enabled;
                }

                return CommandState.Hidden;
            }
        }

        public override void Enter(IGameState previousGameState)
        {
            base.Enter(previousGameState);

            // A static flag on the menu base class, so it also changes the layout of every other
            // menu state.
            MenuGameStateBase.PortraitGlobalButtonsShouldBeVertical = true;

            // Both timers start from zero on every entry, including a return from Pausing, so the
            // one-second trial wait starts again.
            trialTimer = 0.0f;
            shouldExitDueToLives = 0.0f;
            ForceResetOfTouchButtons = true;

            Versus.IsPlaying = true;
            Versus.HideAvatars();

            // Story modes show the lives display for five seconds. Other modes hide it until told
            // to show it again.
            if (LivesManager.Instance != null)
            {
                if (settings.MatchModeSettings.ModeType.IsStoryMode())
                {
                    LivesManager.Instance.ShowOnScreen(TimeSpan.FromSeconds(5));
                }
                else
                {
                    LivesManager.Instance.HideFromScreenIndefinitely();
                }
            }

            if (this.recordingRepository != null)
            {
                // A return from Pausing resumes the existing recording. This matches Exit, which
                // pauses the recording when the next state is Pausing.
                if (previousGameState.GameStateType != GameStateType.Pausing)
                {
                    this.recordingRepository.StartRecording();
					if (this.settings.MatchModeSettings.ModeType.IsStoryMode()) {
						if (this.settings.MatchModeSettings.ModeType != ModeType.PracticePuzzle) {
							// World and level indexes are zero-based and stored one-based. For
							// example, world index 0 and level index 2 are written as 1 and 3.
							// Practice puzzles get no level metadata here.
							this.recordingRepository.SetMetadataOnRecording ("level", StringId.OverworldLevel, 
								settings.PuzzleSettings.SelectedWorld.Index + 1, 
								settings.PuzzleSettings.SelectedLevelIndex + 1);
						}
					}
					else {
						this.recordingRepository.SetMetadataOnRecording ("arcade", this.settings.MatchModeSettings.ModeName);
					}
				}
				else {
					this.recordingRepository.ResumeRecording ();
				}
			}

			// From here on the pause command can be Enabled and a puzzle reset is allowed. Exit
			// clears both.
			this.canPause = true;
            this.CanResetPuzzle = true;
            
            // A match already running, for example after a return from Pausing, is not restarted
            // or given a new countdown.
            if (!match.HasStarted)
            {
                // ShowCountdown always gives a countdown. Otherwise ShowCountdownForChallenges
                // gives one only when the first player has an unfinished active challenge that
                // belongs to the current mode. In every other case the round starts at once.
                if (settings.MatchModeSettings.ShowCountdown)
                {
                    match.StartCountDown();
                }
                else if (settings.MatchModeSettings.ShowCountdownForChallenges == true)
                {
                    bool hasChallengeForMode = false;
                    // Only the first player's challenges are checked, so this branch needs at
                    // least one player in the match.
                    Challenge[] challenges = match.Players[0].Challenges.ActiveChallenges;
                    for (int i = 0; i < challenges.Length; ++i)
                    {
                        if (challenges[i] != null && challenges[i].HasBeenCompleted == false)
                        {
                            switch (settings.MatchModeSettings.ModeType)
                            {
                                case ModeType.Heartbeat:
                                    if (challenges[i].ChallengeBucketId == ChallengeBucketId.HeartbeatBucket)
                                    {
                                        hasChallengeForMode = true;
                                    }
                                    break;
                                case ModeType.InfinitePuzzle:
                                    if (challenges[i].ChallengeBucketId == ChallengeBucketId.InfinipuzzleBucket)
                                    {
                                        hasChallengeForMode = true;
                                    }
                                    break;
                                case ModeType.Marathon:
                                    if (challenges[i].ChallengeBucketId == ChallengeBucketId.MarathonBucket)
                                    {
                                        hasChallengeForMode = true;
                                    }
                                    break;
                                case ModeType.StandardStoryPuzzle:
                                    // The two story puzzle modes also need the challenge to be
                                    // tied to the selected level. A movement challenge for another
                                    // level does not count.
                                    if (challenges[i].ChallengeBucketId == ChallengeBucketId.MinimumMovementsBucket && challenges[i].Enhancer.StoryLevelId == settings.PuzzleSettings.SelectedLevelId)
                                    {
                                        hasChallengeForMode = true;
                                    }
                                    break;
                                case ModeType.PracticePuzzle:
                                    if (challenges[i].ChallengeBucketId == ChallengeBucketId.PracticePuzzlesBucket && challenges[i].Enhancer.StoryLevelId == settings.PuzzleSettings.SelectedLevelId)
                                    {
                                        hasChallengeForMode = true;
                                    }
                                    break;
                            }
                            // Scanning stops at the first match. Modes with no case in the switch
                            // never match, so their round starts without a countdown.
                            if (hasChallengeForMode) {
                                break;
                            }
                        }
                    }
                    
                    if (hasChallengeForMode)
                    {
                        match.StartCountDown();
                    }
                    else
                    {
                        match.StartRound();
                    }
                }
                else
                {
                    match.StartRound();
                }
            }
            
            if (platformServices != null && platformServices.PlatformOverlay != null)
            {
                // Exit removes this handler. Without that, a state that has left would still push
                // pause screens when the game goes to the background.
                platformServices.PlatformOverlay.OnIsGameInBackgroundChanged += OnIsGameInBackgroundChanged;
            }

            shouldExitDueToLives = 0.0f;

            for (int i = 0; i < match.Players.Count; i++)
            {
                // Only players with limited lives are subscribed. Exit removes the handler from
                // every player, and removing a delegate that was never added does nothing in C#.
                if (match.Players[i].Profile.LivesManager.HasLimitedLives)
                {
                    match.Players[i].Profile.LivesManager.OutOfLives += PlayerIsOutOfLives;

                    // In story mode, a player who enters with zero or fewer lives starts the
                    // out-of-lives flow through the short countdown in OnUpdate.
                    if (match.Players[i].Profile.LivesManager.LivesRemaining <= 0 && settings.MatchModeSettings.ModeType.IsStoryMode() == true)
                    {
                        shouldExitDueToLives = 0.1f;
                    }
                }
            }
        }

        public override void Exit(IGameState nextGameState)
        {
            base.Exit(nextGameState);

            // Clears the override so the next gameplay session uses the transition chosen from its
            // mode.
            TransitionOverride = null;
            Versus.IsPlaying = false;
            // Turns the pause button to Disabled and blocks puzzle resets while another state is
            // in front.
            canPause = false;
            CanResetPuzzle = false;
            if (this.recordingRepository != null) {
				// When moving into Pausing, the recording is only paused. Any other next state
				// writes the share message metadata first and then stops the recording, so the
				// metadata must be set before StopRecording.
				if (nextGameState.GameStateType != GameStateType.Pausing) {
                    if (this.IsStory == true)
                    {
                        if (this.settings.MatchModeSettings.ModeType == ModeType.PracticePuzzle)
                        {
                            // Practice puzzles store the difficulty index in place of a level
                            // index, both made one-based like the world index.
                            this.recordingRepository.SetMetadataOnRecording("message", StringId.ShareReplayForPracticePuzzle, this.Settings.PuzzleSettings.SelectedWorld.Index + 1, PracticePuzzleDifficultySelectionMenu.DifficultyIndex + 1, "http://www.puzzlegame.example");
                        }
                        else
                        {
                            this.recordingRepository.SetMetadataOnRecording("message", StringId.ShareReplayForStory, this.Settings.PuzzleSettings.SelectedWorld.Index + 1, this.Settings.PuzzleSettings.SelectedLevelIndex + 1, "http://www.puzzlegame.example");
                        }

                    }
                    else
                    {
                        // The arcade message uses the first player's BlocksInRound stat together
                        // with the mode's display name.
                        this.recordingRepository.SetMetadataOnRecording("message", StringId.ShareReplayForArcade, this.match.Players[0].Stats.Get(StatType.BlocksInRound), this.Settings.MatchModeSettings.ModeName, "http://www.puzzlegame.example");
                    }
                    this.recordingRepository.StopRecording();
				}
				else {
					this.recordingRepository.PauseRecording();
				}
			}

			// Runs for all players, whether or not Enter subscribed them.
			for (int i = 0; i < match.Players.Count; i++)
            {
                match.Players[i].Profile.LivesManager.OutOfLives -= PlayerIsOutOfLives;
            }

            if (platformServices != null && platformServices.PlatformOverlay != null)
            {
                platformServices.PlatformOverlay.OnIsGameInBackgroundChanged -= OnIsGameInBackgroundChanged;
            }
        }

        /// <summary>
        /// The match gets UpdateWhenPaused on every frame here. Boards are hidden once, on the
        /// frame hideTimer first reaches zero or below. For example, a timer of 2.2 seconds at 1/60
        /// second per frame runs out after about 132 frames, and the check then stays false because
        /// the timer is no longer positive.
        /// </summary>
        public override void UpdateAfterTransition(ref float elapsedTime)
        {
            this.versus.Match.UpdateWhenPaused(elapsedTime);
            if (this.hideTimer > 0.0f)
            {
                this.hideTimer -= elapsedTime;
                if (this.hideTimer <= 0.0f)
                {
                    foreach (var sim in this.versus.Match.Simulations)
                    {
                        if (!sim.IsHidden)
                        {
                            sim.Hide();
                        }
                    }
                }
            }
        }

        public override void OnUpdate(ref float elapsedTime)
        {
            IController dropOutController = null;
            bool statsChanged = false;
            bool isLocalDropOut = false;

			// Edge detection on the static final-shot lock. The screenshot is requested only on
			// the frame the lock turns true, with 0.15f passed as given.
			if (this.finalShotFired != Simulation.FinalShotLocked) {
				this.finalShotFired = Simulation.FinalShotLocked;
				if (this.finalShotFired && this.recordingRepository != null) {
					this.recordingRepository.TakeScreenshot (0.15f);
				}
			}

            // Only the first timer that runs out has an effect. It pauses for its controller and
            // then clears every pending hold, so one pause comes from a batch of holds. For
            // example, a 2.0-second hold at 60 frames per second fires after about 120 frames.
            for (int i = 0; i < waitingToPause.Count; ++i)
            {
                waitingToPause[i] -= elapsedTime;
                if (waitingToPause[i] <= 0.0f)
                {
                    this.PauseGame(this.controllersWaitingToPause[i]);
                    waitingToPause.Clear();
                    controllersWaitingToPause.Clear();
                    break;
                }
            }

            // A positive value counts down. When it reaches zero it is reset so the out-of-lives
            // flow starts only once; the event args are null here.
            if (this.shouldExitDueToLives > 0.0f)
            {
                this.shouldExitDueToLives -= elapsedTime;
                if (this.shouldExitDueToLives <= 0.0f)
                {
                    this.shouldExitDueToLives = 0.0f;
                    this.PlayerIsOutOfLives(this, null);
                }
            }

            // The match advances before the drop-out timers, so a drop-out is handled against this
            // frame's match state.
            match.Update(elapsedTime);
            // When an entry runs out it is removed from both lists and i is decremented, so the
            // next entry moves into the same index and is not skipped.
            for (int i = 0; i < controllersWaitingToLeave.Count; ++i)
            {
                IController controller = controllersWaitingToLeave[i];
                waitingToLeaveTime[i] -= elapsedTime;
                if (waitingToLeaveTime[i] <= 0.0f)
                {
                    // statsChanged lets the online branch below check whether any players are
                    // left, even when no drop-out controller was chosen.
                    statsChanged = true;                        // Always report changed state because a player has already disconnected in non transit menus
                    controllersWaitingToLeave.RemoveAt(i);
                    waitingToLeaveTime.RemoveAt(i);
                    --i;

                    int humanCount = 0;
                    // Counts local players, whether human or not, to decide between dropping one
                    // player and ending the game.
                    for (int k = 0; k < match.Players.Count; ++k)
                    {
                        if (match.Players[k].PlayerType == PlayerType.Local)
                        {
                            ++humanCount;
                        }
                    }

                    // If there's at least two players then we don't need an error and can just drop the local player.
                    if (humanCount > 1)
                    {
                        // TryDropPlayer drops the player and returns the controller only when too
                        // few players would be left. On null the loop moves on to the next waiting
                        // controller.
                        dropOutController = this.TryDropPlayer(controller);
                        if (dropOutController == null)
                        {
                            continue;
                        }

                        isLocalDropOut = true;
                    }
                    else
                    {
                        // The only local player is not dropped here. The controller goes to the
                        // host drop-out handling below.
                        dropOutController = controller;
                    }
                    
                    // After one drop-out is handled, the rest of the list is skipped this frame,
                    // so those timers are not reduced until the next frame.
                    break;
                }

                // Copies the remaining time to the player's simulation DropOutTime. Entries that
                // ran out skip this line through continue or break.
                this.UpdateDropOutTime(controller, this.waitingToLeaveTime[i]);
            }

            if (dropOutController != null)
            {
                // If the setting is on, a non-local drop in an online session queues HostDropsOut
                // after the front state. Any other drop replaces this state with GenericError. If
                // the setting is off, the player is only dropped.
                if (this.settings.ExpoSettings.QuitPlayingWhenHostDropsOut == true)
                {
                    bool doTransition = !isLocalDropOut && this.settings.MatchPlayerSettings.OnlineSession;
                    GameStateChangeType stateChange = doTransition ? GameStateChangeType.QueueAfterFront : GameStateChangeType.Replace;
                    GameStateType nextState = doTransition ? GameStateType.HostDropsOut : GameStateType.GenericError;
                    var stateChangeRequest = new GameStateChangeRequest(nextState, stateChange, dropOutController);
                    GameStateChangeRequest changeRequest = stateChangeRequest;

                    GameStateType state;
                    // If a notification state can be shown, it is shown first and the real request
                    // is stored as the pending state. The same pattern is used for the lobby and
                    // close-menu routes.
                    if (NotificationStateManager.CanShowState(this.GameStateType, this.versus, false, out state))
                    {
                        NotificationStateManager.PendingState = stateChangeRequest;
                        changeRequest = new GameStateChangeRequest(state, GameStateChangeType.Replace, dropOutController);
                    }

                    this.NavigateUsing(changeRequest, this.versus);   // Use navigate using because the overlay will cause issues during the async return process
                }
                else
                {
                    this.TryDropPlayer(dropOutController);
                }
            }
            else if (statsChanged == true && settings.MatchPlayerSettings.OnlineSession)
            {
                bool remoteOnlyAllDroppedOut = false;

                int humanCount = 0;
                foreach(IPlayer player in this.versus.Match.Players)
                {
                    if (player.PlayerType == PlayerType.Local && player.Profile.PlayerId.PlayerType == PlayerType.Network)
                    {
                        humanCount++;
                    }
                }

                remoteOnlyAllDroppedOut = humanCount == 0;

                if (remoteOnlyAllDroppedOut == true)
                {
                    this.versus.ClearMatch();
                    this.NavigateBack();
                }
            }
            else if (this.versus.SessionManager.CurrentSession.InLobby == true)
            {
                bool showChallengeInfo = this.versus.SessionManager.CurrentSession.ShowStatsPostGame;

                Lobby.Configuring.ShowChallenges = showChallengeInfo;

                ChallengeUnlockedMenu.TrackCompletedChallenges(this.versus);

                var changeRequestNextState = new GameStateChangeRequest(GameStateType.Configuring, GameStateChangeType.Replace);
                GameStateChangeRequest changeRequest = changeRequestNextState;

                GameStateType state;
                if (NotificationStateManager.CanShowState(this.GameStateType, this.versus, false, out state))
                {
                    NotificationStateManager.PendingState = changeRequestNextState;
                    changeRequest = new GameStateChangeRequest(state, GameStateChangeType.Replace);
                }

                // Delay the move to the lobby so the end of round results can be shown
                float delay = 0.0f;
                // Puzzle modes with no mismatch wait 2.8 seconds. Heartbeat, Marathon and
                // InfinitePuzzle wait 2.8 seconds and hide boards after 2.0 when the last row is
                // filled or a mismatch was made. Any case left at zero takes the fallback below;
                // for example, a puzzle with a mismatch gets a 3.0-second delay and a 2.2-second
                // hide.
                if (settings.MatchModeSettings.ModeType == ModeType.StandardStoryPuzzle || settings.MatchModeSettings.ModeType == ModeType.PracticePuzzle ||
                    settings.MatchModeSettings.ModeType == ModeType.SpecialPortraitModeBossBattle || settings.MatchModeSettings.ModeType == ModeType.InfinitePuzzleStory)
                {
                    // Only the first simulation is checked, so the first board decides the delay.
                    if (this.versus.Match.Simulations[0].HasMadeMismatch == false)
                    {
                        // No mismatches, just stars
                        delay = 2.8f;
                    }
                }
                else if (settings.MatchModeSettings.ModeType == ModeType.Heartbeat || settings.MatchModeSettings.ModeType == ModeType.Marathon || settings.MatchModeSettings.ModeType == ModeType.InfinitePuzzle)
                {
                    if (this.versus.Match.Simulations[0].IsLastRowOccupied || this.versus.Match.Simulations[0].HasMadeMismatch)
                    {
                        // Last row is occupied or a mismatch was made, so either we lost or had a mismatch. Either way no high score awarded
                        delay = 2.8f;
                        this.hideTimer = 2.0f;
                    }
                }

                if (delay <= 0.0f)
                {
                    // Local Team Story TPK
                    if (this.versus.SessionManager.CurrentSession.FinishedEarly)
                    {
                        // A session that finished early uses a shorter delay and hide time than a
                        // normal end.
                        delay = 2.0f;
                        this.hideTimer = 1.2f;
                    }
                    else
                    {
                        delay = 3.0f;
                        this.hideTimer = 2.2f;    // Hide the boards shortly after moving into the lobby since we're keeping the gameplay ui a bit long with the newer configuring menu        
                    }
                }

                NavigateUsing(changeRequest, this.versus, delay);      // Use navigate using to not orphan any new transistion and instead wait until it's complete
            }
            else if (this.versus.SessionManager.CurrentSession.IsSessionConnected == false)
            {
                IController controller = null;
                for (int i = 0; i < versus.Match.Players.Count; ++i)
                {
                    if (versus.Match.Players[i].IsHuman && versus.Match.Players[i].PlayerType == PlayerType.Local)
                    {
                        controller = versus.Match.Players[i].LocalController;
                        break;
                    }
                }

                SessionState sessionState = versus.SessionManager.CurrentSession.SessionState;
                if (sessionState != SessionState.ErrorForcedOutOfSessionToJoinInvite)
                {
                    IGameState nextState = this.versus.CreateAlertMenuForSessionState(sessionState, controller);
                    NavigateTo(nextState, GameStateChangeType.Alert);
                }
            }
            else
            {
                // find if any remote players have disconnected from the session and update their profiles accordingly
                IGameState stateTransition = controllerDisconnectWatcher.CheckForDisconnects();

                if (stateTransition != null)
                {
                    NavigateTo(stateTransition, GameStateChangeType.Alert);
                }
            }

            // This check runs every frame, whatever route was taken above, but only for arcade
            // modes that are not complete. First() throws if the match has no players or no
            // simulations.
            if (settings.MatchModeSettings.ModeType.IsArcade() && !IsComplete)
            {
                var primaryPlayer = this.versus.Match.Players.First();
                var sim = this.versus.Match.Simulations.First();

                // A ViralSku player gets the trial menu once, after more than one second of
                // accumulated play. Its resume request pops back to Playing and cancelling does
                // not shut down the match.
                if (primaryPlayer.Profile.Entitlement.Name == StringId.ViralSku && !hasShownTrialMenu)
                {
                    this.trialTimer += elapsedTime;
                    if (this.trialTimer > 1.0f)
                    {
                        hasShownTrialMenu = true;
                        GameStateChangeRequest resume = new GameStateChangeRequest(GameStateType.Playing, GameStateChangeType.Pop);
                        IconId[]   aIcons     = new IconId[]{IconId.UpsellNoLimit, IconId.UpsellCharacters, IconId.UpsellExtras, IconId.UpsellStory, IconId.UpsellArcade, IconId.UpsellModifiers};
                        StringId[] aBullets   = new StringId[]{StringId.TrialNoLimitsBlurb, StringId.TrialCharactersBlurb, StringId.TrialExtrasBlurb, StringId.TrialStoryBlurb, StringId.TrialArcadeBlurb, StringId.TrialModifiersBlurb};
                        var nextState = new TrialExpired(this.soundPlayer,
                                                         this.versus,
                                                         primaryPlayer.Profile,
                                                         primaryPlayer.LocalController,
                                                         e => e.Name != StringId.ViralSku,
                                                         null,
                                                         resume,
                                                         this.entitlementManager,
                                                         StringId.ViralSkuFullName,
                                                         StringId.TrialViralExplanationArcade,
                                                         StringId.ContinuePlaying,
                                                         StringId.TrialArcadeUpgrade,
                                                         StringId.ViralPackUpgradeBullet1,
                                                         StringId.ViralPackUpgradeBullet2,
                                                         StringId.ViralPackUpgradeBullet3,
                                                         StringId.ViralPackUpgradeBullet4,
                                                         aIcons,
                                                         aBullets,
                                                         true,
                                                         TrialExpired.UpsellReason.ViralPackStarted);

                        nextState.ShutdownMatchOnCancel = false;
                        this.NavigateTo(nextState, GameStateChangeType.Push);
                    }
                }
                else if (primaryPlayer.Profile.Entitlement.CanPlayArcade == FeatureAvailability.TrialOnly && sim.ElapsedPlayTime >= 60.0f)
                {
                    this.versus.Match.TogglePaused(true);

                    bool showChallengeInfo = this.versus.SessionManager.CurrentSession.ShowStatsPostGame;

                    Lobby.Configuring.ShowChallenges = showChallengeInfo;

                    ChallengeUnlockedMenu.TrackCompletedChallenges(this.versus);

                    // The starter-pack menu is used when the player can upgrade for arcade but not
                    // for story. Otherwise the full stock upsell is used.
                    bool showStarterPackMenu = primaryPlayer.Profile.Entitlement.CanUpgradeForArcade && !primaryPlayer.Profile.Entitlement.CanUpgradeForStory;
                    StringId upgradeText;
                    StringId description;
                    // The entitlement name picks the upgrade prompt and the explanation text.
                    // Unknown names use the general arcade trial text.
                    switch(primaryPlayer.Profile.Entitlement.Name)
                    {
                        case StringId.ViralSku :
                            upgradeText = StringId.TrialArcadeUpgrade;
                            description = StringId.TrialArcadeExplanationViral;
                            break;
                        case StringId.XboxStarterSku :
                            upgradeText = StringId.UpgradeArcadeDLCKeyPrompt;
                            description = StringId.TrialArcadeExplanationXbox;
                            break;
                        default:
                            upgradeText = StringId.TrialArcadeUpgrade;
                            description = StringId.TrialArcadeExplanation;
                            break;
                    }

                    // The starter-pack variant resumes with a plain Pop, hides the exit-to-arcade
                    // option and shows two bullets. The stock variant below resumes by replacing
                    // with Pausing, shows exit-to-arcade and has four bullets. Both back out to
                    // Configuring.
                    if (showStarterPackMenu)
                    {
                        GameStateChangeRequest resume = new GameStateChangeRequest(GameStateType.None, GameStateChangeType.Pop);
                        bool showExitToArcade = false;
                        StringId bullet1 = StringId.StarterPackerUpgradeBullet3;
                        StringId bullet2 = StringId.StarterPackerUpgradeBullet2Xbox;
                        StringId bullet3 =  StringId.StarterPackerUpgradeBullet3Xbox;
                        IconId[]   singerIcons      = new IconId[]{IconId.UpsellArcade, IconId.UpsellExtras};
                        StringId[] singerBullets    = new StringId[]{StringId.TrialArcadeBlurb, StringId.TrialExtrasBlurb};

                        GameStateChangeRequest backOut = new GameStateChangeRequest(GameStateType.Configuring, GameStateChangeType.ReplaceNonOverlay);
                        var nextState = new TrialExpired(this.soundPlayer, 
                                                     this.versus, 
                                                     primaryPlayer.Profile, 
                                                     primaryPlayer.LocalController, 
                                                     e => e.CanPlayArcade == FeatureAvailability.Unlocked, 
                                                     resume, 
                                                     backOut, 
                                                     this.entitlementManager, 
                                                     StringId.TrialArcadeTimeIsUp, 
                                                     description, 
                                                     StringId.TrialArcadeDismiss, 
                                                     upgradeText,  
                                                     bullet1,  bullet2, bullet3, 
                                                     StringId.Null,
                                                     singerIcons,  singerBullets,  
                                                     showExitToArcade,
                                                     TrialExpired.UpsellReason.ArcadeTimeOut);
                        this.NavigateTo(nextState, GameStateChangeType.Push);
                    }
                    else
                    {
                        GameStateChangeRequest resume = new GameStateChangeRequest(GameStateType.Pausing, GameStateChangeType.Replace);
                        bool showExitToArcade = true;
                        StringId bullet1 = StringId.StarterPackerUpgradeBullet1;
                        StringId bullet2 = StringId.StarterPackerUpgradeBullet2;
                        StringId bullet3 =  StringId.StarterPackerUpgradeBullet3;
                        IconId[]   stockIcons       = new IconId[]{IconId.UpsellArcade, IconId.UpsellStory, IconId.UpsellModifiers, IconId.UpsellExtras};
                        StringId[] stockBullets     = new StringId[]{StringId.TrialArcadeBlurb, StringId.TrialStoryBlurb, StringId.TrialModifiersBlurb, StringId.TrialExtrasBlurb};

                        GameStateChangeRequest backOut = new GameStateChangeRequest(GameStateType.Configuring, GameStateChangeType.ReplaceNonOverlay);
                        var nextState = new TrialExpired(this.soundPlayer, 
                                                         this.versus, 
                                                         primaryPlayer.Profile, 
                                                         primaryPlayer.LocalController, 
                                                         e => e.CanPlayArcade == FeatureAvailability.Unlocked, 
                                                         resume,
                                                         backOut,
                                                         this.entitlementManager, 
                                                         StringId.TrialArcadeTimeIsUp, 
                                                         description, 
                                                         StringId.TrialArcadeDismiss, 
                                                         upgradeText,  
                                                         bullet1,  bullet2, bullet3,
                                                         StringId.Null,
                                                         stockIcons,  stockBullets,  
                                                         showExitToArcade,
                                                         TrialExpired.UpsellReason.ArcadeTimeOut);
                        this.NavigateTo(nextState, GameStateChangeType.Push);
                    }
                }
            }

            // On every frame of an online match in the Playing state with more than one human, the
            // platform services are told once for each local player.
            if (this.settings.MatchPlayerSettings.OnlineSession)
            {
                if (this.versus != null && this.versus.Match != null && this.versus.Match.MatchState == MatchState.Playing && this.versus.Match.Players != null)
                {
                    int humanCount = 0;
                    foreach (var player in this.versus.Match.Players)
                    {
                        if (player.IsHuman)
                        {
                            ++humanCount;
                        }
                    }

                    if (humanCount > 1)
                    {
                        foreach (var player in this.versus.Match.Players)
                        {
                            if (player != null && player.Profile != null && player.PlayerType == PlayerType.Local)
                            {
                                this.platformServices.OnActiveOnlineGameplayFrameWithMultipleHumans(player.Profile);
                            }
                        }
                    }
                }
            }

            // Sets the ref argument to zero before returning, so the caller's variable reads zero.
            elapsedTime = 0.0f;
        }

        public override bool OnInput(IController controller, ActionType inputType)
        {
            // A completed state ignores input. Every path in this method returns false.
            if (this.IsComplete == true)
            {
                return false;
            }

            // Input from a linked controller is handled as input from its partner, so all the
            // lookups below use one controller identity.
            if (controller.LinkedController != null)
            {
                controller = controller.LinkedController;
            }

            bool pause = false;

            // Only works when the expo cheat setting is on. It clears the match and returns
            // straight to the title screen.
            if (this.settings.ExpoSettings.AllowJumpToTitleWithCheatCode && inputType == ActionType.JumpToTitle)
            {
                versus.ClearMatch();
                NavigateBack(GameStateType.Title);
                return false;
            }

            // Cancels a pending drop-out for this controller and sets its board's drop-out time to
            // zero.
            if (inputType.Matches(ActionType.StopDropout))
            {
                if (controllersWaitingToLeave.Contains(controller))
                {
                    for (int i = 0; i < controllersWaitingToLeave.Count; i++)
                    {
                        if (controllersWaitingToLeave[i] == controller)
                        {
                            controllersWaitingToLeave.RemoveAt(i);
                            waitingToLeaveTime.RemoveAt(i);
                            break;
                        }
                    }
                    UpdateDropOutTime(controller, 0.0f);
                }
            }

            IPlayer player = null;
            // Finds the local player who owns this controller. Input from controllers without a
            // player goes to the join test below.
            for (int i = 0; i < match.Players.Count; ++i)
            {
                IPlayer tempPlayer = match.Players[i];
                if (tempPlayer.PlayerType == PlayerType.Local && tempPlayer.LocalController.Equals(controller))
                {
                    player = tempPlayer;
                    break;
                }
            }

            if (player != null)
            {
                // Drop-out needs more than one board. The timer starts only once, and repeated
                // presses just send the current remaining time to the board again.
                if (inputType.Matches(ActionType.StartDropout) && match.Simulations.Count > 1)
                {
                    if (!controllersWaitingToLeave.Contains(controller))
                    {
                        this.StartDropOut(controller);
                    }

                    float dropOutTime = 0.0f;
                    for (int i = 0; i < controllersWaitingToLeave.Count; i++)
                    {
                        if (controllersWaitingToLeave[i] == controller)
                        {
                            dropOutTime = waitingToLeaveTime[i];
                            break;
                        }
                    }
                    UpdateDropOutTime(controller, dropOutTime);
                }

                if (inputType.Matches(ActionType.Pause))
                {
                    // With hold-to-pause, each press adds a two-second timer that OnUpdate fires.
                    // StopLongPause removes this controller's first pending timer.
                    if (!player.Profile.ShouldHoldToPause)
                    {
                        pause = true;
                    }
                    else
                    {
                        // Hold to pause
                        waitingToPause.Add(2.0f);
                        controllersWaitingToPause.Add(controller);
                    }
                }
                else if (inputType.Matches(ActionType.StopLongPause))
                {
                    for (int i = 0; i < waitingToPause.Count; i++)
                    {
                        if (controllersWaitingToPause[i].Equals(controller))
                        {
                            waitingToPause.RemoveAt(i);
                            controllersWaitingToPause.RemoveAt(i);
                            break;
                        }
                    }
                }
                else if(inputType.Matches(ActionType.CloseMenu) && 
                        versus.SessionManager.CurrentSession.IsLocalPlayerHost &&
                        versus.SessionManager.CurrentSession.IsLocal &&
                        versus.Match.HasStarted == false && 
                        versus.Match.MatchState == MatchState.CountingDown) 
                {
                    bool isStoryMode = settings.MatchModeSettings.ModeType.IsStoryMode();
                    bool isMultiplayerMode = settings.MatchModeSettings.ModeType.IsMultiplayer();
                    bool mustNavigateImmediately = isMultiplayerMode == true;
                    if (mustNavigateImmediately) {
                        GameStateChangeType stateChange = isStoryMode ? GameStateChangeType.QueueAfterFront : GameStateChangeType.Replace;
                        GameStateType nextState = isStoryMode ? GameStateType.LocalParty : GameStateType.GenericError;
                        GameStateChangeRequest stateChangeRequest = new GameStateChangeRequest(nextState, stateChange);
                        GameStateChangeRequest changeRequest = stateChangeRequest;
                        GameStateType state;
                        if (NotificationStateManager.CanShowState(this.GameStateType, this.versus, false, out state))
                        {
                            NotificationStateManager.PendingState = stateChangeRequest;
                            changeRequest = new GameStateChangeRequest(state, GameStateChangeType.Replace);
                        }
                        NavigateUsing(changeRequest, versus);
                        return false;

                    }
                }
            }
            else if (NullController.Instance.Equals(controller) && inputType.Matches(ActionType.Pause))
            {
                pause = true;
            }


            if (pause)
            {
                PauseGame(controller);
            }
            else if (!inputType.Matches(ActionType.StopDropout) && !inputType.Matches(ActionType.StopLongPause))
            {
                bool isInSession = false;
                for (int i = 0; i < this.versus.SessionManager.CurrentSession.Players.Count; ++i)
                {
                    IPlayer sessionPlayer = this.versus.SessionManager.CurrentSession.Players[i];
                    if (sessionPlayer.LocalController.Equals(controller) && sessionPlayer.PlayerType.IsHuman())
                    {
                        isInSession = true;
                        break;
                    }
                }

                if (!isInSession)
                {
                    TestForJoinInProgress(controller);
                }
            }

            return false;
        }

        /// <summary>
        /// Pausing needs the multiplayer-pausing setting or a single-player match. A single-player
        /// match also cannot pause during the countdown. For example, MaxPlayers 1 while
        /// CountingDown does nothing, while MaxPlayers 2 with the setting on pauses even during the
        /// countdown.
        /// </summary>
        private void PauseGame(IController controller)
        {
            if (this.settings.ExpoSettings.AllowMultiplayerPausing || this.settings.MatchPlayerSettings.MaxPlayers == 1)
            {
                if (match.MatchState != MatchState.CountingDown || settings.MatchPlayerSettings.MaxPlayers > 1)
                {
                    IGameState state = versus.CreateGameState(GameStateType.Pausing, controller);
                    NavigateTo(state, GameStateChangeType.Push);
                }
            }
        }


        /// <summary>
        /// Going to the background pushes a pause for the null controller while the state is not
        /// complete. This path uses the countdown rule but not the multiplayer-pausing setting.
        /// </summary>
        private void OnIsGameInBackgroundChanged(object e, EventArgs args)
        {
            if (this.platformServices.PlatformOverlay.IsGameInBackground && this.IsComplete == false)
            {
                if (match.MatchState != MatchState.CountingDown || settings.MatchPlayerSettings.MaxPlayers > 1)
                {
                    IGameState state = versus.CreateGameState(GameStateType.Pausing, NullController.Instance);
                    NavigateTo(state, GameStateChangeType.Push);
                }
            }
        }

        /// <summary>
        /// The drop-out delay comes from the ship settings, and the two lists grow together.
        /// </summary>
        private void StartDropOut(IController controller)
        {
            controllersWaitingToLeave.Add(controller);
            waitingToLeaveTime.Add(settings.ShipSettings.DropOutTime);
        }

        /// <summary>
        /// The join sound plays only when the session accepts the new local player.
        /// </summary>
        private void TestForJoinInProgress(IController controller)
        {
            if (versus.SessionManager.CurrentSession != null && versus.SessionManager.CurrentSession.AddLocalPlayer(controller))
            {
                soundPlayer.Play(SoundEffect.PlayerJoin);
            }
        }

        /// <summary>
        /// Depending on the expo setting, the leaving player becomes a robot or is reverted with
        /// false as the argument.
        /// </summary>
        private void DropLocalPlayer(IPlayer player)
        {
            soundPlayer.Play(SoundEffect.PlayerLeave);

            if (this.settings.ExpoSettings.MakePlayerRobotWhenDroppingOut)
            {
                player.MakeRobot();
            }
            else
            {
                player.RevertToNone(false);
            }
        }

        /// <summary>
        /// Returns a simulation only when its player is local and owns exactly this controller. Any
        /// other result becomes null.
        /// </summary>
        private ISimulation GetSimulationFor(IController controller)
        {
            ISimulation result = match.GetSimulationFor(controller);
            if (result == null || !result.Player.LocalController.Equals(controller) || result.Player.PlayerType != PlayerType.Local)
            {
                result = null;
            }
            
            return result;
        }

        private void UpdateDropOutTime(IController controller, float dropOutTime)
        {
            ISimulation simulation = GetSimulationFor(controller);
            if (simulation != null)
            {
                simulation.DropOutTime = (float)dropOutTime;
            }
        }

        /// <summary>
        /// Boards in use by a human or robot are counted before the drop, so the count includes the
        /// leaving player. The controller is returned only when that count is below MinPlayers; for
        /// example, with MinPlayers 2, two boards give null and one board returns the controller.
        /// The player is dropped either way.
        /// </summary>
        private IController TryDropPlayer(IController controller)
        {
            ISimulation simulation = this.GetSimulationFor(controller);
            if (simulation != null)
            {
                int playerCounter = 0;
                for (int i = 0; i < match.Simulations.Count; ++i)
                {
                    if (match.Simulations[i].UsingSlot && match.Simulations[i].Player.PlayerType.IsHumanOrRobot())
                    {
                        playerCounter++;
                    }
                }

                simulation.DropOutTime = 0.0f;
                DropLocalPlayer(simulation.Player);

                if (playerCounter < this.settings.MatchPlayerSettings.MinPlayers)
                {
                    return controller;
                }
            }

            return null;
        }

        /// <summary>
        /// Always uses the first player, whatever the sender. Both the subscribed event and the
        /// countdown in OnUpdate call this method.
        /// </summary>
        private void PlayerIsOutOfLives(object sender, EventArgs args)
        {
            IPlayer player = this.match.Players[0];

            GameStateChangeRequest backOutState;
            // Arcade modes that are not complete pop back to mode selection. Every other case
            // replaces the state with the overworld.
            if (settings.MatchModeSettings.ModeType.IsArcade() && !IsComplete)
            {
                backOutState = new GameStateChangeRequest(GameStateType.SelectMode, GameStateChangeType.Pop);
            }
            else
            {
                backOutState = new GameStateChangeRequest(GameStateType.Overworld, GameStateChangeType.ReplaceNonOverlay);
            }

            this.versus.Match.TogglePaused(true);

            bool showChallengeInfo = this.versus.SessionManager.CurrentSession.ShowStatsPostGame;

            Lobby.Configuring.ShowChallenges = showChallengeInfo;

            ChallengeUnlockedMenu.TrackCompletedChallenges(this.versus);
            
            // The lambda checks the first player's remaining lives again, so the menu can tell
            // when lives have been bought. This state is passed in as well.
            var nextState = new PlayerOutOfLives(this.soundPlayer, 
                                             this.versus, 
                                             player.Profile, 
                                             player.LocalController, 
                                             e => player.Profile.LivesManager.LivesRemaining > 0, 
                                             null, 
                                             backOutState, 
                                             this.platformServices,
                                             StringId.OutOfLivesTitle, 
                                             StringId.OutOfLivesDescription, 
                                             StringId.Cancel, 
                                             StringId.BuyMoreLives,
                                             true,
                                             this);
            NavigateTo(nextState, GameStateChangeType.Push);
        }
    }

}
