/*
 * Runs one player's board for a match. It owns the board, ship, current colour pattern, message
 * queue, help manager and a queue of animated sub-states, and it moves through SimulationState
 * values such as Configuring, WaitingToStart, Playing, Respawning, Paused, Defeated and
 * WaitingToLeave as the host calls Setup, Start, Restart, Stop, Clear and Shutdown. Each frame,
 * Update advances timers, sub-states, the board and collisions, counts down respawns and refreshes
 * on-screen bubbles. Input arrives through the move, slide, FireWeapon and ResetPuzzle methods,
 * each of which can test legality without side effects. A shot flows from LaunchMissile into
 * board.OnRemovingFromColumn and ExecuteMissileRemovedLogic, and then into OnBlockDestroyed for
 * stats, bonuses, glass and sounds. Two static properties form a lock shared by all simulations,
 * and every place that clears FinalShotFired also releases that lock when this simulation holds
 * it.
 */
using System;
using System.Collections.Generic;

using Bellalin.Common.Models.Achievements;
using Bellalin.Common.Models.BoardPieces;
using Bellalin.Common.Models.Boards;
using Bellalin.Common.Models.Challenges;
using Bellalin.Common.Models.Collisions;
using Bellalin.Common.Models.Commands;
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Replays;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Sounds;
using Bellalin.Common.Models.Stats;
using Bellalin.Common.Models.States;
using Bellalin.Common.Models.Pooling;
using Bellalin.Common.Models.Simulations.States;

using Bellalin.Common.Models.Utilities;

namespace Bellalin.Common.Models.Simulations
{
	/// <summary>
	/// Implements ISimulation for the match host and IPlayerHost for the player, which the
	/// constructor links back to this instance through Player.SetSimulation.
	/// </summary>
	internal class Simulation : ISimulation, IPlayerHost
	{
		/// <summary>
		/// The block that was in the targeted column at the time the final shot was fired.
		/// Once that block is destroyed, then we know it is safe to end the round if all the blocks have been cleared.
		/// </summary>
		private IBlock finalShotFiredBlock;
		private readonly ISoundPlayer soundPlayer;
		private readonly ISettings settings;
		private readonly IBoard board;
		private readonly ICollider collider;
		/// <summary>
		/// Pattern matches handed over by CollectPattern that are still animating toward
		/// collection. OnPatternCollected drops each one when it raises Collected, and
		/// ClearPatterns flies away and drops any that are left.
		/// </summary>
		private readonly List<PatternMatch> collectingPatterns;
		/// <summary>
		/// Queue of animated sub-states such as Entering, Clearing, Hide, Dancing and ShuttingDown.
		/// Update only advances it while ShowBoard is true, and SubState exposes its current entry.
		/// </summary>
		private readonly StateManager<IState> stateManager;
		/// <summary>
		/// Blocks currently sparkling from OfferHint, kept so InterruptHint can cancel them when a
		/// block that does not collide with the last one is destroyed.
		/// </summary>
		private readonly List<IBlock> sparklingBlocks;
		private readonly HelpManager helpManager;
		private readonly IRecordingRepository recordingRepository;
		/// <summary>
		/// Rows requested through AddPendingRow while respawning. Update drains them into AddRow
		/// once the respawn has started the board again, and Stop and Clear set the count back to
		/// zero.
		/// </summary>
		private int pendingRows;
		/// <summary>
		/// Colour sequence being built by shots. It is replaced by ResetPattern, ResetPuzzle and
		/// checkpoint starts, and it is passed by reference into board.OnRemovingFromColumn, which
		/// may replace it.
		/// </summary>
		private PatternMatch pattern;
		/// <summary>
		/// Passed by reference into board.OnRemovingFromColumn. A mismatch with none left, while
		/// NumberOfMistakesAllowed is 0 or more, leads to OnSimulationDefeated instead of
		/// OnPatternBroken.
		/// </summary>
		private int mistakesRemaining;
		/// <summary>
		/// Checkpoint data stored by StartWithCheckpoint and used once by the next Start that
		/// begins from WaitingToStart.
		/// </summary>
		private StartingInfo startingInfo;
		private bool startWithBonus;
		private float y;
		private float z;
		/// <summary>
		/// State to restore when unpausing. It is saved only when the simulation is not already
		/// Paused, so pausing twice keeps the original state.
		/// </summary>
		private SimulationState pastSimulationState;
		/// <summary>
		/// Last CanJoin value seen. Update compares against it so the text bubbles are refreshed
		/// only when the value changes.
		/// </summary>
		private bool lastCanJoin;
		/// <summary>
		/// Seconds left before a respawn. Update counts it down only while no sub-state is queued,
		/// and SecondsTillRespawn truncates it.
		/// </summary>
		private float timeTillRespawn;
		private float rainbowTimer;
		/// <summary>
		/// Seconds since the last real shot. It drives the silent-ignore windows in FireWeapon and
		/// ResetPuzzle.
		/// </summary>
		private float timeSinceLastFire;
		/// <summary>
		/// Set once a block is destroyed after a Start or Restart. Until then
		/// ShouldBlockShotAttemptAtColumn blocks nothing, except in the hasUnity puzzles.
		/// </summary>
		private bool hasShotBlockSinceLastReset;
		/// <summary>
		/// While true, the next quick shot cannot be silently ignored. It starts true, becomes
		/// false after each real shot and returns to true when a shot is swallowed, so two shots in
		/// a row are never both swallowed.
		/// </summary>
		private bool skipNextSilentShotIgnore;
		/// <summary>
		/// Read by ResetPuzzle: while it is false, a reset made shortly after a shot can be
		/// swallowed, and swallowing sets it back to true.
		/// </summary>
		private bool skipNextSilentResetIgnore;
		/// <summary>
		/// Consecutive shots turned into duds by bad-move blocking. Once it reaches
		/// BadBlockHitsBeforeResultingInFailure, ShouldBlockNextBadMove stops protecting the
		/// player. It returns to zero on a real shot, on Clear and on defeat.
		/// </summary>
		private int numberOfConcurrentDuds;
		/// <summary>
		/// Handicap chosen by SetRubberBanding from the player's lead. It is passed into board row
		/// generation and turned into a respawn delay multiplier by RubberBandToDelay.
		/// </summary>
		private RubberBandingType currentRubberBandType;
		private float timeSinceLastColorIdentifierParticleAdd;
		private float timeSinceNoMoveAvailableInPuzzleMode;
		/// <summary>
		/// Number of destroyed blocks to wait before OnBlockDestroyed checks again for a cleared
		/// marathon board; the trace is at its reset point.
		/// </summary>
		private int blocksToShootBeforeRaisingGlassFromClearing;
		/// <summary>
		/// Seconds before another puzzle reset is allowed. It is set after a local player's reset
		/// and lowered in Update.
		/// </summary>
		private float resetCooldown;
		/// <summary>
		/// Updates since the last pause toggle. It starts at 100 so HasRecentlyPaused is false
		/// before any pause.
		/// </summary>
		private int updatesSinceLastPause;
		/// <summary>
		/// True from the first Start until Shutdown. It gates NewBoard, RecordNumberOfAttempts and
		/// the one-time increase of the story resets stat.
		/// </summary>
		private bool hasStarted;
		/// <summary>
		/// Type remembered from a virtual pattern block and passed by reference to the board. While
		/// the pattern has no real blocks, a target that collides with this type is not treated as
		/// a bad move.
		/// </summary>
		private BlockType? previousVirtualBlockType;
		/// <summary>
		/// Recomputed after every launch by ShouldShowResetUIAfterDelay. While it is true, Update
		/// accumulates timeSinceNoMoveAvailableInPuzzleMode toward showing the reset bubble.
		/// </summary>
		private bool shouldShowResetUIAfterDelay;
		/// <summary>
		/// Selects the quick rather than the long wait in ShouldDisplayResetUI. It is true when no
		/// block at all can be removed.
		/// </summary>
		private bool showResetUIQuickly;
		private bool hasSetNewHighscore;
		/// <summary>
		/// Set by Clear and cleared only by Setup. HideScore reads this flag, while the IsClearing
		/// property inspects the sub-state queue instead.
		/// </summary>
		private bool isClearing;
		/// <summary>
		/// Match time, counted only after the first real shot and only while Playing or Respawning
		/// with no final shot pending. It is exposed as ElapsedPlayTime and converted to
		/// deciseconds for stats.
		/// </summary>
		private float timeSinceFirstBlockShotInMatch;
		/// <summary>
		/// Time since Start or the last Clear, counted even before any shot is fired. The
		/// boss-battle countdown in Update is based on it.
		/// </summary>
		private float timeSinceRoundStartOrLastReset;
		private float timeUntilNextSpecialPortraitModeBossBattleRowAdd;
		/// <summary>
		/// Fractional-second carry for the TotalPlaytime stat. Each whole second adds 1, and
		/// Shutdown adds one more if a full second is still pending.
		/// </summary>
		private float playtimeTimer;
		/// <summary>
		/// Becomes true once a real shot is fired from column NumberOfColumns / 2 (column 2 of 5).
		/// Until then, each destroyed block increments BlocksRemovedBeforeRemovingFromCenter.
		/// </summary>
		private bool hasRemovedFromCenterColumn;
		private bool hasFiredSinceMatchStart;
		/// <summary>
		/// Set by a multi-colour triplet when no row guide is visible. The next AddRow without a
		/// forced type then becomes a wildcard row with mask 255, and the flag clears.
		/// </summary>
		private bool forceNextRowOfRandomBlocksToBeWildcards;
		/// <summary>
		/// Set by DisableInputUntilNextRound and cleared by Setup; while it is set, CanTakeInput is
		/// false.
		/// </summary>
		private bool disableInput;
		/// <summary>
		/// Counts instant full-speed hits; a screenshot is requested when the count is 0, 3, 6 and
		/// so on. Start sets it back to zero.
		/// </summary>
		private int screenshotCounter;
		/// <summary>
		/// Modifier notices queued by Start. Update shows them one at a time, whenever the message
		/// queue is empty.
		/// </summary>
		private Queue<ModifierNotificationMessage> modifierAlertQueue;

		/// <summary>
		/// Only one simulation can have the final shot lock at any given time. This will be set to that simulation.
		/// </summary>
		public static ISimulation FinalShotSimulation { get; set; }

		/// <summary>
		/// The final shot will be held until the round can be ended. This keeps more than one simulation from doing that.
		/// </summary>
		public static bool FinalShotLocked { get; set; }

		#region References

		/// <summary>
		/// Raised toward the match host from board, shot and defeat handling; each raise site first
		/// checks that there are subscribers.
		/// </summary>
		public event EventHandler<EventArgs> PatternComplete;
		public event EventHandler<EventArgs> PuzzleBonus;
		public event EventHandler<EventArgs> PuzzleSegmentRemoved;
		public event EventHandler<EventArgs> Defeated;
		public event EventHandler<EventArgs> Emptied;
		public event EventHandler<EventArgs> PrimaryStatChanged;
		public event EventHandler<SpawningEventArgs> Spawning;
		public event EventHandler<EventArgs> PatternBroken;

		#endregion

		#region Defaults

		/// <summary>
		/// Builds the simulation in the Configuring state with its own sub-state queue and links
		/// the player back to it. animateEnter is the delay passed to the Entering sub-state.
		/// delayedEnter keeps the board hidden and silent until Show is called. Thumbnails skip the
		/// entry animation and instead fade in from Opacity 0 during Update. Marathon mode gets a
		/// real RequiredRowGuide, and every other mode gets a null guide.
		/// </summary>
		public Simulation(
            ISoundPlayer soundPlayer,
            ISettings settings, 
			IBoard board, 
			ICollider collider,
			IPlayer player,
            IRecordingRepository recordingRepository,
			float? animateEnter, 
			bool delayedEnter, 
			int slot, 
			bool isThumbnail, 
			int thumbnailSlot)
		{
            this.soundPlayer = soundPlayer;
            this.settings = settings;
			this.board = board;
            this.board.IsThumbnail = isThumbnail;
			this.collider = collider;
            this.recordingRepository = recordingRepository;
			collectingPatterns = new List<PatternMatch>();

			IsActive = true;
			stateManager = new StateManager<IState>();
			Player = player;
			Player.SetSimulation(this);
			DropOutTime = 0f;
			Opacity = 1f;
			SimulationState = SimulationState.Configuring;
			RainbowIsActive = false;
			SimulationStalemate = new SimulationStalemate(board, settings);
			// Seeds the join tracker so the first Update does not treat the initial value as a
			// change.
			lastCanJoin = CanJoin;

			mistakesRemaining = settings.MatchModeSettings.NumberOfMistakesAllowed;
			timeTillRespawn = 0f;
			sparklingBlocks = new List<IBlock>(3);
			timeSinceLastFire = 0f;
			timeSinceLastColorIdentifierParticleAdd = 0f;
			timeSinceNoMoveAvailableInPuzzleMode = 0f;
			hasShotBlockSinceLastReset = false;
			// Both skip flags start true, so neither the very first shot nor the first reset can
			// be silently swallowed.
			skipNextSilentShotIgnore = true;
			skipNextSilentResetIgnore = true;
			numberOfConcurrentDuds = 0;
			currentRubberBandType = RubberBandingType.None;
			blocksToShootBeforeRaisingGlassFromClearing = 0;
			updatesSinceLastPause = 100;
			IsHidden = delayedEnter;
			previousVirtualBlockType = null;
			shouldShowResetUIAfterDelay = false;
			showResetUIQuickly = false;
			IsThumbnail = isThumbnail;
			ThumbnailSlot = thumbnailSlot;
			timeSinceFirstBlockShotInMatch = 0f;
			timeSinceRoundStartOrLastReset = 0f;
			timeUntilNextSpecialPortraitModeBossBattleRowAdd = 0f;
			playtimeTimer = 0f;
			hasFiredSinceMatchStart = false;
			modifierAlertQueue = new Queue<ModifierNotificationMessage>();

			// A delayed entry disables the board's particles and any sourced sound. Show turns
			// them back on and queues the entry animation.
			if (delayedEnter)
			{
				this.board.ParticleContainer.IsEnabled = false;
				if (this.soundPlayer is SourcedSoundPlayer)
				{
					(this.soundPlayer as SourcedSoundPlayer).IsEnabled = false;
				}
			}

			if (animateEnter.HasValue && !IsThumbnail)
			{
				// A non-thumbnail animated entry starts at Y = -18, and the Entering sub-state
				// receives GroundY and the delay. With delayedEnter nothing is queued here,
				// because Show later queues Entering with no delay.
				Y = -18f;
                if (!delayedEnter)
				{
					var delay = animateEnter.Value;

					// Allow the other areas to enter a little faster.
					if (!ShowBoard)
					{
						delay = 0f;
					}

                    stateManager.Enqueue(PoolManager.GetNewEntering(this, this.settings.BoardSettings.GroundY, delay, this.soundPlayer));
                }
			}
			else
			{
				// Without animation the board sits at ground level straight away; a thumbnail also
				// starts fully transparent so Update can fade it in.
				Y = this.settings.BoardSettings.GroundY;
				if (IsThumbnail)
				{
					Opacity = 0f;
				}
			}

			if (CurrentSettings.ModeType == ModeType.Marathon)
			{
				RowGuide = new RequiredRowGuide(CurrentSettings.RequiredNumberOfRows, this.board.NumberOfColumns, this.board.NumberOfRows, this, this.soundPlayer);
			}
			else
			{
				RowGuide = new NullRequiredRowGuide();
			}

			Slot = slot;
			// MessageQueue must exist before HelpManager is built, because HelpManager receives
			// it. The help manager is then reset according to whether the player is local.
			MessageQueue = new SimulationMessageQueue(CharacterIndex, Board);

			helpManager = new HelpManager(this.soundPlayer, Player, MessageQueue, this.settings.MatchModeSettings.NumberOfColumns > 5);
			helpManager.Reset(Player.PlayerType == PlayerType.Local);
		}
		#endregion

		#region Properties

		public SimulationState SimulationState { get; set; }

		/// <summary>
		/// Players should only be able to earn points if:
		/// 1. at least one simulation has <see cref="PlacementNumber"/> = 1.
		/// 2. a simulation is in <see cref="SimulationState"/> == <see cref="SimulationState"/>.GameOverScreen
		/// </summary>
		public int PlacementNumber { get; set; }

		public bool IsActive { get; private set; }

		public IPlayer Player { get; private set; }

		public ModeType ModeType
		{
			get
			{
				return CurrentSettings.ModeType;
			}
		}

		/// <summary>
		/// Gets or sets the character index.
		/// </summary>
		/// <value>
		/// The character index.
		/// </value>
		public int CharacterIndex
		{
			get
			{
				return board.CharacterIndex;
			}

			// Acts only on a real change. Human or robot players get a new ship for the new
			// character in the current column, or -1 when there is no ship yet, which is the same
			// value Setup passes.
			set
			{
				if (value != board.CharacterIndex)
				{
					board.CharacterIndex = value;

					if (Player.PlayerType.IsHumanOrRobot())
					{
						var column = Ship != null ? Ship.Column : -1;
						AddShip(column);
					}
				}
			}
		}

		public int Slot { get; private set; }

		public float Y
		{
			get
			{
				return y;
			}
			set
			{
				y = value;
			}
		}

		public float Z
		{
			get
			{
				return z;
			}
			set
			{
				z = value;
			}
		}

		public float DropOutTime { get; set; }

		public float Opacity { get; set; }

		/// <summary>
		/// This returns true if this simulation is using a <see cref="Simulation"/> slot. When they first enter the game, <see cref="UsingSlot"/> will be false. 
		/// If they then Sign In and wait for round (for instance) then <see cref="UsingSlot"/> will now be true. Once they leave, <see cref="UsingSlot"/> should be false.
		/// </summary>
		public bool UsingSlot
		{
			get
			{
				return SimulationState != SimulationState.WaitingToBeRemoved && SimulationState != SimulationState.WaitingToLeave;
			}
		}

		public bool IsSelected { get; set; }
		public IState SubState
		{
			get
			{
				return stateManager.Current;
			}
		}

		/// <summary>
		/// Gets the current blocks shot in the sequence. This will be zero if there is no sequence.
		/// </summary>
		/// <value>
		/// The current blocks shot in sequence.
		/// </value>
		public int CurrentBlocksShotInSequence
		{
			get
			{
				if (pattern == null)
				{
					return 0;
				}

				return pattern.CurrentBlocksShotInSequence;
			}
		}

		public PatternMatch Pattern
		{
			get
			{
				return pattern;
			}
		}

		/// <summary>
		/// Reads pattern without a null check. ShouldBlockShotAttemptAtColumn uses it to widen the
		/// colour mask to 255.
		/// </summary>
		public bool DoesPatternBeginWithVirtualBlock
		{
			get
			{
				return pattern.Pattern.Count > 0 && pattern.Pattern[0].IsVirtualBlock;
			}
		}

		public IBoard Board
		{
			get
			{
				return board;
			}
		}

		public IShip Ship { get; private set; }

		public SimulationStalemate SimulationStalemate { get; private set; }

		/// <summary>
		/// A playing board that is not full takes rows directly. During Respawning, rows are
		/// accepted only as pending rows below MaxPendingRowsDuringRespawn; for example, with a
		/// maximum of 3, a fourth row is refused.
		/// </summary>
		public bool CanAddRows
		{
			get
			{
				return (SimulationState == SimulationState.Playing && !board.IsFull) || (SimulationState == SimulationState.Respawning && pendingRows < settings.SimulationSettings.MaxPendingRowsDuringRespawn);
			}
		}

		public bool RainbowIsActive { get; private set; }

		/// <summary>
		/// Truncates, so 2.9 seconds left reads as 2.
		/// </summary>
		public int SecondsTillRespawn
		{
			get
			{
				return (int)timeTillRespawn;
			}
		}

		public bool ShowCountdown
		{
			get
			{
				return timeTillRespawn > 0;
			}
		}

		/// <summary>
		/// This is true while the simulation is in <see cref="SimulationState"/> Playing/Paused/Respawning.
		/// It is used by <see cref="IVersus"/> to determine which simulation to look at for relevant information.
		/// </summary>
		public bool IsActivelyPlaying
		{
			get
			{
				return SimulationState == SimulationState.Playing || SimulationState == SimulationState.Paused || SimulationState == SimulationState.Respawning;
			}
		}

		/// <summary>
		/// <see cref="IVersus"/> uses this to determine whether the placement numbers can be set and whether this simulation gets any points.
		/// Checking <see cref="CanConsiderForRankings"/> for local players will also allow you to include them in the user count of <see cref="IExpo"/>.
		/// </summary>
		public bool CanConsiderForRankings
		{
			get
			{
				return SimulationState == SimulationState.GameOverScreen || SimulationState == SimulationState.Playing || SimulationState == SimulationState.Paused || SimulationState == SimulationState.Respawning || SimulationState == SimulationState.WaitingForData;
			}
		}

		/// <summary>
		/// If this is true the <see cref="IVersus.ReinitializeSimulation(int)"/> should be called for the given simulation.
		/// </summary>
		public bool CanSetup
		{
			get
			{
				return (SimulationState == SimulationState.Configuring) || (SimulationState == SimulationState.WaitingToJoin) || (SimulationState == SimulationState.Defeated) || (SimulationState == SimulationState.WaitingForData) || (SimulationState == SimulationState.WaitingForPlayer && Player.PlayerType.IsHumanOrRobot());
			}
		}

		/// <summary>
		/// Input is also taken in WaitingToJoin, WaitingToStart and WaitingForData, but never while
		/// disableInput is set.
		/// </summary>
		public bool CanTakeInput
		{
			get
			{
				return !disableInput && (SimulationState == SimulationState.Playing || 
					SimulationState == SimulationState.WaitingToJoin ||
                    SimulationState == SimulationState.WaitingToStart ||
					SimulationState == SimulationState.WaitingForData);
			}
		}

		/// <summary>
		/// Firing is refused while the board still has rows pending for its initial configuration,
		/// and while this simulation's final shot has not finished.
		/// </summary>
		public bool CanFireWeapon
		{
			get
			{
				return SimulationState == SimulationState.Playing && !board.HasPendingRowToAddForInitialConfiguration && !FinalShotFired;
			}
		}

		/// <summary>
		/// This returns false when the simulation is waiting to be removed or is about to leave the game.
		/// </summary>
		public bool CanRemove
		{
			get
			{
				return SimulationState != SimulationState.WaitingToBeRemoved && SimulationState != SimulationState.WaitingToLeave;
			}
		}

		public bool IsAnimating
		{
			get
			{
				return board.IsAddingRows || SimulationState == SimulationState.Configuring || SimulationState == SimulationState.WaitingToStart;
			}
		}

		/// <summary>
		/// Checks every queued sub-state, not only the current one, so a Clearing waiting behind
		/// another state still counts.
		/// </summary>
		public bool IsClearing
		{
			get
			{
				foreach (var substate in stateManager.Queue)
				{
					if (substate is Clearing)
					{
						return true;
					}
				}

				return false;
			}
		}

		public bool AreHintsEnabled
		{
			get
			{
				return IsActivelyPlaying && CurrentSettings.ShowHint;
			}
		}

		public HelpState HelpState
		{
			get
			{
				return helpManager.CurrentHelpState;
			}
		}

		public float HelpXOffset
		{
			get
			{
				return Ship.X + 1.5f;
			}
		}

		public bool IsPuzzleMode
		{
			get
			{
				return CurrentSettings.LoadBoardFromPuzzleFactory;
			}
		}

		public bool IsSinglePlayer
		{
			get
			{
				return !settings.MatchPlayerSettings.IsMultiplayer;
			}
		}

		public SpeechBubble SpeechBubble { get; private set; }

		public int PrimaryStat
		{
			get 
			{
				if (CurrentSettings.PrimaryStat.HasValue)
				{
					return Player.Stats.Get(CurrentSettings.PrimaryStat.Value);
				}

				return 0;
			}
		}

		public StatType[] LobbyStats
		{
			get 
			{
				return CurrentSettings.LobbyStats;
			}
		}

		public IRequiredRowGuide RowGuide { get; private set; }

		public int ScoreToWin 
		{ 
			get
			{
				return settings.MatchModeSettings.MatchLimitSetting.ScoreToWin;
			}
		}

		/// <summary>
		/// The label depends on the value of the active display stat, or of VictoryStat. The
		/// singular label is used only when that value is exactly 1, and the unlimited labels when
		/// ScoreToWin is 0 or less; for example, ScoreToWin 5 with 3 points gives StatLabel.
		/// </summary>
		public StringId ScoreStringId
		{
			get
			{
				var statType = ActiveDisplayStat.HasValue ? ActiveDisplayStat.Value : CurrentSettings.VictoryStat;
				var currentScore = Player.Stats.Get(statType);

				if (ScoreToWin > 0)
				{
					return currentScore != 1 ? CurrentSettings.StatLabel : CurrentSettings.OneStatLabel;
				}
				else
				{
					return currentScore != 1 ? CurrentSettings.UnlimitedStatLabel : CurrentSettings.OneUnlimitedStatLabel;
				}
			}
		}

		/// <summary>
		/// This is true when this simulation is one combo or round away from winning given the current <see cref="ISettings"/>.
		/// </summary>
		public bool HasAlmostWonGame
		{
			get
			{
				return Player.PlayerType.IsHumanOrRobot() && WillWinGameWithAdditionalRounds(1);
			}
		}

		/// <summary>
		/// This is true when this simulation has won the game or the round given the current <see cref="ISettings"/>.
		/// </summary>
		public bool HasWonGame
		{
			get
			{
				return WillWinGameWithAdditionalRounds(0);
			}
		}

		public bool ShowJoinText
		{
			get
			{
				// During the game-over screen the join text is hidden only for the host's
				// controller.
				return CanJoin && (SimulationState != SimulationState.GameOverScreen || !Player.LocalController.IsHost);
			}
		}

		public bool IsPaused { get; private set; }

		/// <summary>
		/// Use caution setting this as true. Only do it when you are removing it permanently.
		/// </summary>
		public bool IsHidden 
		{ 
			get
			{
				return board.IsHidden;
			}

			private set
			{
				board.IsHidden = value;
			}
		}

		public bool IsRubberBanding
		{
			get
			{
				return currentRubberBandType != RubberBandingType.None;
			}
		}

		public bool ShowBoard
		{
			get
			{
				// Boards of players who are neither human nor robot stay hidden, except while
				// leaving, and ForceHide overrides everything. Update only runs sub-states for
				// shown boards.
				return (Player.PlayerType.IsHumanOrRobot() || SimulationState == SimulationState.WaitingToLeave) && !ForceHide;
			}
		}

		public bool ForceHide { get; set; }

		public ConfigurationModifierSettings ConfigurationModifierSettings
		{
			get
			{
				return CurrentSettings.MatchLimitSetting.ConfigurationModifierSettings;
			}
		}

		/// <summary>
		/// This indicates if the simulation has successfully fired a block since the last reset, clear, or board swap occurred.
		/// </summary>
		public bool HasSuccessfullyFiredSinceLastReset { get; private set; }

		/// <summary>
		/// This indicates the number of blocks shot since the last clear has occurred.
		/// </summary>
		public int NumberOfBlocksShotSinceLastClear { get; private set; }

		public ISoundPlayer SoundPlayer
		{
			get
			{
				return soundPlayer;
			}
		}

		public SimulationMessageQueue MessageQueue { get; private set; }

		public bool FinalShotFired { get; private set; }

		/// <summary>
		/// Thumbnails always show the score. Otherwise the score is hidden when the last row holds
		/// a message, when LowestRowWithBlockers is 12 or more, when the player is defeated, or
		/// after a clear, except in Marathon while respawning.
		/// </summary>
		public bool HideScore
		{
			get
			{
				if (IsThumbnail)
				{
					return false;
				}

				return MessageQueue.IsLastRowOccupied || board.LowestRowWithBlockers >= 12f || SimulationState == SimulationState.Defeated || (isClearing && (settings.MatchModeSettings.ModeType != ModeType.Marathon || SimulationState != SimulationState.Respawning));
			}
		}

		/// <summary>
		/// While respawning, the count is estimated as 15 per segment in TotalSegmentsInRound, so 2
		/// segments give 30. Otherwise every smashable block in every column is counted.
		/// </summary>
		public int NumberOfBlocks
		{
			get
			{
				var numberOfBlocks = 0;

				if (SimulationState == SimulationState.Respawning)
				{
					var segments = Player.Stats.Get(StatType.TotalSegmentsInRound);
					return 15 * segments;
				}
				else
				{
					for (var column = 0; column < Board.Columns.Length; column++)
					{
						for (var row = 0; row < Board.Columns[column].Count; row++)
						{
							if (Board.Columns[column][row].BlockType.IsSmashable())
							{
								numberOfBlocks++;
							}
						}
					}

					return numberOfBlocks;
				}
			}
		}

		/// <summary>
		/// Should be used to indicate a simulation that should not be considered for anything. Example: This could be used to denote a simulation that should look like it is not using a player. For instance the simulation used for customizing your color.
		/// </summary>
		public bool IsThumbnail { get; set; }

		public int ThumbnailSlot { get; private set; }

		/// <summary>
		/// This stat overrides the default display stat. Used once for ability to show various scoring modifiers
		/// </summary>
		public StatType? ActiveDisplayStat { get; private set; }

		public StatType? StatToShow
		{
			get
			{
				if (ActiveDisplayStat.HasValue)
				{
					return ActiveDisplayStat;
				}

				return settings.MatchModeSettings.DisplayStat;
			}
		}

		public ContentString? AdditionalStatText { get; private set; }

		/// <summary>
		/// This will be true from when a mismatch has occurred during this round until the simulation starts or restarts again.
		/// </summary>
		public bool HasMadeMismatch { get; set; }

		public bool IsLastRowOccupied { get; private set; }

		public bool IsStaggeredBlockLockEnabled
		{
			get
			{
				return ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.StaggeredBlockLock);
			}
		}

		public float ElapsedPlayTime
		{
			get
			{
				return timeSinceFirstBlockShotInMatch;
			}
		}

		/// <summary>
		/// Outside puzzle mode this returns -1, which the PuzzleId &gt;= 0 test in
		/// ShouldBlockShotAttemptAtColumn rejects.
		/// </summary>
		public int PuzzleId
		{
			get
			{
				if (IsPuzzleMode)
				{
					return settings.PuzzleSettings.PuzzleId;
				}

				return -1;
			}
		}
		#endregion

		#region Derived properties

		private MatchModeSettings CurrentSettings
		{
			get
			{
				return settings.MatchModeSettings;
			}
		}

		/// <summary>
		/// This is very similar to <see cref="ISimulation.ShowJoinText"/>, except this does not care what simulation state this simulation is in.
		/// </summary>
		private bool CanJoin
		{
			get
			{
				return !Player.IsHuman && (Player.LocalController.Id != ControllerId.None);
			}
		}

		#endregion

		#region Functions

		/// <summary>
		/// Only the first active ship piece found leads to DestroyShip, and then a new ship is
		/// added at the given column (Setup and Restart pass -1). The guide is hidden for touch or
		/// mouse control. The pattern is rebuilt because each PatternMatch is constructed with the
		/// ship.
		/// </summary>
		public void AddShip(int column)
		{
			for (var i = 0; i < board.Pieces.Count; i++)
			{
				var piece = board.Pieces[i];
				if (piece.PieceType == PieceType.Ship && piece.IsActive)
				{
					board.DestroyShip();
					break;
				}
			}
			
			Ship = board.AddShip(column);
			Ship.HideGuide = Player.LocalController.Id == ControllerId.TouchOrMouse;
            ResetPattern();
		}

		public void RemoveShip()
		{
            board.DestroyShip();
		}

        /// <summary>
        /// Input stays blocked until Setup clears the flag; a player who is attached is also
        /// cleared with the RoundChange reason.
        /// </summary>
        public void DisableInputUntilNextRound()
        {
            disableInput = true;

            if (Player != null)
            {
                Player.Clear(PlayerClearReason.RoundChange);
            }
        }

		/// <summary>
		/// Any simulation not already in WaitingToStart or WaitingForData moves to WaitingToJoin
		/// for human or robot players, or to WaitingForPlayer otherwise. In those two waiting
		/// states, only a player who is neither human nor robot is moved, and it always goes to
		/// WaitingForPlayer.
		/// </summary>
		public void OnCountDownStarted()
		{
			if (SimulationState.WaitingToStart != SimulationState && SimulationState.WaitingForData != SimulationState)
			{
				SimulationState = Player.PlayerType.IsHumanOrRobot() ? SimulationState.WaitingToJoin : SimulationState.WaitingForPlayer;
			}
			else if (!Player.PlayerType.IsHumanOrRobot())
			{
				SimulationState = Player.PlayerType.IsHumanOrRobot() ? SimulationState.WaitingToJoin : SimulationState.WaitingForPlayer;
			}
		}

		/// <summary>
		/// Prepares the board for the next Start: WaitingToStart for human or robot players,
		/// WaitingForPlayer otherwise. An existing active ship is reused, with its guide fade-in
		/// cancelled and the pattern reset. If there is no ship, one is added unless the player
		/// type is None. Double shot gives the ship two shots per fire. Setup also ends the
		/// clearing flag and re-enables input.
		/// </summary>
		public void Setup()
		{
			if (Player == null || !Player.PlayerType.IsHumanOrRobot())
			{
				SimulationState = SimulationState.WaitingForPlayer;
			}
			else
			{
				SimulationState = SimulationState.WaitingToStart;
			}

			IShip currentShip = null;
			for (int i = 0; i < board.Pieces.Count; i++)
			{
				var piece = board.Pieces[i];
				if (piece.PieceType == PieceType.Ship && piece.IsActive)
				{
					currentShip = piece as IShip;
					break;
				}
			}

			if (currentShip == null)
			{
				if (Player.PlayerType != PlayerType.None)
				{
					AddShip(-1);
				}
			}
			else
			{
				Ship = currentShip;
				Ship.ShipGuide.CancelFadeIn();
				ResetPattern();
			}

			if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.DoubleShot) && Ship != null)
			{
				Ship.NumberOfShotsPerFire = 2;
			}

			isClearing = false;
			disableInput = false;
        }

		/// <summary>
		/// Only a start from WaitingToStart begins play. It switches to Playing, builds the
		/// starting board (tug-of-war segments, a checkpoint bonus with a seeded pattern, or a
		/// normal starting board), plays a sound and subscribes the handlers that Stop later
		/// removes. From any other state, Start still resets the pattern, help, messages, final
		/// shot and display state. Players of type None return at once.
		/// </summary>
		public void Start(List<IPlayer> allPlayersInMatch)
		{
			if (Player.PlayerType == PlayerType.None)
			{
				return;
			}

			if (Ship != null && Ship.ShipGuide != null)
			{
				Ship.ShipGuide.FadeIn();
			}

			IsLastRowOccupied = false;

			SetRubberBanding();

			board.IsInPuzzleMode = IsPuzzleMode;

			// Stays true unless a checkpoint seeds the pattern below. In that case the seeded
			// pattern must survive the ClearPatterns call that follows this block.
			var canClearPatterns = true;
			hasShotBlockSinceLastReset = false;
			modifierAlertQueue.Clear();

			if (SimulationState == SimulationState.WaitingToStart)
			{
				SimulationState = SimulationState.Playing;

				// Tug of war rebuilds the board from stats: the board is told how many segments
				// were cleared, then one segment is added for each unit of TotalSegmentsInRound,
				// so a total of 4 adds four segments.
				if (settings.MatchModeSettings.NewRowAdditionStyle == NewRowAdditionStyle.TugOfWar)
				{
                    var newSegments = Player.Stats.Get(StatType.SegmentsClearedInRound);
                    var totalSegments = Player.Stats.Get(StatType.TotalSegmentsInRound);

                    Board.BoardTugOfWarDetails.OnBoardClear(newSegments);
					for (var i = 0; i < totalSegments; i++)
					{
						board.AddNextTugOfWarSegment(this);
					}
				}
				else if (startWithBonus)
				{
					// A checkpoint start is consumed once: it adds a bonus and then recreates up
					// to two pattern blocks. Each stored byte is 0 for no block, otherwise the
					// block type plus one, so a stored 3 becomes (BlockType)2.
					startWithBonus = false;
					board.AddBonus(3, 255, 2, settings.PuzzleSettings);
                    previousVirtualBlockType = null;

					// Add row 1 block
					if (startingInfo.FirstPatternBlock > 0)
					{
						var block = PoolManager.GetNewBlock(settings, Player.Profile, 0, -1, board, board.ParticleContainer, (BlockType)startingInfo.FirstPatternBlock - 1, false, false, false, IsThumbnail, false);
						block.Row = 0;
						block.IsVirtualBlock = startingInfo.IsVirtualBlock;
						block.Actualize(ActualizationType.TotalRefresh);
						// Any old pattern flies away before a new one is built around the
						// decoration block. canClearPatterns then stops Start from discarding it.
						if (pattern != null)
						{
							ClearPatterns();
						}

						canClearPatterns = false;
                        pattern = new PatternMatch(board, true, Ship, SimulationStalemate, new RandomHelper());
						board.AddDecorationBlock(block);
						pattern.Add(false, block, ref previousVirtualBlockType, null);
					}

					// Add row 2 block
					if (startingInfo.SecondPatternBlock > 0)
					{
						// The second block is added to whatever pattern exists at this point,
						// which is the one just built when a first block was stored.
						var block = PoolManager.GetNewBlock(settings, Player.Profile, 1, -1, board, board.ParticleContainer, (BlockType)startingInfo.SecondPatternBlock - 1, false, false, false, IsThumbnail, false);
						block.Row = 0;
						block.Actualize(ActualizationType.TotalRefresh);
						board.AddDecorationBlock(block);
						pattern.Add(false, block, ref previousVirtualBlockType, null);
					}

					if (!canClearPatterns)
					{
						SetShipGuideColor();
					}
				}
				else
				{
					// Sprouts uses its own starting row count. The rubber-band type chosen by
					// SetRubberBanding above is passed in to shape the board.
					var numberOfRows = ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.Sprouts) ? CurrentSettings.StartingNumberOfRowsIfSprouts : CurrentSettings.StartingNumberOfRows;

					board.AddStartingBoard(CurrentSettings.StartingNumberOfColors, numberOfRows, currentRubberBandType, settings.PuzzleSettings, false);

					// In a story mode whose selected world index is 11, every enabled modifier
					// except the four skipped cases is queued as an alert.
					if (CurrentSettings.ModeType.IsStoryMode() && settings.PuzzleSettings != null && settings.PuzzleSettings.SelectedWorld != null && settings.PuzzleSettings.SelectedWorld.Index == 11)
					{
						foreach (var configurationModifier in ConfigurationModifierDescription.ModifiersToUse)
						{
							switch (configurationModifier)
							{
								case ConfigurationModifier.None:
									break;
								case ConfigurationModifier.ShotBlockers:
									break;
								case ConfigurationModifier.FloatingBlockers:
									break;
								case ConfigurationModifier.Wildcards:
									break;
								default:
									if (ConfigurationModifierSettings.HasModifierEnabled(configurationModifier))
									{
										modifierAlertQueue.Enqueue(new ModifierNotificationMessage(configurationModifier));
									}
								break;
							}
						}
					}
				}

				// The match timer is still 0 before the first shot of the match, which selects the
				// start sound; later starts play the restart sound.
				if (timeSinceFirstBlockShotInMatch == 0)
				{
					soundPlayer.Play(SoundEffect.BoardStart);
				}
				else
				{
					soundPlayer.Play(SoundEffect.BoardRestart);
				}

				// These handlers are added on every start from WaitingToStart, and Stop removes
				// the same set. Each such Start therefore needs a Stop before the next one, or the
				// handlers would run twice.
				board.RowAdded += OnRowAdded;
				board.PuzzleSegmentRemoved += OnBoardPuzzleSegmentRemoved;
				board.MissileRemoved += OnMissileRemoved;
				board.Emptied += OnBoardEmptied;
				board.ShotBlockerRemoved += OnShotBlockerRemoved;
				Player.Challenges.ChallengeCompleted += OnChallengeCompleted;
				Player.Stats.StatIncremented += OnStatChanged;
				mistakesRemaining = CurrentSettings.NumberOfMistakesAllowed;
			}

			if (pattern != null && canClearPatterns)
			{
				ClearPatterns();
			}

			helpManager.Reset(Player.PlayerType == PlayerType.Local);

			// On the first start of a story level other than practice that was already attempted,
			// ResetsInSession is raised once per earlier attempt; for example, 3 attempts add 3.
			if (settings.MatchModeSettings.ModeType.IsStoryMode() && settings.MatchModeSettings.ModeType != ModeType.PracticePuzzle && !hasStarted && Player.Profile.GetCurrentLevelStatus().IsAttempted())
			{
				for (var i = 0; i < Player.Profile.GetCurrentLevelStatus().NumberOfAttempts(); i++)
				{
					Player.Stats.Increment(settings.MatchModeSettings.MatchStatSettings.ResetsInSession);
				}
			}

			hasStarted = true;

			hasSetNewHighscore = false;
			MessageQueue.Reset();

			if (settings.ExpoSettings.ShowSimulationPickUpAndPlayMessage)
			{
				UpdatePickUpAndPlayMessage();
			}

			MessageQueue.MarkAsFinished(SimulationMessageType.ResetPuzzle);
			FinalShotFired = false;

			// We need to make sure this if statement exactly matches what the line above is in Restart.
			if (FinalShotSimulation == this)
			{
				FinalShotLocked = false;
				FinalShotSimulation = null;
			}

			finalShotFiredBlock = null;
			OnStartOrRestart(allPlayersInMatch);
			screenshotCounter = 0;
		}

		public void ResetScore()
		{
			PlacementNumber = 0;
			Player.Stats.Reset(StatType.ScoreGreaterThanLowestScore);
		}

		/// <summary>
		/// Tears down and re-enters a round. A simulation still in WaitingForPlayer skips Stop and
		/// Clear. The new state is WaitingToJoin if waitToJoin is set, otherwise WaitingForData if
		/// waitForHasData is set, otherwise Respawning. Only Respawning gets a new ship; the other
		/// states have theirs removed. Timers, silent-ignore flags and the final-shot lock are
		/// reset the same way as in Start.
		/// </summary>
		public void Restart(bool waitToJoin, bool waitForHasData, List<IPlayer> allPlayersInMatch)
		{
			var needsClear = SimulationState != SimulationState.WaitingForPlayer;
			DropOutTime = 0f;

			if (needsClear)
			{
				Stop(RestartReason.Restarting);
			}

			SimulationState = waitToJoin ? SimulationState.WaitingToJoin : waitForHasData ? SimulationState.WaitingForData : SimulationState.Respawning;
			SetAttackers();

			if (needsClear)
			{
				Clear(true);
			}

			MessageQueue.Reset();

			if (SimulationState.Respawning == SimulationState)
			{
				AddShip(-1);
			}
			else
			{
				RemoveShip();
			}

			helpManager.Reset(Player.PlayerType == PlayerType.Local);
			timeSinceLastFire = 0f;
			timeSinceNoMoveAvailableInPuzzleMode = 0f;
			timeSinceLastColorIdentifierParticleAdd = 0f;
			hasShotBlockSinceLastReset = false;
			skipNextSilentShotIgnore = true;
			skipNextSilentResetIgnore = true;
			blocksToShootBeforeRaisingGlassFromClearing = 0;
			FinalShotFired = false;

			// We need to make sure this if statement exactly matches what the line above is in Start.
			if (FinalShotSimulation == this)
			{
				FinalShotLocked = false;
				FinalShotSimulation = null;
			}

			finalShotFiredBlock = null;
			OnStartOrRestart(allPlayersInMatch);

			// Waiting states show their waiting bubble straight away.
			if (waitToJoin || waitForHasData)
			{
				UpdateTextState();
			}
		}

		/// <summary>
		/// Marks the simulation Defeated, removes the board, challenge and stat handlers that Start
		/// added, stops the board, and clears player input, hints, patterns and pending rows. Only
		/// GameLost and PuzzleReset record distance travelled and attempts, and reset the
		/// consecutive match stats.
		/// </summary>
		public void Stop(RestartReason reason)
		{
            SimulationState = SimulationState.Defeated;

			board.RowAdded -= OnRowAdded;
			board.PuzzleSegmentRemoved -= OnBoardPuzzleSegmentRemoved;
			board.MissileRemoved -= OnMissileRemoved;
			board.Emptied -= OnBoardEmptied;
			board.ShotBlockerRemoved -= OnShotBlockerRemoved;
			board.Stop(reason);
            Player.Clear(PlayerClearReason.ForRespawn);
			Player.Challenges.ChallengeCompleted -= OnChallengeCompleted;
			Player.Stats.StatIncremented -= OnStatChanged;
			sparklingBlocks.Clear();
			ClearPatterns();
			pendingRows = 0;
			helpManager.Reset(Player.PlayerType == PlayerType.Local);

			MessageQueue.MarkAsFinished(SimulationMessageType.ResetPuzzle);

			if (reason == RestartReason.GameLost || reason == RestartReason.PuzzleReset)
			{
				Player.Stats.Add(StatType.DistanceTraveled, board.HorizontalMovements);
				RecordNumberOfAttempts();

				Player.Stats.Reset(StatType.ConsecutiveMatchesInRound, StatType.CurrentConsecutiveMatchesInSession);
			}
		}

		/// <summary>
		/// Per-frame step, in this order: timers, sub-states, the board and a full-board defeat
		/// check, collisions, the reset cooldown, the respawn countdown, the stalemate check, text
		/// and hint upkeep, the reset and drop-out bubbles, play-time stats, the countdown text,
		/// and finally release of a finished final shot.
		/// </summary>
		public void Update(float elapsedTime, List<IPlayer> allPlayersInMatch)
		{
            timeSinceLastFire += elapsedTime;
			timeSinceLastColorIdentifierParticleAdd += elapsedTime;

			if (ShowBoard)
			{
				stateManager.Update(elapsedTime);

				if (IsThumbnail && SimulationState != SimulationState.WaitingToLeave && Opacity < 1f)
				{
					Opacity = Math.Min(Opacity + elapsedTime, 1f);
				}
			}

			board.Update(this, elapsedTime);
			// IsActivelyPlaying includes Paused and Respawning, so a full board defeats the player
			// in those states as well.
			if (board.IsFull && IsActivelyPlaying)
			{
				OnSimulationDefeated();
				Player.Rumble(RumbleLevel.WhoaNelly, 0.4f);
			}

            // IMPORTANT:
            // This is where the missile{block, obstacle, ship} 's collision is done
            if (board.HasMissiles)
            {
                collider.Collide(board.Pieces);
            }

			if (resetCooldown > 0)
			{
				resetCooldown -= elapsedTime;
			}

			// The respawn countdown waits for the sub-state queue to empty, so a queued Clearing
			// finishes first. At zero it runs Setup and Start, raises Spawning, and then adds the
			// pending rows. AddRow throws unless the state is Playing, which is why the rows come
			// after Start.
			if (SubState == null && SimulationState == SimulationState.Respawning)
			{
				timeTillRespawn -= elapsedTime;

				if (timeTillRespawn <= 0)
				{
					timeTillRespawn = 0f;
                    Setup();
					Start(allPlayersInMatch);
					if (Spawning != null)
					{
						Spawning(this, SpawningEventArgs.Spawned);
					}

                    while (pendingRows > 0)
                    {
                        AddRow(null, 255);
                        pendingRows--;
                    }
				}
			}

			if (settings.MatchModeSettings.CheckForSimulationStalemate)
			{
				SimulationStalemate.Update(elapsedTime);
			}

			var canJoinNow = CanJoin;

			if (canJoinNow != lastCanJoin)
			{
				lastCanJoin = canJoinNow;
				UpdateTextState();
			}

			// RainbowIsActive lasts until the 5-second timer set by a rainbow triplet runs out.
			if (rainbowTimer > 0)
			{
				rainbowTimer -= elapsedTime;

				if (rainbowTimer <= 0)
				{
					RainbowIsActive = false;
				}
			}

			// Drops hint blocks that are no longer active.
			for (int i = 0; i < sparklingBlocks.Count; i++)
			{
				if (!sparklingBlocks[i].IsActive)
				{
					sparklingBlocks.RemoveAt(i);
				}
			}

			UpdateHelpState(elapsedTime);

			MessageQueue.Update(elapsedTime);

			RowGuide.Update(elapsedTime);

			// The no-move timer runs only while the last launch found no triplet to continue;
			// otherwise it stays at 0.
			if (shouldShowResetUIAfterDelay)
			{
				timeSinceNoMoveAvailableInPuzzleMode += elapsedTime;
			}
			else
			{
				timeSinceNoMoveAvailableInPuzzleMode = 0;
			}

			if (SimulationState != SimulationState.Paused)
			{
				updatesSinceLastPause++;
			}

			// The reset bubble appears once the no-move timer passes the selected wait, only while
			// Playing and only if it is not already shown.
			if (ShouldDisplayResetUI() && SimulationState == SimulationState.Playing && !MessageQueue.Contains(SimulationMessageType.ResetPuzzle))
			{
				MessageQueue.Show(new SpeechBubble() { Name = SimulationMessageType.ResetPuzzle, Argument = StringId.ResetPuzzle, PlatformInputType = Player.LocalController.PlatformInputType, PlatformSystemType = settings.GameServiceSettings.PlatformServicesType });
			}

			// While DropOutTime is above zero a drop-out bubble is kept up; at zero, any such
			// bubble is finished.
			if (DropOutTime > 0f)
			{
				if (!MessageQueue.Contains(SimulationMessageType.DropOut))
				{
					MessageQueue.Show(new SpeechBubble() { Name = SimulationMessageType.DropOut, Argument = StringId.DropFromGame, PlatformInputType = Player.LocalController.PlatformInputType, PlatformSystemType = settings.GameServiceSettings.PlatformServicesType });
				}
			}
			else
			{
				if (MessageQueue.Contains(SimulationMessageType.DropOut))
				{
					MessageQueue.MarkAsFinished(SimulationMessageType.DropOut);
				}
			}

			if (MessageQueue.Messages.Count == 0 && modifierAlertQueue.Count > 0)
			{
				MessageQueue.Show(modifierAlertQueue.Dequeue());
			}

			// Match timers stop while a final shot is pending, and play time counts only after the
			// first real shot of the match.
			if (SimulationState == SimulationState.Playing || SimulationState == SimulationState.Respawning)
			{
				if (!FinalShotFired)
				{
					timeSinceRoundStartOrLastReset += elapsedTime;
					if (hasFiredSinceMatchStart)
					{
						timeSinceFirstBlockShotInMatch += elapsedTime;
						playtimeTimer += elapsedTime;
						// Carries the remainder forward: 1.03 seconds adds 1 to TotalPlaytime and
						// leaves 0.03.
						if (playtimeTimer >= 1)
						{
							playtimeTimer -= 1;
							Player.Stats.Add(CurrentSettings.MatchStatSettings.TotalPlaytime, 1);
						}

                        // Truncates to tenths of a second, so 12.37 seconds gives 123. The
                        // mode-specific best stats keep their maximum.
                        var decisecondsElapsedSinceFirstBlockShotInSession = (int)(timeSinceFirstBlockShotInMatch * 10f);
                        Player.Stats.Set(StatType.DecisecondsElapsedSinceFirstBlockShotInSession, decisecondsElapsedSinceFirstBlockShotInSession);

                        if (settings.MatchModeSettings.ModeType == ModeType.Heartbeat)
						{
                            Player.Stats.TrySetMax(StatType.BestDecisecondsElapsedSinceFirstBlockShotInHeartbeat, decisecondsElapsedSinceFirstBlockShotInSession);
						}
                        else if (settings.MatchModeSettings.ModeType == ModeType.TugOfWar)
						{
                            Player.Stats.TrySetMax(StatType.LongestDecisecondsElapsedSinceFirstBlockShotInTugOfWar, decisecondsElapsedSinceFirstBlockShotInSession);
						}
					}
				}
			}

			// Boss battle shows a 60-second countdown from round start or the last reset. Once it
			// reaches 0 while Playing, a shot-blocker row is added every 0.5 seconds. Adding 0.5
			// instead of assigning it keeps the rhythm: a timer at -0.1 becomes 0.4.
			if (ModeType == ModeType.SpecialPortraitModeBossBattle)
			{
				var numberOfSeconds = 60;

                // We are not using ElapsedPlayTime for our math because
                // ElapsedPlayTime does not increment at all if the player
                // is shooting blocks down really quickly. We want to wait
                // a minimum of x seconds before adding any rows.
				var time = Math.Max(0f, numberOfSeconds - timeSinceRoundStartOrLastReset);
				// For example, 17.85 seconds since the round started leaves 42.15: Minutes 0,
				// Seconds 42, and Milliseconds 150 divided by 100 gives 1, so the text reads
				// 0:42.1.
				var timeSpan = TimeSpan.FromSeconds(time);
				// This will result in something like: "2:42.2"

                AdditionalStatText = new ContentString(String.Format("{0}:{1:00}.{2:0}", timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds/100));
				if (time == 0 && SimulationState == SimulationState.Playing)
				{
					timeUntilNextSpecialPortraitModeBossBattleRowAdd -= elapsedTime;
					if (timeUntilNextSpecialPortraitModeBossBattleRowAdd <= 0f)
					{
                        AddRow(BlockType.ShotBlocker, BlockTypeCollisionMaskHelper.GetCollisionMask(BlockType.ShotBlocker));
						timeUntilNextSpecialPortraitModeBossBattleRowAdd += 0.5f;
					}
				}
			}
			else
			{
				// A challenge countdown value of 0 or more is a time budget in seconds measured
				// against ElapsedPlayTime; for example, 90 with 47.25 elapsed shows 0:42.7. The
				// text clears when the budget runs out, or when neither a countdown nor a move
				// counter applies.
				var horizontalMovesEnhancerValue = GetCountdownTimerEnhancerValue(allPlayersInMatch);

				if (horizontalMovesEnhancerValue >= 0)
				{
					var value = horizontalMovesEnhancerValue - timeSinceFirstBlockShotInMatch;

					if (value <= 0)
					{
						AdditionalStatText = null;
					}
					else
					{
						var timeSpan = TimeSpan.FromSeconds(value);
						// This will result in something like: "2:42.2"

                        AdditionalStatText = new ContentString(String.Format("{0}:{1:00}.{2:0}", timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds / 100));
					}
				}
				else if (GetHorizontalMovesEnhancerValue(allPlayersInMatch) < 0)
				{
					AdditionalStatText = null;
				}
			}

			// A final shot ends when its recorded block is gone, dead or inactive, or when none
			// was recorded. The shared lock is released only if this simulation holds it.
			if (FinalShotFired)
			{
				if ((finalShotFiredBlock == null || !finalShotFiredBlock.IsAlive || !finalShotFiredBlock.IsActive))
				{
					FinalShotFired = false;
					finalShotFiredBlock = null;

					// Remember to add "FinalShotSimulation = null;" to any place, besides here, where FinalShotFired is set to false.
					if (FinalShotSimulation == this)
					{
						FinalShotLocked = false;
						FinalShotSimulation = null;
					}
				}
			}
		}

		public void UpdateWhenPaused(float elapsedTime)
		{
			board.UpdateWhenPaused(elapsedTime);
		}

		/// <summary>
		/// Moves one column left when the ship can move, is not already in column 0, and the
		/// simulation is not waiting for data. With testingOnly set, it only reports whether the
		/// move is legal. Otherwise it tells help about the move, updates
		/// HorizontalMovementsInRound and the moves display, and refreshes the ship.
		/// </summary>
		public bool MoveLeft(bool testingOnly, List<IPlayer> allPlayersInMatch)
		{
            var isLegalMove = false;

            // Cannot move to the LEFT past the first column.
            if (Ship.CanMove && Ship.Column > 0 && SimulationState != SimulationState.WaitingForData)
            {
                isLegalMove = true;

				if (!testingOnly)
				{
					helpManager.HasMoved();
					Ship.Column--;
                    SetHorizontalMovementsInRound(allPlayersInMatch);
					Ship.Actualize(ActualizationType.NonBlockMovement);
				}
            }

            return isLegalMove;
		}

		/// <summary>
		/// Mirror of MoveLeft, bounded by the last column, NumberOfColumns - 1.
		/// </summary>
		public bool MoveRight(bool testingOnly, List<IPlayer> allPlayersInMatch)
		{
            var isLegalMove = false;

            // Cannot move to the RIGHT past the last column.
            if (Ship.CanMove && Ship.Column < board.NumberOfColumns - 1 && SimulationState != SimulationState.WaitingForData)
            {
                isLegalMove = true;

				if (!testingOnly)
				{
					helpManager.HasMoved();
					Ship.Column++;
                    SetHorizontalMovementsInRound(allPlayersInMatch);
                    Ship.Actualize(ActualizationType.NonBlockMovement);
				}
            }

            return isLegalMove;
		}

		/// <summary>
		/// Same legality rule as MoveLeft, but help records a snap and the landing column is
		/// decided by Ship.SlideLeft.
		/// </summary>
		public bool SlideLeft(bool testingOnly, List<IPlayer> allPlayersInMatch)
		{
            var isLegalMove = false;

            // Cannot move to the LEFT past the first column.
            if (Ship.CanMove && Ship.Column > 0 && SimulationState != SimulationState.WaitingForData)
            {
                isLegalMove = true;

				if (!testingOnly)
				{
					helpManager.HasSnapped();
					Ship.SlideLeft();
                    SetHorizontalMovementsInRound(allPlayersInMatch);
					Ship.Actualize(ActualizationType.NonBlockMovement);
				}
            }

            return isLegalMove;
		}

		public bool SlideRight(bool testingOnly, List<IPlayer> allPlayersInMatch)
		{
            var isLegalMove = false;

            if (Ship.CanMove && Ship.Column < board.NumberOfColumns - 1 && SimulationState != SimulationState.WaitingForData)
            {
                isLegalMove = true;

				if (!testingOnly)
				{
					helpManager.HasSnapped();
					Ship.SlideRight();
                    SetHorizontalMovementsInRound(allPlayersInMatch);
					Ship.Actualize(ActualizationType.NonBlockMovement);
				}
            }

            return isLegalMove;
		}

		/// <summary>
		/// Returns None when firing is not possible or the shot is silently swallowed, Fire for a
		/// real shot, and Fire | FireAndMiss for a dud that never removes a block. With testingOnly
		/// set, it follows the same decisions without launching anything.
		/// </summary>
		public ActionType FireWeapon(bool testingOnly, bool expectedMissOrWhiff)
		{
			var actionType = ActionType.None;
            if (!CanFireWeapon || !Ship.CanFire || SimulationState != SimulationState.Playing)
            {
                return actionType;
            }

			if (!testingOnly)
			{
				helpManager.HasFired();
			}

			// Lazy cache shared by both ShouldBlockShotAttemptAtColumn calls below, so the check
			// is evaluated at most once per call.
			bool? isCloseToRemovingBlock;
			isCloseToRemovingBlock = null;

			if (testingOnly && board.IsAddingRows)
			{
				return actionType;
			}

            // Silent ignore drops a local player's shot made within ShotSilentIgnoreTime of the
            // last real shot, when that shot would be blocked as a bad move and the target row
            // does not exempt it. Swallowing sets the skip flag so the next attempt goes through.
            if (!skipNextSilentShotIgnore && timeSinceLastFire < settings.SimulationSettings.ShotSilentIgnoreTime && Player.PlayerType == PlayerType.Local && !ShouldSilentShotIgnoreBeSkippedAsAResultOfBlockRow(Ship.Column) && ShouldBlockShotAttemptAtColumn(Ship.Column, ref isCloseToRemovingBlock))
            {
                if (!testingOnly)
                {
                    skipNextSilentShotIgnore = true;
                }
            }
            else
            {
                // A dud is fired either to teach the exactly-three rule or to block a bad move.
                // Bad-move blocking applies once the pattern has a real block, or the mode guards
                // the first block, and only while the dud limit has not been reached.
                var needsToTeachMatchExactlyThreeNote = ShouldTeachPlayerAboutExactlyThreeBlockRule(Ship.Column);
                if (needsToTeachMatchExactlyThreeNote || ((pattern.GetNonVirtualBlockCount() > 0 || settings.MatchModeSettings.ShouldShotGuardFirstBlockInTriplet) && ShouldBlockNextBadMove() && ShouldBlockShotAttemptAtColumn(Ship.Column, ref isCloseToRemovingBlock)))
                {
                    actionType = ActionType.Fire | ActionType.FireAndMiss;

                    if (!testingOnly)
                    {
                        var targetedBlock = pattern.GetTargetedBlock(Ship.Column);

                        // This will launch a missile but prevent it from hitting a block.
                        // The bad move dialog box will appear on impact with the block.
                        LaunchMissile(ShouldFireStandardMissileAtFullSpeed(false),
									  targetedBlock,
									  true,
									  false);
                        // Teaching duds do not count toward the dud limit.
                        if (!needsToTeachMatchExactlyThreeNote)
                        {
                            numberOfConcurrentDuds++;
                        }
                    }

                    return actionType;
                }

                actionType = ActionType.Fire;

                var missileTargetBlockOrShip = pattern.GetTargetedBlock(Ship.Column);

                if (!testingOnly)
                {
                    HasSuccessfullyFiredSinceLastReset = true;

					hasFiredSinceMatchStart = true;

					// With double shot, smashable blocks below the divider are counted before the
					// first launch and compared with the count after it.
					int starCount = -1;

					if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.DoubleShot))
					{
						starCount = GetNumberOfSmashableBlocksBelowDividerRow();
					}

					// A shot at a destroyable block that does not match the pattern is the losing
					// shot. In puzzle modes, ShouldFireStandardMissileAtFullSpeed then sends it as
					// a travelling missile.
					var isFinalLosingShot = missileTargetBlockOrShip != null && missileTargetBlockOrShip.CanBeDestroyed && !pattern.Matches(missileTargetBlockOrShip);

					LaunchMissile(ShouldFireStandardMissileAtFullSpeed(isFinalLosingShot), missileTargetBlockOrShip, false, isFinalLosingShot);

					// If the number of stars below is still at least the same, the first shot didn't destroy anything, so let's not fire an extra shot.
					if (ConfigurationModifierSettings.HasModifierEnabled(ConfigurationModifier.DoubleShot) && starCount >= GetNumberOfSmashableBlocksBelowDividerRow())
					{
						// The second target is read again after the first launch. If the caller
						// expects a miss or whiff, the second missile gets no target and
						// LaunchMissile returns at once; otherwise the player's brain is told
						// before it fires.
						var block2ndTime = pattern.GetTargetedBlock(Ship.Column);

						if (block2ndTime != null && block2ndTime.CanBeDestroyed && block2ndTime.BlockType.IsSmashable())
						{
							if (expectedMissOrWhiff)
							{
								block2ndTime = null;
							}
							else
							{
								Player.Brain.OnBeforeDoubleShotSecondShotFired(this, Ship.Column);
							}
						}

						isFinalLosingShot = block2ndTime != null && block2ndTime.CanBeDestroyed && !pattern.Matches(block2ndTime);

						// The second missile is always launched with full speed off, so the ship
						// animates it.
						LaunchMissile(false, block2ndTime, false, isFinalLosingShot);
					}

                    // A real shot resets the fire timer and the dud count, and makes the next
                    // quick shot eligible for silent ignore again.
                    timeSinceLastFire = 0f;
                    numberOfConcurrentDuds = 0;
                    hasRemovedFromCenterColumn |= Ship.Column == (board.NumberOfColumns / 2);
                    skipNextSilentShotIgnore = false;
                }
            }

            return actionType;
		}

		/// <summary>
		/// Returns true when a full puzzle reset or a pattern discard happened, or would happen
		/// when testingOnly is set. Nothing happens while a final shot is pending, or outside
		/// Playing unless resetEvenIfPaused allows Paused.
		/// </summary>
		public bool ResetPuzzle(bool testingOnly, bool resetEvenIfPaused)
		{
			if (FinalShotFired)
			{
				return false;
			}

            if (SimulationState == SimulationState.Playing || (resetEvenIfPaused && SimulationState == SimulationState.Paused))
            {
                // Full reset path, allowed only when the mode permits resets and the cooldown has
                // run out. With testingOnly set, the silent-ignore check is skipped and true is
                // returned.
                if (settings.MatchModeSettings.CanResetPuzzle && resetCooldown <= 0f)
                {
                    if (!testingOnly)
                    {
                        // A local player's reset within ResetSilentIgnoreTime of a shot is
                        // swallowed once while a triplet is still possible.
                        if (skipNextSilentResetIgnore == false && timeSinceLastFire < settings.SimulationSettings.ResetSilentIgnoreTime && Player.PlayerType == PlayerType.Local && CanStartOrCompleteTriplet(pattern.GetRepresentativeBlockTypeCollisionMask(), -1))
                        {
                            skipNextSilentResetIgnore = true;
                            return false;
                        }

                        // The board is renewed first. Stop(PuzzleReset) then records the attempt
                        // and leaves the state at Defeated, which is replaced by Respawning before
                        // Clear queues the clearing sub-state.
                        Board.NewBoard(true);
                        Stop(RestartReason.PuzzleReset);
                        SimulationState = SimulationState.Respawning;
						SetAttackers();

						// The lives manager is told about the reset when it asks to be, and reset
						// stats rise, only if a block was shot since the last clear, or always in
						// the boss-battle and infinite story modes.
						if (NumberOfBlocksShotSinceLastClear > 0 || ModeType == ModeType.SpecialPortraitModeBossBattle || ModeType == ModeType.InfinitePuzzleStory)
						{
							if (Player.Profile.LivesManager.ShouldCallOnResetUsed(Player.Profile))
							{
								Player.Profile.LivesManager.OnResetUsed(Player.Profile.PlayerId, Player.Profile.SelectedLevelId);
							}

							Player.Stats.Increment(settings.MatchModeSettings.MatchStatSettings.ResetsInRound,
                            					   settings.MatchModeSettings.MatchStatSettings.ResetsInSession,
                            					   settings.MatchModeSettings.MatchStatSettings.TotalResets);

							if (!Player.Profile.GetCurrentLevelStatus().IsCleared())
							{
								Player.Stats.Increment(settings.MatchModeSettings.MatchStatSettings.TotalResetseBeforeSolving);
							}
						}

                        MessageQueue.MarkAsFinished(SimulationMessageType.ResetPuzzle);

                        ResetStatsDueToResetPuzzle();
                        Clear(true);
                        var deathsInRound = Player.Stats.Get(StatType.DeathsInRound);
                        // The respawn delay scales with deaths and rubber banding; for example, a
                        // base of 1.5 seconds under DelayBeforeResetMedium gives 6 seconds.
                        timeTillRespawn = CurrentSettings.TimeForRespawn(deathsInRound) * RubberBandToDelay();

                        RaiseStartingRespawn();

                        resetCooldown = Player.PlayerType == PlayerType.Local ? settings.SimulationSettings.ResetCooldownTime : 0f;

                        settings.BlockSettings.FallTime = 0.1f;

                        if (IsPuzzleMode)
                        {
                            soundPlayer.Play(SoundEffect.RestartDueToPlayer);
                        }
                    }

                    return true;
                }

                // Otherwise a reset can discard the current triplet. If the triplet has real
                // blocks, bad-move blocking may refuse while a triplet is still possible, counting
                // a dud and showing rate-limited colour hints. Otherwise the blocks are destroyed,
                // a new pattern starts, and OnPatternBroken applies the mismatch penalty. A
                // pattern made only of virtual blocks is dropped without penalty.
                if (settings.MatchModeSettings.CanPressResetToDiscardTriplet)
                {
                    var nonVirtualBlockCount = pattern.GetNonVirtualBlockCount();
                    if (nonVirtualBlockCount > 0)
                    {
                        if (ShouldBlockNextBadMove() && CanStartOrCompleteTriplet(pattern.GetRepresentativeBlockTypeCollisionMask(), -1))
                        {
                            if (!testingOnly)
                            {
                                numberOfConcurrentDuds++;

                                if (timeSinceLastColorIdentifierParticleAdd >= settings.SimulationSettings.MinimumTimeBetweenColorIdentifierParticles)
                                {
                                    AddColorIdentifierParticlesEverywherePossible();
                                }
                            }

                            // We did not reset the pattern.
                            return false;
                        }

                        if (!testingOnly)
                        {
                            if (pattern != null)
                            {
                                foreach (var block in pattern.Pattern)
                                {
                                    block.Destroy(false);
                                }
                            }

                            pattern = new PatternMatch(board, true, Ship, SimulationStalemate, new RandomHelper());

                            soundPlayer.Play(SoundEffect.MatchError);
                            SetShipGuideColor();
                            OnPatternBroken();
                        }

                        // We have successfully reset the pattern.
                        return true;
                    }
                    else if (pattern.Pattern.Count > 0)
                    {
                        if (!testingOnly)
                        {
                            if (pattern != null)
                            {
                                foreach (var block in pattern.Pattern)
                                {
                                    block.Destroy(false);
                                }
                            }

                            pattern = new PatternMatch(board, true, Ship, SimulationStalemate, new RandomHelper());
                            SetShipGuideColor();
                            previousVirtualBlockType = null;
                        }

                        // We have successfully reset the pattern.
                        return true;
                    }
                }
            }

            // We did not reset the pattern.
            return false;
		}

		/// <summary>
		/// Only legal while Respawning; any other state throws. Update adds the queued rows after
		/// the respawn.
		/// </summary>
		public void AddPendingRow()
		{
			if (SimulationState != SimulationState.Respawning)
			{
				throw new InvalidOperationException(String.Format("Cannot add row while simulation is not respawning, state: {0} slot: {1}", SimulationState, Slot));
			}

			pendingRows++;
		}

        /// <summary>
        /// Only legal while Playing; any other state throws. A random row becomes a wildcard row
        /// with mask 255 once after a rainbow triplet sets the flag. Afterwards,
        /// BlocksReachedBottomPlayableRow is incremented once if any column holds 13 or more
        /// blocks.
        /// </summary>
        public void AddRow(BlockType? blockTypeToUseInEveryColumn, byte maskToUseForEveryBlock)
		{
			if (SimulationState != SimulationState.Playing)
			{
				throw new InvalidOperationException(String.Format("Cannot add row while simulation is not playing, state: {0} slot: {1}", SimulationState, Slot));
			}

			if (forceNextRowOfRandomBlocksToBeWildcards && !blockTypeToUseInEveryColumn.HasValue)
			{
				blockTypeToUseInEveryColumn = BlockType.Wildcard;
				maskToUseForEveryBlock = 255;

				forceNextRowOfRandomBlocksToBeWildcards = false;
			}
			board.AddRow(blockTypeToUseInEveryColumn, maskToUseForEveryBlock, false, -1, currentRubberBandType);

			for (var columnIndex = 0; columnIndex < board.Columns.Length; columnIndex++)
			{
				if (board.Columns[columnIndex].Count >= 13)
				{
                    Player.Stats.Increment(StatType.BlocksReachedBottomPlayableRow);
					break;
				}
			}
		}

        public void AddNextPuzzleSegment(bool onlyAddUntilLimit)
        {
            board.AddNextPuzzleSegment(this, onlyAddUntilLimit);
        }

		/// <summary>
		/// Stored for the next Start from WaitingToStart, which adds a bonus and rebuilds the
		/// pattern from these bytes.
		/// </summary>
		public void StartWithCheckpoint(bool isVirtual, byte firstPatternBlock, byte secondPatternBlock)
		{
			startWithBonus = true;
			startingInfo = new StartingInfo(isVirtual, firstPatternBlock, secondPatternBlock);
		}

		/// <summary>
		/// Queues a Clearing sub-state and resets the per-round counters, pattern, pending rows,
		/// reset-prompt flags, round timers and final shot, releasing the shared lock if held. The
		/// row guide goes back to RequiredNumberOfRows.
		/// </summary>
		public void Clear(bool clearForRespawn)
		{
			RowGuide.Reset(CurrentSettings.RequiredNumberOfRows);

            stateManager.Enqueue(PoolManager.GetNewClearing(board, Player, SimulationStalemate, soundPlayer, clearForRespawn));
			isClearing = true;
			UpdateTextState();
			numberOfConcurrentDuds = 0;
            blocksToShootBeforeRaisingGlassFromClearing = 0;
			ClearPatterns();
			pendingRows = 0;
			HasSuccessfullyFiredSinceLastReset = false;
			NumberOfBlocksShotSinceLastClear = 0;
			previousVirtualBlockType = null;
			shouldShowResetUIAfterDelay = false;
			showResetUIQuickly = false;
			FinalShotFired = false;
			finalShotFiredBlock = null;
			timeSinceRoundStartOrLastReset = 0f;
			timeUntilNextSpecialPortraitModeBossBattleRowAdd = 0f;

			// Remember to add "FinalShotSimulation = null;" to any place, besides here, where FinalShotFired is set to false.
			if (FinalShotSimulation == this)
			{
				FinalShotLocked = false;
				FinalShotSimulation = null;
			}
		}

		public void MarkAsLoser()
		{
			Player.Stats.Increment(StatType.LossesInSession);
		}

		public void WaitForHasData()
		{
			if (Player.PlayerType.IsHumanOrRobot())
			{
				SimulationState = SimulationState.WaitingForData;
				UpdateTextState();
			}
		}

		public void WaitForNextRound()
		{
			SimulationState = Player.PlayerType.IsHumanOrRobot() ? SimulationState.WaitingToJoin : SimulationState.WaitingForPlayer;
			UpdateTextState();
		}

		/// <summary>
		/// Acts only in WaitingForData: it runs Setup, which moves to WaitingToStart or
		/// WaitingForPlayer, updates the bubble, and starts if asked to.
		/// </summary>
		public void HasData(bool startIfWaitingForData, List<IPlayer> allPlayersInMatch)
		{
			if (SimulationState == SimulationState.WaitingForData)
			{
				Setup();
				UpdateTextState();

				if (startIfWaitingForData)
				{
					Start(allPlayersInMatch);
				}
			}
		}

		/// <summary>
		/// Sparkles the blocks of the pattern's potential continuation with offsets 0, 1, 2 and so
		/// on, flagging the last one. The blocks are remembered so InterruptHint can cancel them.
		/// </summary>
		public void OfferHint()
		{
			var potentialPatternBlocks = pattern.GetPotentialPattern();
			var sparkleOffset = 0;
			for (var i = 0; i < potentialPatternBlocks.Count; i++)
			{
				var block = potentialPatternBlocks[i];
				block.Sparkle(sparkleOffset, sparkleOffset == potentialPatternBlocks.Count - 1);
				sparklingBlocks.Add(block);
				sparkleOffset++;
			}
		}

		public void MarkAsHidden(bool isHidden)
		{
			board.MarkAsHidden(isHidden);
		}

		/// <summary>
		/// RecordNumberOfAttempts checks hasStarted, so it must run before hasStarted is cleared.
		/// An animated leave queues ShuttingDown. Otherwise the state jumps to WaitingToLeave,
		/// Defeated is raised unless the simulation was already defeated, and the simulation is
		/// marked WaitingToBeRemoved. In both cases the final shot and the lock are released.
		/// </summary>
		public void Shutdown(bool animateLeave)
		{
			RecordNumberOfAttempts();

			if (hasStarted && settings.MatchModeSettings.ModeType == ModeType.TugOfWar)
			{
                Player.Stats.TrySetMin(StatType.ShortestDecisecondsElapsedSinceFirstBlockShotInTugOfWar, (int)(timeSinceFirstBlockShotInMatch * 10f));
			}

			if (playtimeTimer >= 1)
			{
				Player.Stats.Add(CurrentSettings.MatchStatSettings.TotalPlaytime, 1);
			}

			hasStarted = false;

			if (animateLeave)
			{
                stateManager.Enqueue(new ShuttingDown(this, settings.SimulationSettings.TimeToFade, soundPlayer));
			}
			else
			{
				var oldSimulationState = SimulationState;
				SimulationState = SimulationState.WaitingToLeave;
				
				if (oldSimulationState != SimulationState.Defeated)
				{
					RaiseDefeated();
				}

				MarkAsRemoved();
			}

			FinalShotFired = false;

			// Remember to add "FinalShotSimulation = null;" to any place, besides here, where FinalShotFired is set to false.
			if (FinalShotSimulation == this)
			{
				FinalShotLocked = false;
				FinalShotSimulation = null;
			}

			finalShotFiredBlock = null;
		}

		/// <summary>
		/// Hides only once; the Hide sub-state fades the board over TimeToFade.
		/// </summary>
		public void Hide()
		{
			if (!IsHidden)
			{
				IsHidden = true;
                stateManager.Enqueue(new Hide(this, settings.SimulationSettings.TimeToFade, soundPlayer));
			}
		}

		/// <summary>
		/// Undoes a hidden or delayed entry: it re-enables particles and sourced sound and queues
		/// Entering with no delay.
		/// </summary>
		public void Show()
		{
			if (IsHidden)
			{
				IsHidden = false;
				Opacity = 1f;
				board.ParticleContainer.IsEnabled = true;
				if (soundPlayer is SourcedSoundPlayer)
				{
					(soundPlayer as SourcedSoundPlayer).IsEnabled = true;
				}

				stateManager.Enqueue(PoolManager.GetNewEntering(this, settings.BoardSettings.GroundY, 0f, soundPlayer));
			}
		}

		/// <summary>
		/// Sets the counter behind HasRecentlyPaused back to zero on every toggle, including an
		/// unpause.
		/// </summary>
		public void TogglePaused(bool isPaused)
		{
			IsPaused = isPaused;
			Player.PauseRumble(isPaused);

			if (isPaused)
			{
				if (SimulationState.Paused != SimulationState)
				{
					pastSimulationState = SimulationState;
					SimulationState = SimulationState.Paused;
				}
			}
			else
			{
				if (SimulationState == SimulationState.Paused)
				{
					SimulationState = pastSimulationState;
				}
			}

			updatesSinceLastPause = 0;
		}

		/// <summary>
		/// True until the third non-paused Update after a toggle, as the counter goes 0, 1, 2 and
		/// then 3.
		/// </summary>
		public bool HasRecentlyPaused()
		{
			return updatesSinceLastPause <= 2;
		}

		public void MarkAsRemoved()
		{
			SimulationState = SimulationState.WaitingToBeRemoved;
			IsActive = false;
		}

		/// <summary>
		/// Plays the victory sounds and, if asked, makes the ship dance. In the listed puzzle modes
		/// the dancing ship is destroyed, and Dancing and then Hide are queued, which run in that
		/// order. Puzzle wins also record the fastest time and the furthest level. A round with no
		/// mismatches and no resets in the session counts as flawless.
		/// </summary>
		public void MarkAsVictor(bool shouldDance, bool showCrown)
		{
			soundPlayer.Play(SoundEffect.Victory);
			soundPlayer.Play(Player.AvatarType.ToStinger());

			if (Ship != null)
			{
				if (shouldDance)
				{
					if (settings.MatchModeSettings.ModeType == ModeType.StandardStoryPuzzle
						|| settings.MatchModeSettings.ModeType == ModeType.PracticePuzzle
						|| settings.MatchModeSettings.ModeType == ModeType.SpecialPortraitModeBossBattle
						|| settings.MatchModeSettings.ModeType == ModeType.InfinitePuzzleStory)
					{
						Ship.Dance(Board.NumberOfColumns, Board.NumberOfRows);

						Ship.Destroy(false);

						stateManager.Enqueue(new Dancing(Ship));

                        stateManager.Enqueue(new Hide(this, settings.SimulationSettings.TimeToFade, soundPlayer));
					}
					else
					{
						Ship.Dance(Board.NumberOfColumns, Board.NumberOfRows);
					}
				}
			}

			var completedAStaticPuzzle = false;
			switch (settings.MatchModeSettings.ModeType)
			{
				case ModeType.StandardStoryPuzzle:
				case ModeType.InfinitePuzzleStory:
					completedAStaticPuzzle = true;
					break;
			}

			if (IsPuzzleMode)
			{
				Player.Stats.TrySetMin(StatType.FastestTimeToCompletePuzzleInSession, settings.RoundSettings.ElapsedTimeAsStat);

				if (completedAStaticPuzzle)
				{
					// Level ids whose value modulo 100 is 99 never update
					// FurthestStoryLevelCompleted; for example, 207 % 100 is 7 so it counts, while
					// 199 does not.
					if (
						(Player.Profile.SelectedLevelId % 100) != 99
						)
					{
						if (!settings.PuzzleSettings.IsBossBattle || !settings.GameServiceSettings.Level30IsPuzzleRace)
						{
							Player.Stats.TrySetMax(StatType.FurthestStoryLevelCompleted, Player.Profile.SelectedLevelId);
						}
					}

					// For selected level 207 completed in fewer than 45 moves, the achievement
					// completes and MinMoves28 is lowered to 44.
					if (Player.Profile.SelectedLevelId == 207 && Board.IsNumberOfMovesUnder(45))
					{
						AchievementTracker.Instance.CompleteAchievementDirect(Player.Profile, AchievementId.MinimumMovesPuzzle);
						Player.Stats.TrySetMin(StatType.MinMoves28, 44);
					}
				}
			}

			if (Player.Stats.Get(StatType.MismatchesInRound) == 0 && Player.Stats.Get(settings.MatchModeSettings.MatchStatSettings.ResetsInSession) == 0)
			{
				Player.Stats.Increment(StatType.FlawlessRoundInSession);
			}

			if (currentRubberBandType != RubberBandingType.None)
			{
				Player.Stats.Increment(StatType.WinsWithRubberBandingAddedInSession);
			}
		}

		public void RaiseDefeated()
		{
			if (Defeated != null)
			{
				Defeated(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Compares the no-move timer with the quick or long wait, depending on showResetUIQuickly.
		/// State checks are left to the caller.
		/// </summary>
		public bool ShouldDisplayResetUI()
		{
			if (showResetUIQuickly)
			{
				return timeSinceNoMoveAvailableInPuzzleMode >= settings.SimulationSettings.TimeToWaitBeforeShowingResetUIQuick;
			}

			return timeSinceNoMoveAvailableInPuzzleMode >= settings.SimulationSettings.TimeToWaitBeforeShowingResetUILong;
		}

		/// <summary>
		/// This will determine the location of the block which is closest to the bottom within a particular column.
		/// 
		/// NOTE: This used to subtract 1 from the lowest row that could be touched, but the team feels like this is just as intuitive.
		/// </summary>
		public float GetLowestRowOfColumnThatCanBeTouched(int columnIndex)
		{
			// Scans every piece for the live, active, non-pass-through, smashable and non-floating
			// block in the column with the largest Row; -1 means there is none. If that block
			// matches a coloured pattern, 2 is subtracted: blocks at rows 3 and 7 give 7, or 5
			// when the row-7 block matches.
			var lowestRow = -1f;
			IBlock lowestBlock = null;
			foreach (var piece in board.Pieces)
			{
				if (piece.PieceType == PieceType.Block && piece.IsActive && piece.IsAlive && piece.Column == columnIndex && piece.Row > lowestRow && !piece.IsPassThrough)
				{
					var block = piece as IBlock;

					if (!block.BlockType.IsFloatingBlocker() && block.BlockType.IsSmashable() && block.IsAlive)
					{
						lowestRow = piece.Row;
						lowestBlock = block;
					}
				}
			}

			if (lowestBlock != null)
			{
				if (pattern.Color.HasValue && pattern.Matches(lowestBlock))
				{
					return lowestRow - 2;
				}
			}

			return lowestRow;
		}

		/// <summary>
		/// Keeps track of a pattern until it has been collected.
		/// <see cref="Simulation.OnPatternCollected(object, EventArgs)"/> stops tracking it.
		/// </summary>
		/// <param name="patternMatch"></param>
		public void CollectPattern(PatternMatch patternMatch)
		{
			patternMatch.Collected += OnPatternCollected;
			collectingPatterns.Add(patternMatch);
		}

		/// <summary>
		/// Delegates to the board with the current pattern; callers pass -1 to ask about any
		/// column, or a column index to ask about that column alone.
		/// </summary>
		public bool CanStartOrCompleteTriplet(byte blockTypeCollisionMask, int specificColumn)
		{
			return board.CanStartOrCompleteTriplet(pattern, blockTypeCollisionMask, specificColumn);
		}

		/// <summary>
		/// This should be used if you are going to remove blocks without shooting them.
		/// </summary>
		/// <param name="columnIndex"></param>
		/// <returns>True - If <see cref="Defeated"/> was raised.</returns>
		public bool EnvokeLeanBoardOnRemovingFromColumn(int columnIndex)
		{
			// Uses throwaway locals for the mistake count (1) and the final-shot block, which
			// shadows the field, so this removal leaves mistakesRemaining and final-shot tracking
			// untouched. The pattern is still passed by reference and may be replaced.
			var remainingMistakes = 1;
			BlockType? destroyedBlock;
			destroyedBlock = null;
			IBlock finalShotFiredBlock = null;
			return board.OnRemovingFromColumn(true, this, columnIndex, ref pattern, ref destroyedBlock, ref remainingMistakes, null, ref finalShotFiredBlock);
		}

		/// <summary>
		/// <see cref="Board.NewBoard"/>
		/// </summary>
		/// <param name="repeat"></param>
		public void NewBoard(bool repeat)
		{
			// Does nothing before the first Start, or when repeat is false.
			if (!hasStarted)
			{
				return;
			}

			if (repeat)
			{
				board.NewBoard(repeat);
			}
		}

		/// <summary>
		/// This will clear all the blocks we are waiting to collect, and go back to playing normally.
		/// </summary>
		public void ResetPattern()
		{
			if (pattern != null)
			{
				ClearPatterns();
			}

            pattern = new PatternMatch(board, true, Ship, SimulationStalemate, new RandomHelper());
		}

		public void SetAttackers(params IPlayer[] attackers)
		{
		}

        /// <summary>
        /// Internal logic for returning to the overworld.
        /// 
        /// The states of the simulation will be moved around by "Versus.ReturnToOverworld"
        /// </summary>
        public void OnReturningToOverworld()
        {
            // Applies the same lives rule as a puzzle reset: leaving after shooting a block, or
            // from the boss-battle or infinite story modes, reports a used reset when the lives
            // manager asks for it.
            if (NumberOfBlocksShotSinceLastClear > 0 || ModeType == ModeType.SpecialPortraitModeBossBattle || ModeType == ModeType.InfinitePuzzleStory)
            {
                if (Player.Profile.LivesManager.ShouldCallOnResetUsed(Player.Profile))
                {
                    Player.Profile.LivesManager.OnResetUsed(Player.Profile.PlayerId, Player.Profile.SelectedLevelId);
                }
            }
        }

		#endregion

		#region Private

		private void DropMarathonGlass()
		{
			RowGuide.PushDown();
		}

		/// <summary>
		/// Pushes the row guide up, adds three fireworks to the shared Versus counter, and records
		/// glass stats, with an extra stat while no mismatch has happened.
		/// </summary>
		private void RaiseMarathonGlass()
		{
			Versus.FireworksToLaunch += 3;

			RowGuide.PushUp();
			helpManager.HasRaisedMarathonGlass();

			if (!HasMadeMismatch)
			{
				Player.Stats.Increment(StatType.MarathonGlassRaisedBeforeMismatch);
			}

			Player.Stats.Increment(StatType.MarathonGlassRaised, StatType.TotalMarathonGlassRaised);
		}

		/// <summary>
		/// This determines whether to skip ignoring a shot for being too close to another shooting action, as a result of a block being in the column the simulation will be targeting.
		/// </summary>
		private bool ShouldSilentShotIgnoreBeSkippedAsAResultOfBlockRow(int columnIndex)
		{
			// Returns true, letting the quick shot through, only when this column's target row is
			// beyond MaximumRowToSilentIgnoreShot, no other column's target row is larger, and,
			// when the pattern has real blocks, no other column at the same row can continue the
			// triplet. A threshold above NumberOfRows turns the exemption off. For example, with
			// threshold 8, a target at row 10 here and row 9 elsewhere is exempt.
			if (settings.MatchModeSettings.MaximumRowToSilentIgnoreShot > board.NumberOfRows)
			{
				return false;
			}

			var targetedBlockForColumn = pattern.GetTargetedBlock(columnIndex);
			if (targetedBlockForColumn != null && targetedBlockForColumn.Row > settings.MatchModeSettings.MaximumRowToSilentIgnoreShot)
			{
				for (var i = 0; i < board.Columns.Length; i++)
				{
					if (i != columnIndex)
					{
						var targetedBlockForOtherColumn = pattern.GetTargetedBlock(i);
						if (targetedBlockForOtherColumn != null && targetedBlockForOtherColumn.Row > targetedBlockForColumn.Row)
						{
							return false;
						}
					}
				}

                if (pattern.GetNonVirtualBlockCount() > 0)
                {
                    for (var i = 0; i < board.Columns.Length; i++)
                    {
                        if (i != columnIndex)
                        {
                            var targetedBlock = pattern.GetTargetedBlock(i);
                            if (targetedBlock != null && targetedBlock.Row == targetedBlockForColumn.Row)
                            {
                                if (CanStartOrCompleteTriplet(255, i))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
                
				return true;
			}

			return false;
		}

		/// <summary>
		/// This version of bad move detail makes a decision depending on the color of the colors remaining on the board.
		/// For instance, if there are only colored blocks of matching color on the board, and the simulation is trying to
		/// shoot a color that doesn't match this number, we will determine that we don't want to block it.
		/// </summary>
		/// <param name="lazyCache">We don't want to repeatedly calculate unless </param>
		/// <returns></returns>
		private bool ShouldBlockShotAttemptAtColumn(int columnIndex, ref bool? lazyCache)
		{
			// The first answer is stored in lazyCache and reused. The shot is allowed when its
			// target matches a standard-colour pattern, collides with the remembered virtual type
			// while the pattern has no real blocks, or is a blocker. Otherwise it is blocked only
			// when a block has been shot since the reset, or hasUnity holds, and this column
			// cannot start or complete the triplet while some other column can.
			if (lazyCache.HasValue)
			{
				return lazyCache.Value;
			}

			// The conditional code below is to ensure that if the player would be attempting to fire at a block of the wrong color, it doesn't count as a bad move to them.
			var block = pattern.GetTargetedBlock(columnIndex);
			if (block != null)
			{
				if (pattern.Color.HasValue)
				{
					if (pattern.Color.Value.IsStandardColor() && pattern.Matches(block))
					{
						lazyCache = false;
						return false;
					}
				}
				if (previousVirtualBlockType.HasValue && pattern.GetNonVirtualBlockCount() == 0 && BlockTypeCollisionMaskHelper.CollidesWith(block.BlockTypeCollisionMask, previousVirtualBlockType.Value))
				{
					lazyCache = false;
					return false;
				}

				if (block.BlockType.IsBlocker())
				{
					lazyCache = false;
					return false;
				}
			}

			// A pattern that begins with a virtual block is treated as any colour, hence mask 255.
			var patternColorMask = DoesPatternBeginWithVirtualBlock ? (byte)255 : pattern.GetRepresentativeBlockTypeCollisionMask();

			// hasUnity holds for StandardStoryPuzzle with PuzzleId 0 to 9, where blocking applies
			// even before the first block is destroyed.
			var hasUnity = CurrentSettings.ModeType == ModeType.StandardStoryPuzzle && PuzzleId >= 0 && PuzzleId < 10;

			if ((hasShotBlockSinceLastReset || hasUnity) && !CanStartOrCompleteTriplet(patternColorMask, columnIndex) && CanStartOrCompleteTriplet(patternColorMask, -1))
			{
				lazyCache = true;
				return true;
			}

			lazyCache = false;
			return false;
		}

		private void OnRowAdded(object sender, RowAddedEventArgs e)
		{
			// Fix an edge case for positioning the last row occupancy indicator
			Ship.RecalculateTargetedBlock();

			IsLastRowOccupied = e.IsLastRowOccupied;
		}

		/// <summary>
		/// Clears the brain for the new segment, when a brain exists, before passing the event on.
		/// </summary>
		private void OnBoardPuzzleSegmentRemoved(object sender, EventArgs e)
		{
			if (Player.Brain != null)
			{
				Player.Brain.Clear(PlayerClearReason.SegmentCleared);
			}

			if (PuzzleSegmentRemoved != null)
			{
				PuzzleSegmentRemoved(this, e);
			}
		}

		/// <summary>
		/// The mismatch penalty, applied only while Playing: the marathon glass drops,
		/// HasMadeMismatch is set, FallTime becomes 0.1, a random row is added, and the board
		/// shakes before PatternBroken is raised.
		/// </summary>
		private void OnPatternBroken()
		{
            if (SimulationState == SimulationState.Playing)
			{
				DropMarathonGlass();

				HasMadeMismatch = true;

				var unused = settings.MatchModeSettings.HeartbeatAccelerationTime;
				settings.BlockSettings.FallTime = 0.1f;

				AddRow(null, 255);

				board.Shake(1f);

				if (PatternBroken != null)
				{
					PatternBroken(this, new EventArgs());
				}
            }
		}

        /// <summary>
        /// The death is counted first, so DeathsInRound includes it. A full board plays its sound
        /// and, in the boss-battle and infinite story modes, uses a reset from the lives manager.
        /// After Stop(GameLost), a player with lives left is cleared and respawns after a delay;
        /// NumberOfLives -1 means unlimited. With 3 lives, death 2 respawns and death 3 stays
        /// Defeated. Defeated is raised in both cases.
        /// </summary>
        private void OnSimulationDefeated()
        {
			Player.Stats.Increment(StatType.DeathsInRound, StatType.DeathsInSession);
			Player.Stats.TrySetMax(StatType.LongestTimeToBeDefeated, settings.RoundSettings.ElapsedTimeAsStat);

			if (board.IsFull)
			{
				soundPlayer.Play(SoundEffect.BoardFullFailed);
				if (ModeType == ModeType.SpecialPortraitModeBossBattle || ModeType == ModeType.InfinitePuzzleStory)
				{
					Player.Profile.LivesManager.OnResetUsed(Player.Profile.PlayerId, Player.Profile.SelectedLevelId);
				}
			}
			else
			{
				soundPlayer.Play(SoundEffect.BoardPuzzleFailed);
			}

            RemoveShip();
            
            Stop(RestartReason.GameLost);
            numberOfConcurrentDuds = 0;
            var numberOfLives = CurrentSettings.NumberOfLives;

            if (numberOfLives == -1 || Player.Stats.Get(StatType.DeathsInRound) < numberOfLives)
            {
				SimulationState = SimulationState.Respawning;

				SetAttackers();
                Clear(true);

                var deathsInRound = Player.Stats.Get(StatType.DeathsInRound);
                if (Defeated != null)
                {
                    Defeated(this, EventArgs.Empty);
                }

				if (settings.MatchModeSettings.ModeType == ModeType.Marathon)
				{
					// Marathon re-evaluates rubber banding on each death, so the delay below uses
					// the current lead.
					SetRubberBanding();
                }

                timeTillRespawn = CurrentSettings.TimeForRespawn(deathsInRound) * RubberBandToDelay();

                RaiseStartingRespawn();
            }
            else
            {
                SimulationState = SimulationState.Defeated;

                if (Defeated != null)
                {
                    Defeated(this, EventArgs.Empty);
                }
            }
        }

		/// <summary>
		/// Multiplier on the respawn time: 2, 4 or 6 for the delay handicaps, and 1 for every other
		/// type, including the extra-block ones.
		/// </summary>
		private float RubberBandToDelay()
		{
			switch (currentRubberBandType)
			{
				case RubberBandingType.DelayBeforeResetSmall:
					return 2f;
				case RubberBandingType.DelayBeforeResetMedium:
					return 4f;
				case RubberBandingType.DelayBeforeResetBig:
					return 6f;
				default:
					return 1f;
			}
		}

        /// <summary>
        /// Use this to determine if the AI be given a note to teach 
        /// the player about the fire rule "shots have to connect to
        /// three standard color blocks in order to count as a score."
        /// </summary>
        /// <param name="column">Any valid column index</param>
        /// <returns>
        /// True:
        /// This is not an online session and the player is not a robot.
        /// This instance has not already shown the note to the player.
        /// And, the pattern has not begun.
        /// And, we have a target block that can be destroyed once shot
        /// And, the target block is a standard colored block
        /// And, the target block is the same color as the last match
        /// And, the targeted column cannot start or complete a triplet
        /// And, there is another column that would make a valid triplet possible, if it were fired
        /// 
        /// False:
        /// Any of the condition described above is not met.
        /// </returns>
		private bool ShouldTeachPlayerAboutExactlyThreeBlockRule(int column)
		{
			if (settings.MatchPlayerSettings.OnlineSession)
			{
				return false;
			}

            if (Player.IsRobot)
            {
                return false;
            }

			if (Player.HasShownMatchExactlyThreeNote)
			{
				return false;
			}

            if (pattern.CurrentBlocksShotInSequence != 0)
            {
                return false;
            }

            var block = pattern.GetTargetedBlock(column);
            if (block == null)
            {
                return false;
            }

            if (!block.CanBeDestroyed)
            {
                return false;
            }

            if (!block.BlockType.IsStandardColor())
            {
                return false;
            }

            if (board.PreviousTripletColor != block.BlockType)
            {
                return false;
            }

            if (CanStartOrCompleteTriplet(255, column))
            {
                return false;
            }

			for (var i = 0; i < board.Columns.Length; i++)
			{
				if (i != column)
				{
					if (CanStartOrCompleteTriplet(255, i))
					{
						// Help is told only when the note is due, just before true is returned.
						helpManager.HasAttemptedToConnectFour();
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// This determines if the bad move logic should be used.
		/// </summary>
		private bool ShouldBlockNextBadMove()
		{
			// For example, with a limit of 2, the first two blocked bad shots become duds and the
			// third is fired for real; a real shot sets the count back to zero.
			return CurrentSettings.MatchLimitSetting.BlockBadMoves && numberOfConcurrentDuds < CurrentSettings.BadBlockHitsBeforeResultingInFailure;
		}

		/// <summary>
		/// Ends a travelling missile the same way LaunchMissile ends instant hits, then refreshes
		/// the guide colour.
		/// </summary>
		private void OnMissileRemoved(object sender, MissileRemovedEventArgs e)
		{
			ExecuteMissileRemovedLogic(e.Missile is Dud, e.Missile.BoardPieceDestroyed, e.DestroyedBoardPiece, e.Missile.HitObstacle);
			SetShipGuideColor();
		}

		/// <summary>
		/// Once the pattern holds two blocks, the double-shot secondary guide uses mask 255;
		/// otherwise it uses the same mask as the primary guide.
		/// </summary>
		private void SetShipGuideColor()
		{
			Ship.ShipGuide.GuideColorMask = pattern.GetRepresentativeBlockTypeCollisionMask();

			if (pattern.Pattern.Count == 2)
			{
				Ship.ShipGuide.DoubleShotSecondaryGuideColorMask = 255;
			}
			else
			{
				Ship.ShipGuide.DoubleShotSecondaryGuideColorMask = pattern.GetRepresentativeBlockTypeCollisionMask();
			}
		}

		/// <summary>
		/// Does nothing without a target, ship or pattern. Full-speed shots resolve at once: a
		/// misfire runs the removal logic immediately, while a real shot goes through the board,
		/// which either hands a final shot to the ship or destroys or stutters the target on the
		/// spot. Slower shots are animated by the ship. Afterwards the reset-prompt flag is
		/// recomputed.
		/// </summary>
		private void LaunchMissile(bool fireAtFullSpeed, IBlock targetedBlock, bool isMisfire, bool isFinalLosingShot)
		{
			if (targetedBlock == null)
			{
				return;
			}

			if (Ship == null)
			{
				return;
			}

			if (pattern == null)
			{
				return;
			}

			if (fireAtFullSpeed)
			{
				if (Player.Stats != null)
				{
					Player.Stats.Increment(StatType.MissilesFiredInSession, StatType.MissilesFired);
				}

				Ship.AnimationState = CharacterAnimationState.JustShot;
				if (isMisfire)
				{
                    // NOTE: For fire-fly and network collision detection issues
					// it is often times better to trigger the removed logic, rather
					// than let the missile travel and it is destroyed
					ExecuteMissileRemovedLogic(isMisfire, targetedBlock, false, targetedBlock.BlockType.IsBlocker());
				}
				else
				{
					IBlock blockUsedToTestFinalShot;
					blockUsedToTestFinalShot = null;

					// This line of code calls methods inside it which may use pattern which then resets pattern to null.
					board.OnRemovingFromColumn(false, this, Ship.Column, ref pattern, ref previousVirtualBlockType, ref mistakesRemaining, null, ref blockUsedToTestFinalShot);
					// With no smashable blocks left and slowdown enabled, this becomes the final
					// shot: the ship animates it and, if the shared lock is free, this simulation
					// takes it. FinalShotFired stays set until Update sees the recorded block
					// gone.
					if (settings.MatchModeSettings.ShouldWinningShotSlowDownGame && !board.HasSmashableBlockInColumns())
					{
						// This will delay the AI and this player from finishing their rounds until both targeted blocks have finished colliding.
						if (!FinalShotLocked && settings.MatchModeSettings.MatchLimitSetting.SlowDownFinalShot)
						{
							FinalShotFired = true;
							finalShotFiredBlock = blockUsedToTestFinalShot;
							Ship.HasFiredFinalShot = true;
							if (FinalShotSimulation == null)
							{
								FinalShotLocked = true;
								FinalShotSimulation = this;
							}
						}

						Ship.FireWeapon(targetedBlock, FinalShotFired, isFinalLosingShot);
						Ship.HideGuide = true;
					}
					else
					{
						if (targetedBlock != null)
						{
							if (targetedBlock.CanBeDestroyed)
							{
								targetedBlock.Destroy(true);
							}
							else if (targetedBlock.BlockType.IsBlocker())
							{
								targetedBlock.Stutter();
							}
						}

						soundPlayer.Play(Ship.FireSound);

                        // A screenshot is requested when the counter is 0, 3, 6 and so on, so for
                        // one in three instant hits.
                        if (screenshotCounter % 3 == 0)
                        {
                            recordingRepository.TakeScreenshot(0.05f);
                        }
                        screenshotCounter++;

						ExecuteMissileRemovedLogic(isMisfire, targetedBlock, targetedBlock != null && targetedBlock.CanBeDestroyed, targetedBlock != null && targetedBlock.BlockType.IsBlocker());
						SetShipGuideColor();
					}
				}
			}
			else
			{
				if (isMisfire)
				{
					Ship.MisfireWeapon(pattern.GetTargetedBlock(Ship.Column));
				}
				else
				{
					IBlock blockUsedToTestFinalShot;
					blockUsedToTestFinalShot = null;

					// This line of code calls methods inside it which may use pattern which then resets pattern to null.
					board.OnRemovingFromColumn(false, this, Ship.Column, ref pattern, ref previousVirtualBlockType, ref mistakesRemaining, null, ref blockUsedToTestFinalShot);
					// In multiplayer a losing shot never counts as final; in single player it can,
					// as can any shot that leaves no smashable block.
					var isFinalFiredShot = settings.MatchModeSettings.MatchPlayerSettings.IsMultiplayer ? false : isFinalLosingShot;

					if (isFinalFiredShot || !board.HasSmashableBlockInColumns())
					{
						if (!FinalShotLocked && settings.MatchModeSettings.ShouldWinningShotSlowDownGame && settings.MatchModeSettings.MatchLimitSetting.SlowDownFinalShot)
						{
							FinalShotFired = true;
							finalShotFiredBlock = blockUsedToTestFinalShot;
							Ship.HasFiredFinalShot = true;
							if (FinalShotSimulation == null)
							{
								FinalShotLocked = true;
								FinalShotSimulation = this;
							}

							Ship.HideGuide = true;
						}
					}
					
					Ship.FireWeapon(targetedBlock, FinalShotFired, isFinalLosingShot);
				}
			}

			shouldShowResetUIAfterDelay = ShouldShowResetUIAfterDelay();
		}

		/// <summary>
		/// Per-round display reset shared by Start and Restart: the mismatch flag, the
		/// centre-column flag, the display stats and the wildcard-row flag are reset, then the
		/// moves display is applied again.
		/// </summary>
		private void OnStartOrRestart(List<IPlayer> allPlayersInMatch)
		{
			HasMadeMismatch = false;
			hasRemovedFromCenterColumn = false;
			ActiveDisplayStat = CurrentSettings.DisplayStat;
			AdditionalStatText = null;
			forceNextRowOfRandomBlocksToBeWildcards = false;

			SetAdditionalDisplayBasedOnHorizontalMovementsInRound(allPlayersInMatch);
		}

		private void SetHorizontalMovementsInRound(List<IPlayer> allPlayersInMatch)
		{
			Player.Stats.Set(StatType.HorizontalMovementsInRound, board.HorizontalMovements);
			SetAdditionalDisplayBasedOnHorizontalMovementsInRound(allPlayersInMatch);
		}

		/// <summary>
		/// Challenge lookup whose negative result callers treat as no countdown. The fourth
		/// argument reports whether the player mismatched this round or reset this session.
		/// </summary>
		private int GetCountdownTimerEnhancerValue(List<IPlayer> allPlayersInMatch)
		{
			return Player.Challenges.GetGameplayEnhancerValue(ChallengeGameplayEnhancerType.CountdownTimer,
            												  CurrentSettings.ModeType,
            												  Player.Profile.SelectedLevelId,
            												  HasMadeMismatch || Player.Stats.Get(settings.MatchModeSettings.MatchStatSettings.ResetsInSession) > 0,
            												  settings.MatchModeSettings.MatchLimitSetting.IsRubberBandingEnabled,
            												  ConfigurationModifierSettings, 
															  Player,
															  allPlayersInMatch);
		}

		private int GetHorizontalMovesEnhancerValue(List<IPlayer> allPlayersInMatch)
		{
			// On platforms that support achievements, level 207 in StandardStoryPuzzle always gets
			// 44; every other case asks the challenges.
			if (settings.GameServiceSettings.SupportsAchievements
				&& CurrentSettings.ModeType == ModeType.StandardStoryPuzzle
				&& Player.Profile.SelectedLevelId == 207)
			{
				return 44;
			}
			
			return Player.Challenges.GetGameplayEnhancerValue(ChallengeGameplayEnhancerType.HorizontalMovesCounter,
						  													  CurrentSettings.ModeType,
						  													  Player.Profile.SelectedLevelId,
						  													  HasMadeMismatch || Player.Stats.Get(settings.MatchModeSettings.MatchStatSettings.ResetsInSession) > 0,
						  													  settings.MatchModeSettings.MatchLimitSetting.IsRubberBandingEnabled,
						  													  ConfigurationModifierSettings,
							   												  Player,
																			  allPlayersInMatch);
		}

		private void SetAdditionalDisplayBasedOnHorizontalMovementsInRound(List<IPlayer> allPlayersInMatch)
		{
			// Ignore horizontal moves if we our challenges are forcing us to see the timer in the primary stats spot.
			if (GetHorizontalMovesEnhancerValue(allPlayersInMatch) >= 0 && GetCountdownTimerEnhancerValue(allPlayersInMatch) < 0)
			{
				// If a different stat is already displayed, moves are shown as extra text; if no
				// stat is displayed, moves become the display stat.
				if (ActiveDisplayStat.HasValue)
				{
					if (ActiveDisplayStat != StatType.HorizontalMovementsInRound)
					{
						AdditionalStatText = new ContentString(StringId.HorizontalMovementsScoreType, Player.Stats.Get(StatType.HorizontalMovementsInRound).ToString());
					}
				}
				else
				{
					ActiveDisplayStat = StatType.HorizontalMovementsInRound;
				}
			}
		}

		/// <summary>
		/// Resets the rate-limit timer, then marks the target of each column that can continue the
		/// triplet with a colour particle and a label.
		/// </summary>
		private void AddColorIdentifierParticlesEverywherePossible()
		{
			timeSinceLastColorIdentifierParticleAdd = 0f;

			for (var i = 0; i < board.Columns.Length; i++)
			{
				if (CanStartOrCompleteTriplet(pattern.GetRepresentativeBlockTypeCollisionMask(), i))
				{
					var block = pattern.GetTargetedBlock(i);

					StringId stringId;
					byte patternColorMask;
					// A wildcard that collides with exactly one colour takes the pattern's colour
					// and name when the pattern has one; otherwise it is labelled Wildcard with
					// its own mask. A normal block uses its own name, and mask 255 once the
					// pattern has two blocks.
					if (block.BlockType == BlockType.Wildcard)
					{
						if (BlockTypeCollisionMaskHelper.CollidesWithExactlyOneColor(block.BlockTypeCollisionMask))
						{
							if (pattern.Color.HasValue)
							{
								stringId = pattern.Color.Value.ToStringId();
								patternColorMask = pattern.GetRepresentativeBlockTypeCollisionMask();
							}
							else
							{
								stringId = StringId.Wildcard;
								patternColorMask = block.BlockTypeCollisionMask;
							}
						}
						else
						{
							stringId = StringId.Wildcard;
							patternColorMask = block.BlockTypeCollisionMask;
						}
					}
					else
					{
						if (pattern.Pattern.Count == 2)
						{
							patternColorMask = 255;
						}
						else
						{
							patternColorMask = block.BlockTypeCollisionMask;
						}
						
						stringId = block.BlockType.ToStringId();
					}

					// Don't show extra words for blocks at the top of the board.
					if (block.Y > 10f)
					{
						stringId = StringId.Empty;
					}

					board.ParticleContainer.AddColorIdentifierParticle(patternColorMask, block.X, block.Y, stringId);
				}
			}
		}

		/// <summary>
		/// Shared end of every shot. A dud shows a broken-pattern particle, rate-limited colour
		/// hints when the pattern has a colour or the mode guards the first block, error sounds and
		/// a rumble. A real shot that hit an obstacle shakes the board. A destroyed piece queues a
		/// stalemate check and, for blocks, runs OnBlockDestroyed.
		/// </summary>
		private void ExecuteMissileRemovedLogic(bool missileIsDud, IBoardPiece boardPieceDestroyed, bool successfullyDestroyedABoardPiece, bool hitObstacle)
		{
			if (missileIsDud)
			{
				board.ParticleContainer.AddPatternBrokenParticle(boardPieceDestroyed.X, boardPieceDestroyed.Y, 0);
				var colorAdditionActivated = false;
				if (pattern.Color.HasValue || settings.MatchModeSettings.ShouldShotGuardFirstBlockInTriplet)
				{
					if (timeSinceLastColorIdentifierParticleAdd >= settings.SimulationSettings.MinimumTimeBetweenColorIdentifierParticles)
					{
						colorAdditionActivated = true;
						AddColorIdentifierParticlesEverywherePossible();
					}
				}

				soundPlayer.Play(colorAdditionActivated ? SoundEffect.MatchErrorColorAddition : SoundEffect.MatchError);

				if (IsPuzzleMode)
				{
					soundPlayer.Play(SoundEffect.RestartDueToMistmach);
				}

				Player.Rumble(RumbleLevel.WhoaNelly, 0.4f);
			}
			else
			{
				if (!successfullyDestroyedABoardPiece)
				{
					if (hitObstacle)
					{
						board.Shake(0.1f);
						soundPlayer.Play(SoundEffect.MissileBlocked);
					}
				}
				else
				{
					SimulationStalemate.QueueStalemateCheck();

					if (boardPieceDestroyed.PieceType == PieceType.Block)
					{
						OnBlockDestroyed((IBlock)boardPieceDestroyed);
					}
				}
			}
		}

		private void OnShotBlockerRemoved(object sender, EventArgs e)
		{
			// If you are updating this you probably need to update OnBlockDestroyed too.
			soundPlayer.Play(SoundEffect.ShotBlockerRemoved);
		}

		/// <summary>
		/// Bookkeeping for a destroyed block, in order: counters and stats, achievements, modifier
		/// best scores, row-guide rows, hint interruption, bonus blocks, marathon glass, then
		/// sound, particles and the triplet or mismatch outcome, and finally a board refresh and
		/// PuzzleBonus.
		/// </summary>
		private void OnBlockDestroyed(IBlock destroyedBlock)
		{
			// Fix an edge case for positioning the last row occupancy indicator
			Ship.RecalculateTargetedBlock();

			hasShotBlockSinceLastReset = true;

			if (!destroyedBlock.BlockType.IsBlocker())
			{
				if (MessageQueue.Contains(SimulationMessageType.InfinipuzzleSegment))
				{
					MessageQueue.MarkAsFinished(SimulationMessageType.InfinipuzzleSegment);
				}
			}

			// This needs to occur before the block removed sound is played.
			if (!destroyedBlock.BlockType.IsBlocker())
			{
				NumberOfBlocksShotSinceLastClear++;
                board.OnBlockShot(this, destroyedBlock);
			}

			if (!hasRemovedFromCenterColumn)
			{
				Player.Stats.Increment(StatType.BlocksRemovedBeforeRemovingFromCenter);
			}

			if (!HasMadeMismatch)
			{
				Player.Stats.Increment(settings.MatchModeSettings.MatchStatSettings.ScoreBeforeMismatch);
			}

			Player.Stats.Increment(settings.MatchModeSettings.MatchStatSettings.BlockSmashed,
								   StatType.BlocksInRound,
								   StatType.BlocksSmashedInSession,
								   settings.MatchModeSettings.MatchStatSettings.ScoreInRound);

			switch (settings.MatchModeSettings.ModeType)
			{
				case ModeType.Heartbeat:
					// These checks use exact equality, so each fires only on the block that brings
					// the stat to exactly that value.
					if (Player.Stats.Get(StatType.HeartbeatScoreInRound) == 333)
					{
						AchievementTracker.Instance.CompleteAchievementDirect(Player.Profile, AchievementId.Heartbeat333);
					}
					break;
				case ModeType.Marathon:
					if (Player.Stats.Get(StatType.MarathonScoreInRound) == 1234)
					{
						AchievementTracker.Instance.CompleteAchievementDirect(Player.Profile, AchievementId.Marathon1234);
					}
					break;
				case ModeType.InfinitePuzzle:
					if (Player.Stats.Get(StatType.InfinipuzzleScoreInRound) == 500)
					{
						AchievementTracker.Instance.CompleteAchievementDirect(Player.Profile, AchievementId.Infinipuzzle500);
					}

					if (ConfigurationModifierSettings.HasAnyModifierEnabled() && Player.Stats.Get(StatType.InfinipuzzleScoreInRound) == 333)
					{
						AchievementTracker.Instance.CompleteAchievementDirect(Player.Profile, AchievementId.InfinipuzzleModifier333);
					}
					break;
			}

			// Track the best round for each modifier
            var modifiers = new ConfigurationModifier[] { ConfigurationModifier.None, ConfigurationModifier.ColumnFlip, ConfigurationModifier.DoubleShot, ConfigurationModifier.FloatingBlockers, ConfigurationModifier.NoRepeatedColumns3, ConfigurationModifier.RepeatedColorLock, ConfigurationModifier.RowShift, ConfigurationModifier.SecondShotPassThrough, ConfigurationModifier.ShotBlockers, ConfigurationModifier.Sprouts, ConfigurationModifier.StaggeredBlockLock, ConfigurationModifier.Wildcards  };
            var stats = new StatType[] { StatType.BestInfinipuzzleRoundUsingNoModifier, StatType.BestInfinipuzzleRoundUsingColumnFlip, StatType.BestInfinipuzzleRoundUsingDoubleShot, StatType.BestInfinipuzzleRoundUsingFloatingBlockers, StatType.BestInfinipuzzleRoundUsingNoRepeatedColumns3, StatType.BestInfinipuzzleRoundUsingRepeatedColorLock, StatType.BestInfinipuzzleRoundUsingRowShift, StatType.BestInfinipuzzleRoundUsingSecondShotPassThrough, StatType.BestInfinipuzzleRoundUsingShotBlockers, StatType.BestInfinipuzzleRoundUsingSprouts, StatType.BestInfinipuzzleRoundUsingStaggeredBlockLock, StatType.BestInfinipuzzleRoundUsingWildcards };
			var currentScore = Player.Stats.Get(settings.MatchModeSettings.MatchStatSettings.ScoreInRound);
			// The two arrays are paired by index, 12 entries each, so a modifier and its
			// best-round stat must sit at the same position. Only InfinitePuzzle with that
			// modifier enabled records anything.
			for (var i = 0; i < modifiers.Length; i++)
			{
				var modifier = modifiers[i];
				var stat = stats[i];
                TrySetMaxModifierStat(Player, modifier, stat, ModeType.InfinitePuzzle, currentScore);
			}

			if (destroyedBlock.BlockType == BlockType.Wildcard)
			{
				Player.Stats.Increment(settings.MatchModeSettings.MatchStatSettings.WildcardSmashed);

				if (settings.MatchModeSettings.ModeType == ModeType.Heartbeat)
				{
					if (Player.Stats.Get(settings.MatchModeSettings.MatchStatSettings.TripletMissed) == 0)
					{
						Player.Stats.Increment(StatType.HeartbeatWildcardSmashedWithoutMistake);
					}
				}
			}

			// The row guide can require a new row because of the destroyed block's row.
			if (RowGuide.ShouldAddRow(destroyedBlock.Row))
			{
				AddRow(null, 255);
			}

			// Destroying a block that does not collide with the last sparkled hint block cancels
			// the hint.
			if (sparklingBlocks.Count > 0 && !BlockTypeCollisionMaskHelper.CollidesWith(sparklingBlocks[sparklingBlocks.Count - 1].BlockTypeCollisionMask, destroyedBlock))
			{
				InterruptHint();
			}

			// Add Bonus Blocks
			var addedBonusBlocks = false;
			// Bonus blocks follow any non-mismatch removal while no column holds more than
			// MaximumRowsInColumnsForBoardClearedBonus blocks, and this counts as a board clear.
			if (settings.MatchModeSettings.AwardBonusBlocksWhenCleared)
			{
				if (destroyedBlock.RemovalInformation.RemovalType != BlockRemovalType.Mismatch)
				{
					var columnsAreCoveringMaximumRows = false;
					for (var column = 0; column < board.Columns.Length; column++)
					{
						if (board.Columns[column].Count > settings.MatchModeSettings.MaximumRowsInColumnsForBoardClearedBonus)
						{
							columnsAreCoveringMaximumRows = true;
							break;
						}
					}

					if (!columnsAreCoveringMaximumRows)
					{
						settings.BlockSettings.FallTime = 0.1f;
						board.AddBonus(3, 255, 2, settings.PuzzleSettings);
						addedBonusBlocks = true;

						if (!HasMadeMismatch)
						{
							Player.Stats.Increment(settings.MatchModeSettings.MatchStatSettings.AllBlocksClearedBeforeMismatch);
						}

						Player.Stats.Increment(StatType.BoardEmptiedInSession, settings.MatchModeSettings.MatchStatSettings.AllBlocksCleared, settings.MatchModeSettings.MatchStatSettings.TotalAllBlocksCleared);

						switch (settings.MatchModeSettings.ModeType)
						{
							case ModeType.Marathon:
								AchievementTracker.Instance.CompleteAchievementDirect(Player.Profile, AchievementId.MarathonClearBoard);
								break;
							case ModeType.Heartbeat:
								AchievementTracker.Instance.CompleteAchievementDirect(Player.Profile, AchievementId.HeartbeatClearBoard);
								break;
						}
					}
				}
			}

			// Add Marathon Glass if applicable
			if (RowGuide.IsVisible && blocksToShootBeforeRaisingGlassFromClearing <= 0)
			{
                // The board counts as cleared when no live block sits in a row above 0 outside the
                // guide's rows, ignoring shot blockers. A non-mismatch clear raises the glass when
                // the guide would add row 1; otherwise it counts a board clear and adds five bonus
                // blocks with a four-colour wildcard mask.
                var boardHasNonBlockerBlocks = false;
                foreach (var piece in board.Pieces)
                {
                    if (piece.PieceType == PieceType.Block && piece.IsActive && piece.IsAlive && piece.Row > 0 && !RowGuide.ShouldAddRow(piece.Row) && ((piece as IBlock).BlockType != BlockType.ShotBlocker))
                    {
                        boardHasNonBlockerBlocks = true;
                        break;
                    }
                }

                if (!boardHasNonBlockerBlocks)
                {
					if (destroyedBlock.RemovalInformation.RemovalType != BlockRemovalType.Mismatch)
					{
						if (RowGuide.ShouldAddRow(1))
						{
                            RaiseMarathonGlass();
						}
						else
						{
							if (!HasMadeMismatch)
							{
								Player.Stats.Increment(settings.MatchModeSettings.MatchStatSettings.AllBlocksClearedBeforeMismatch);
							}

							Player.Stats.Increment(StatType.BoardEmptiedInSession, settings.MatchModeSettings.MatchStatSettings.AllBlocksCleared, settings.MatchModeSettings.MatchStatSettings.TotalAllBlocksCleared);

							switch (settings.MatchModeSettings.ModeType)
							{
								case ModeType.Marathon:
									AchievementTracker.Instance.CompleteAchievementDirect(Player.Profile, AchievementId.MarathonClearBoard);
									break;
								case ModeType.Heartbeat:
									AchievementTracker.Instance.CompleteAchievementDirect(Player.Profile, AchievementId.HeartbeatClearBoard);
									break;
							}

							addedBonusBlocks = true;

							byte wildcardCollisionMask = (byte)(BlockTypeCollisionMaskHelper.GetCollisionMask(BlockType.Red) |
                              			                BlockTypeCollisionMaskHelper.GetCollisionMask(BlockType.Blue) |
                              			                BlockTypeCollisionMaskHelper.GetCollisionMask(BlockType.Yellow) |
                              			                BlockTypeCollisionMaskHelper.GetCollisionMask(BlockType.Green));

							board.AddBonus(5, wildcardCollisionMask, 4, settings.PuzzleSettings);
						}
					}
                    
					// Set to 2 and immediately decremented below to 1, so the next destroyed block
					// skips this check (1 to 0) and the one after checks again.
					blocksToShootBeforeRaisingGlassFromClearing = 2;
				}
			}

			blocksToShootBeforeRaisingGlassFromClearing--;

			// Add block particles & sound effect
			{
				// Colour blocks have their own removal sounds; floating blockers use the
				// shot-blocker sound, overriding any colour choice.
				var soundEffect = SoundEffect.BlockDestroyed;
				switch (destroyedBlock.BlockType)
				{
					case BlockType.Red:
						soundEffect = SoundEffect.RedBlockDestroyed;
						break;
					case BlockType.Yellow:
						soundEffect = SoundEffect.YellowBlockDestroyed;
						break;
					case BlockType.Blue:
						soundEffect = SoundEffect.BlueBlockDestroyed;
						break;
					case BlockType.Green:
						soundEffect = SoundEffect.GreenBlockDestroyed;
						break;
					case BlockType.Purple:
						soundEffect = SoundEffect.PurpleBlockDestroyed;
						break;
					case BlockType.Wildcard:
						soundEffect = SoundEffect.WildcardBlockDestroyed;
						break;
				}

				if (destroyedBlock.BlockType.IsFloatingBlocker())
				{
					soundEffect = SoundEffect.ShotBlockerRemoved;
				}

				soundPlayer.Play(soundEffect);

				// Add particles if pattern was a match
				if (destroyedBlock.RemovalInformation.RemovalType == BlockRemovalType.SuccessfulRemovalAndEndOfTriplet ||
					destroyedBlock.RemovalInformation.RemovalType == BlockRemovalType.SuccessfulRemovalButNotEndOfTriplet)
				{
					// Any successful removal shows its sequence number; only the end of a triplet
					// adds the completion effects.
					board.ParticleContainer.AddSequenceCountParticle(destroyedBlock.RemovalInformation.PatternColorMaskWhenRemoved, destroyedBlock.X, destroyedBlock.Y + 0.25f, destroyedBlock.ToSequenceStringId());
					if (destroyedBlock.RemovalInformation.RemovalType == BlockRemovalType.SuccessfulRemovalAndEndOfTriplet)
					{
						// A triplet whose colour mask covers more than one colour and had no bonus
						// block is a rainbow. It raises the glass when the guide is visible,
						// otherwise makes the next random row wildcards, and keeps RainbowIsActive
						// for 5 seconds.
						if (!BlockTypeCollisionMaskHelper.CollidesWithExactlyOneColor(destroyedBlock.RemovalInformation.PatternColorMaskWhenRemoved)
							&& !destroyedBlock.RemovalInformation.ContainsBonusBlock)
						{
							// Add Rainbow triggered by Wildcard combo (if we are playing Marathon Standard)
							if (RowGuide.IsVisible)
							{
								RaiseMarathonGlass();
							}
							else
							{
								forceNextRowOfRandomBlocksToBeWildcards = true;
							}
                            
							RainbowIsActive = true;
							rainbowTimer = 5f;

							Versus.WildcardFireworksToLaunch += 3;

							if (!HasMadeMismatch)
							{
								Player.Stats.Increment(settings.MatchModeSettings.MatchStatSettings.WildcardTripletsBeforeMismatch);
							}

							Player.Stats.Increment(settings.MatchModeSettings.MatchStatSettings.WildcardTriplets);
						}

						// Add Match 3 effects
						if (destroyedBlock.RemovalInformation.NumberOfConsecutiveMatchesInRoundWhenRemoved >= settings.SimulationSettings.MinNumberOfConsecutiveMatchesToCelebrate)
						{
							board.ParticleContainer.AddMatch3Particle(destroyedBlock.RemovalInformation.PatternColorMaskWhenRemoved,
										  	                          Ship.X,
										  	                          Ship.Y,
										  	                          StringId.Match3Particle,
																	  destroyedBlock.RemovalInformation.NumberOfConsecutiveMatchesInRoundWhenRemoved);
						}
                        
						// Add Match 3 Sound Effect
						board.ParticleContainer.AddPatternCompleteParticle(destroyedBlock.X + 0.25f, destroyedBlock.Y + 0.5f, 0);
						
						soundPlayer.Play(SoundEffect.MatchSuccess);

						if (SimulationState == SimulationState.Playing && PatternComplete != null)
						{
							PatternComplete(this, EventArgs.Empty);
						}

						// Every block on the board is refreshed after a completed triplet.
						for (var columnIndex = 0; columnIndex < board.Columns.Length; columnIndex++)
						{
							for (var rowIndex = 0; rowIndex < board.Columns[columnIndex].Count; rowIndex++)
							{
								board.Columns[columnIndex][rowIndex].Actualize(ActualizationType.TripletRemoved);
							}
						}
					}
				}
				else if (destroyedBlock.RemovalInformation.RemovalType == BlockRemovalType.Mismatch)
				{
					soundPlayer.Play(SoundEffect.MatchError);

					if (IsPuzzleMode)
					{
						soundPlayer.Play(SoundEffect.RestartDueToMistmach);
					}

					Player.Rumble(RumbleLevel.WhoaNelly, 0.4f);

					board.ShockWave.LaunchParticle(destroyedBlock.X, destroyedBlock.Y - 4.5f, 0f, 0f, true);
					board.ParticleContainer.AddPatternBrokenParticle(destroyedBlock.X, destroyedBlock.Y - 0.25f, 0);

					// Mistakes are limited only when NumberOfMistakesAllowed is 0 or more. With
					// none remaining, the mismatch goes to OnSimulationDefeated when Defeated has
					// subscribers; with some remaining, it breaks the pattern. For example, with 2
					// allowed and 0 remaining the mismatch defeats the player.
					var finalLossAssumingMismatch = settings.MatchModeSettings.NumberOfMistakesAllowed >= 0 && !(mistakesRemaining > 0);
					if (finalLossAssumingMismatch && Defeated != null)
					{
						 OnSimulationDefeated();
					}
					else if (!finalLossAssumingMismatch)
					{
						OnPatternBroken();
					}
				}

				// Refresh things that might have been invalid.

				if (!ShouldDisplayResetUI())
				{
					// The no-move timer restarts unless the reset bubble is already due.
					timeSinceNoMoveAvailableInPuzzleMode = 0;
				}

                // Refreshes all blocks, then those above the removed block, then the removed block
                // itself.
                board.Actualize(ActualizationType.AnyBlockRemoved);
                board.Actualize(ActualizationType.AboveBlockRemoved, destroyedBlock.Column, destroyedBlock.Row);
				destroyedBlock.Actualize(ActualizationType.SelfBlockRemoved);

				if (addedBonusBlocks && PuzzleBonus != null)
				{
					PuzzleBonus(this, EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Losing shots in the five listed puzzle modes are sent slowly so the ship animates them;
		/// every other shot resolves at full speed.
		/// </summary>
		private bool ShouldFireStandardMissileAtFullSpeed(bool isFinalLosingShot)
		{
			if (isFinalLosingShot)
			{
				if (CurrentSettings.ModeType == ModeType.InfinitePuzzle || CurrentSettings.ModeType == ModeType.InfinitePuzzleStory || CurrentSettings.ModeType == ModeType.PracticePuzzle || CurrentSettings.ModeType == ModeType.SpecialPortraitModeBossBattle || CurrentSettings.ModeType == ModeType.StandardStoryPuzzle)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Stops tracking a pattern once it reports being collected; untracked senders are ignored.
		/// </summary>
		private void OnPatternCollected(object sender, EventArgs e)
		{
			var patternMatch = sender as PatternMatch;
			if (collectingPatterns.Contains(patternMatch))
			{
				collectingPatterns.Remove(patternMatch);
				patternMatch.Collected -= OnPatternCollected;
			}
		}

		private void OnBoardEmptied(object sender, EventArgs e)
		{
			if (Emptied != null)
			{
				Emptied(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// With expo messages on, a joinable slot shows the pick-up bubble in place of the wait
		/// bubble, and the bubble is removed once the slot stops being joinable.
		/// </summary>
		private void UpdatePickUpAndPlayMessage()
		{
			if (CanJoin && !MessageQueue.Contains(SimulationMessageType.PickUpAndPlay))
			{
				MessageQueue.MarkAsFinished(SimulationMessageType.WaitForRound);
				MessageQueue.Show(new SpeechBubble() { Name = SimulationMessageType.PickUpAndPlay, Argument = StringId.PickUpAControllerToPlay, PlatformInputType = Player.LocalController.PlatformInputType, PlatformSystemType = settings.GameServiceSettings.PlatformServicesType });
			}
			else if (!CanJoin && MessageQueue.Contains(SimulationMessageType.PickUpAndPlay))
			{
				MessageQueue.MarkAsFinished(SimulationMessageType.PickUpAndPlay);
			}
		}

		/// <summary>
		/// Shows the wait bubble in WaitingToJoin (a waiting message) or WaitingForData (the
		/// player's name), and finishes it in any other state.
		/// </summary>
		private void UpdateTextState()
		{
			if (settings.ExpoSettings.ShowSimulationPickUpAndPlayMessage)
			{
				UpdatePickUpAndPlayMessage();
			}

			var needsFinish = SimulationState == SimulationState.WaitingToJoin || SimulationState == SimulationState.WaitingForData;

			if (needsFinish && !MessageQueue.Contains(SimulationMessageType.WaitForRound))
			{
				var argument = SimulationState == SimulationState.WaitingToJoin ? (object)StringId.WaitingToJoin : (object)new StringDescription(StringId.PlayerName, Player.Name);
				MessageQueue.Show(new SpeechBubble() { Name = SimulationMessageType.WaitForRound, Argument = argument, PlatformInputType = Player.LocalController.PlatformInputType, PlatformSystemType = settings.GameServiceSettings.PlatformServicesType });
			}
			else if (!needsFinish && MessageQueue.Contains(SimulationMessageType.WaitForRound))
			{
				MessageQueue.MarkAsFinished(SimulationMessageType.WaitForRound);
			}
		}

		private void InterruptHint()
		{
			for (int i = 0; i < sparklingBlocks.Count; i++)
			{
				IBlock block = sparklingBlocks[i];
				block.CancelSparkle();
			}

			sparklingBlocks.Clear();
		}

		private void UpdateHelpState(float elapsedTime)
		{
			if (SimulationState == SimulationState.Playing)
			{
				helpManager.Update(elapsedTime, CurrentSettings);
			}
		}

		/// <summary>
		/// Challenge notices only appear while Playing.
		/// </summary>
		private void OnChallengeCompleted(object sender, ChallengeEventArgs e)
		{
			if (SimulationState != SimulationState.Playing)
			{
				return;
			}

            MessageQueue.Show(new ChallengeCompletedMessage() { Name = SimulationMessageType.ChallengeCompleted, Argument = e.Challenge });
        }

		/// <summary>
		/// Raises PrimaryStatChanged when the changed stat is the mode's primary stat; a null
		/// setting never matches. When the highscore stat changes, its value is at least 10 and it
		/// exceeds the BestHighscoreStat value, a personal-best bubble is shown once per Start.
		/// </summary>
		private void OnStatChanged(object sender, StatEvent e)
		{
			if (e.Stat == CurrentSettings.PrimaryStat && CurrentSettings.PrimaryStat.HasValue)
			{
				if (PrimaryStatChanged != null)
				{
					PrimaryStatChanged(this, EventArgs.Empty);
				}
			}

			if (e.Stat == CurrentSettings.HighscoreStat && CurrentSettings.HighscoreStat.HasValue)
			{
				var bestHighscoreStat = CurrentSettings.HighscoreStat.GetValueOrDefault();
				var highscoreStat = CurrentSettings.BestHighscoreStat.GetValueOrDefault();
				if (Player.Stats.Get(bestHighscoreStat) >= 10 && Player.Stats.Get(bestHighscoreStat) > Player.Stats.Get(highscoreStat) && !hasSetNewHighscore)
				{
					MessageQueue.Show(new PersonalBestMessage() { Name = SimulationMessageType.PersonalBest });
					hasSetNewHighscore = true;
				}
			}
		}

		/// <summary>
		/// Chooses the handicap from ScoreGreaterThanLowestScore. PuzzleRace, PuzzleBossBattle and
		/// Elimination step through ExtraBlocksFactor1 to 5, TugOfWar and Marathon step through the
		/// delay types, and the practice and portrait boss modes use the puzzle override. Other
		/// modes keep the current value.
		/// </summary>
		private void SetRubberBanding()
		{
			if (settings.MatchModeSettings.ModeType == ModeType.PuzzleRace || settings.MatchModeSettings.ModeType == ModeType.PuzzleBossBattle)
			{
				var scoreGreaterThanLowestScore = Player.Stats.Get(StatType.ScoreGreaterThanLowestScore);
				// The lead threshold is 1 when ScoreToWin is 1 to 4, and 2 otherwise. With a
				// threshold of 1, a lead of 0 gives None, 1 gives Factor1 and 2 gives Factor2, up
				// to Factor5 for a lead of 5 or more.
				var howManyRoundsMustYouLeadBeforeYouReceiveHelp = settings.MatchModeSettings.MatchLimitSetting.ScoreToWin < 5 && settings.MatchModeSettings.MatchLimitSetting.ScoreToWin > 0 ? 1 : 2;
				if (scoreGreaterThanLowestScore < howManyRoundsMustYouLeadBeforeYouReceiveHelp)
				{
					currentRubberBandType = RubberBandingType.None;
				}
				else if (scoreGreaterThanLowestScore < howManyRoundsMustYouLeadBeforeYouReceiveHelp + 1)
				{
					currentRubberBandType = RubberBandingType.ExtraBlocksFactor1;
				}
				else if (scoreGreaterThanLowestScore < howManyRoundsMustYouLeadBeforeYouReceiveHelp + 2)
				{
					currentRubberBandType = RubberBandingType.ExtraBlocksFactor2;
				}
				else if (scoreGreaterThanLowestScore < howManyRoundsMustYouLeadBeforeYouReceiveHelp + 3)
				{
					currentRubberBandType = RubberBandingType.ExtraBlocksFactor3;
				}
				else if (scoreGreaterThanLowestScore < howManyRoundsMustYouLeadBeforeYouReceiveHelp + 4)
				{
					currentRubberBandType = RubberBandingType.ExtraBlocksFactor4;
				}
				else
				{
					currentRubberBandType = RubberBandingType.ExtraBlocksFactor5;
				}
			}
			else if (settings.MatchModeSettings.ModeType == ModeType.Marathon)
			{
				var scoreGreaterThanLowestScore = Player.Stats.Get(StatType.ScoreGreaterThanLowestScore);
				if (scoreGreaterThanLowestScore < 5)
				{
					currentRubberBandType = RubberBandingType.None;
				}
				else if (scoreGreaterThanLowestScore < 10)
				{
					currentRubberBandType = RubberBandingType.DelayBeforeResetSmall;
				}
				else if (scoreGreaterThanLowestScore < 15)
				{
					currentRubberBandType = RubberBandingType.DelayBeforeResetMedium;
				}
				else
				{
					currentRubberBandType = RubberBandingType.DelayBeforeResetBig;
				}
			}
			else if (settings.MatchModeSettings.ModeType == ModeType.Elimination)
			{
				var scoreGreaterThanLowestScore = Player.Stats.Get(StatType.ScoreGreaterThanLowestScore);
				var howManyRoundsMustYouLeadBeforeYouReceiveHelp = settings.MatchModeSettings.MatchLimitSetting.ScoreToWin < 5 && settings.MatchModeSettings.MatchLimitSetting.ScoreToWin > 0 ? 1 : 2;
				if (scoreGreaterThanLowestScore < howManyRoundsMustYouLeadBeforeYouReceiveHelp)
				{
					currentRubberBandType = RubberBandingType.None;
				}
				else if (scoreGreaterThanLowestScore < howManyRoundsMustYouLeadBeforeYouReceiveHelp + 1)
				{
					currentRubberBandType = RubberBandingType.ExtraBlocksFactor1;
				}
				else if (scoreGreaterThanLowestScore < howManyRoundsMustYouLeadBeforeYouReceiveHelp + 2)
				{
					currentRubberBandType = RubberBandingType.ExtraBlocksFactor2;
				}
				else if (scoreGreaterThanLowestScore < howManyRoundsMustYouLeadBeforeYouReceiveHelp + 3)
				{
					currentRubberBandType = RubberBandingType.ExtraBlocksFactor3;
				}
				else if (scoreGreaterThanLowestScore < howManyRoundsMustYouLeadBeforeYouReceiveHelp + 4)
				{
					currentRubberBandType = RubberBandingType.ExtraBlocksFactor4;
				}
				else
				{
					currentRubberBandType = RubberBandingType.ExtraBlocksFactor5;
				}
			}
			else if (settings.MatchModeSettings.ModeType == ModeType.PracticePuzzle  || settings.MatchModeSettings.ModeType == ModeType.SpecialPortraitModeBossBattle)
			{
				currentRubberBandType = settings.PuzzleSettings.RubberBandingOverrideForPracticePuzzles;
			}
			else if (settings.MatchModeSettings.ModeType == ModeType.TugOfWar)
			{
				var scoreGreaterThanLowestScore = Player.Stats.Get(StatType.ScoreGreaterThanLowestScore);
				// Same threshold rule; with a threshold of 2, a lead of 2 gives Small, 3 gives
				// Medium, and 4 or more gives Big.
				var howManyRoundsMustYouLeadBeforeYouReceiveHelp = settings.MatchModeSettings.MatchLimitSetting.ScoreToWin < 5 && settings.MatchModeSettings.MatchLimitSetting.ScoreToWin > 0 ? 1 : 2;
				if (scoreGreaterThanLowestScore < howManyRoundsMustYouLeadBeforeYouReceiveHelp)
				{
					currentRubberBandType = RubberBandingType.None;
				}
				else if (scoreGreaterThanLowestScore < howManyRoundsMustYouLeadBeforeYouReceiveHelp + 1)
				{
					currentRubberBandType = RubberBandingType.DelayBeforeResetSmall;
				}
				else if (scoreGreaterThanLowestScore < howManyRoundsMustYouLeadBeforeYouReceiveHelp + 2)
				{
					currentRubberBandType = RubberBandingType.DelayBeforeResetMedium;
				}
				else
				{
					currentRubberBandType = RubberBandingType.DelayBeforeResetBig;
				}
			}
		}

		/// <summary>
		/// No reset prompt is due without a pattern, with unlimited mistakes, when
		/// HeartbeatInitialTime is positive, outside Playing, for robot or network players, during
		/// initial rows, or while a triplet is still possible. Otherwise the prompt is due, and it
		/// comes quickly when no block at all can be removed.
		/// </summary>
		private bool ShouldShowResetUIAfterDelay()
		{
			if (    pattern == null
				 || CurrentSettings.NumberOfMistakesAllowed < 0
				 || CurrentSettings.HeartbeatInitialTime > 0f
				 || SimulationState != SimulationState.Playing
				 || Player.PlayerType.IsRobot()
				 || board.HasPendingRowToAddForInitialConfiguration
				 || board.CanStartOrCompleteTriplet(pattern)
				 || Player.PlayerType == PlayerType.Network
				)
			{
				return false;
			}

			showResetUIQuickly = !CanRemoveOneBlock();
			return true;
		}

		/// <summary>
		/// If there are blocks which can be removed from the board we should ask the player to reset after a time.
		/// Do not use the code in the version of AreThereRemainingBlocks in Collider, since that will ask
		/// for a reset when non-bonus blocks remain.
		/// </summary>
		/// <returns></returns>
		private bool CanRemoveOneBlock()
		{
			// Examines each column from its last index downward, skipping pass-through blocks. The
			// first other block decides the column: it is removable if it can be destroyed and the
			// pattern has no colour or matches it.
			for (var x = 0; x < board.Columns.Length; x++)
			{
				for (var y = board.Columns[x].Count - 1; y >= 0; y--)
				{
					var block = board.Columns[x][y];

					if (!block.IsPassThrough)
					{
						if (block.CanBeDestroyed)
						{
							if (!pattern.Color.HasValue)
							{
								return true;
							}

							if (!pattern.Matches(block))
							{
								break;
							}

							return true;
						}
						break;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Sends the current pattern and every collecting one flying away and stops tracking the
		/// collecting ones; the pattern field itself is not replaced.
		/// </summary>
		private void ClearPatterns()
        {
			if (pattern != null)
            {
                pattern.FlyAway();
            }
            
			for (var i = 0; i < collectingPatterns.Count; i++)
            {
                var patternMatch = collectingPatterns[i];
                patternMatch.Collected -= OnPatternCollected;
                patternMatch.FlyAway();
            }
            collectingPatterns.Clear();
        }

		/// <summary>
		/// This currently calculates based on the first <see cref="StatType"/> within <see cref="ISettings.MatchModeSettings"/>.
		/// </summary>
		private bool WillWinGameWithAdditionalRounds(int additionalRounds)
		{
			// Returns false without a positive ScoreToWin or a primary stat. PointsInSession
			// scales both sides by 4. With ScoreToWin 8 and 7 points, another stat is one round
			// from winning (7 + 1 >= 8), but PointsInSession fails (7 + 4 < 32).
			var scoreToWin = settings.MatchModeSettings.MatchLimitSetting.ScoreToWin;
			if (scoreToWin <= 0 || settings.MatchModeSettings.PrimaryStat == null)
			{
				return false;
			}

			var statType = settings.MatchModeSettings.PrimaryStat.Value;
			var score = Player.Stats.Get(statType);
			var scoreMultiplier = 1;
			switch (statType)
			{
				case StatType.PointsInSession:
					scoreMultiplier = 4;
					break;
			}

			return (score + (additionalRounds * scoreMultiplier)) >= (scoreToWin * scoreMultiplier);
		}

		private void RaiseStartingRespawn()
		{
			if (Spawning != null)
			{
				Spawning(this, SpawningEventArgs.StartingRespawn);
			}
		}

		/// <summary>
		/// Counts smashable blocks from each column's last index down to the first puzzle-segment
		/// divider, which is itself not counted.
		/// </summary>
		private int GetNumberOfSmashableBlocksBelowDividerRow()
		{
			var numberOfSmashableBlocksBelowDividerRow = 0;
			for (var column = 0; column < board.Columns.Length; column++)
			{
				for (var i = board.Columns[column].Count - 1; i >= 0; i--)
				{
					if (board.Columns[column][i].IsPuzzleSegmentDivider)
					{
						break;
					}
					else
					{
						if (board.Columns[column][i].BlockType.IsSmashable())
						{
							numberOfSmashableBlocksBelowDividerRow++;
						}
					}
				}
			}

			return numberOfSmashableBlocksBelowDividerRow;
		}

		/// <summary>
		/// Rows and segments are read first because ResetRoundStats clears them, and only the
		/// tug-of-war style writes them back.
		/// </summary>
		private void ResetStatsDueToResetPuzzle()
		{
			var numberOfRowsSurvived = Player.Stats.Get(StatType.RowsInRound);
			var numberOfSegmentsRequiredForBossBattle = Player.Stats.Get(StatType.SegmentsClearedInRound);
			
			Player.Stats.ResetRoundStats();

			// Don't count a reset to change the score.
			if (settings.MatchModeSettings.NewRowAdditionStyle == NewRowAdditionStyle.TugOfWar)
			{
				Player.Stats.Set(StatType.RowsInRound, numberOfRowsSurvived);
				Player.Stats.Set(StatType.SegmentsClearedInRound, numberOfSegmentsRequiredForBossBattle);
			}
		}

		private void TrySetMaxModifierStat(IPlayer player, ConfigurationModifier configurationModifier, StatType statType, ModeType modeType, int score)
		{
			if (settings.MatchModeSettings.ModeType != modeType)
            {
                return;
            }

			if (ConfigurationModifierSettings.HasModifierEnabled(configurationModifier))
			{
				player.Stats.TrySetMax(statType, score);
			}
		}

		/// <summary>
		/// Marks the level attempted with the elapsed time, only in single-player story modes after
		/// the first Start.
		/// </summary>
		private void RecordNumberOfAttempts()
		{
			if (settings.MatchModeSettings.ModeType.IsStoryMode() && IsSinglePlayer && hasStarted)
			{
				Player.Profile.MarkCurrentLevelAsAttempted(settings.RoundSettings.ElapsedTimeAsStat);
			}
		}

		#endregion
	}
}
