namespace Bellalin.Common.Models.Settings {
	using System.Globalization;
	using Bellalin.Common.Models.Games.Modes;
	using Bellalin.Common.Models.Players;
	using Bellalin.Common.Models.Resources;
	using Bellalin.Common.Models.Stats;

	/// <summary>
	/// The game's tuning for one platform. The modes are built once at start (and again by
	/// CreateMatchModeSettings); the player's saved limit choices are applied to them by the
	/// menus that start a match.
	/// </summary>
	public class Settings : ISettings {
		/// <summary>Winning scores for matches decided over rounds.</summary>
		private static readonly int[] RoundOptions = { 3, 5, 7 };

		/// <summary>Segment counts of the story endless puzzles: three, four or twelve.</summary>
		private static readonly int[] SegmentOptions = { 3, 4, 12 };

		/// <summary>No winning score: the match ends when the board does.</summary>
		private static readonly int[] NoLimit = { 0 };

		public Settings(GameServiceSettings gameServiceSettings) {
			this.GameServiceSettings = gameServiceSettings;

			this.AttractSettings = new AttractSettings(60f, 60f, 5f);
			this.AudioSettings = new AudioSettings(false, gameServiceSettings.AllowRemotePlayerVoice, 4096, 16000);
			this.BlockSettings = new BlockSettings(BlockSettings.DefaultMovementTime, 0.3f, 0.5f, 0.5f);
			// Queued rows (a starting board, a puzzle segment) come in one per block fall time: each
			// row is pushed in as the one before it has fallen into place.
			this.BoardSettings = new BoardSettings(BlockSettings.DefaultMovementTime, 0.1f, 0f, 3f, 1f, 0.5f);
			this.ConfiguringSettings = new ConfiguringSettings(60f, 180f);
			this.LocalPlayerSettings = new LocalPlayerSettings(false, 30f, 20f);
			this.MatchSettings = new MatchSettings(2);
			this.RoundSettings = new RoundSettings();
			this.ShipSettings = new ShipSettings(2f);
			this.ShockWaveSettings = new ShockWaveSettings();
			this.SimulationSettings = new SimulationSettings(0.5f, 0.1f, 5f, 15f, 0.2f, 0.5f, 1f, 3, 3);

			this.SinglePlayerModes = new[] { ModeType.Marathon, ModeType.Heartbeat, ModeType.InfinitePuzzle };
			this.MultiPlayerModes = new[] { ModeType.Freeplay, ModeType.Elimination, ModeType.PuzzleRace, ModeType.TugOfWar };
			this.OnlineMultiPlayerModes = new[] { ModeType.Freeplay, ModeType.Elimination, ModeType.PuzzleRace, ModeType.TugOfWar };

			// The twelve rulers can be played; the other avatar types are not characters.
			this.AvatarsAvailable = new AvatarType[12];
			this.AvatarsAvailableInts = new int[12];
			for (int i = 0; i < 12; i++) {
				this.AvatarsAvailable[i] = (AvatarType)i;
				this.AvatarsAvailableInts[i] = i;
			}

			// The languages a player can pick: the ones a save can hold.
			this.SupportedCultures = Constants.SupportedCultures;

			this.PuzzleSettings = new PuzzleSettings();
			this.CreateMatchModeSettings();
		}

		public GameServiceSettings GameServiceSettings { get; private set; }

		public MatchModeSettings[] MatchModesAvailable { get; private set; }

		public MatchModeSettings MatchModeSettings { get; set; }

		public MatchPlayerSettings MatchPlayerSettings {
			get { return this.MatchModeSettings.MatchPlayerSettings; }
		}

		public PuzzleSettings PuzzleSettings { get; set; }

		public ModeType[] SinglePlayerModes { get; private set; }
		public ModeType[] MultiPlayerModes { get; private set; }
		public ModeType[] OnlineMultiPlayerModes { get; private set; }

		public AvatarType[] AvatarsAvailable { get; private set; }
		public int[] AvatarsAvailableInts { get; private set; }

		public CultureInfo[] SupportedCultures { get; private set; }

		public ExpoSettings ExpoSettings {
			get { return ExpoSettings.Instance; }
		}

		public AttractSettings AttractSettings { get; private set; }
		public AudioSettings AudioSettings { get; private set; }
		public BlockSettings BlockSettings { get; private set; }
		public BoardSettings BoardSettings { get; private set; }
		public ConfiguringSettings ConfiguringSettings { get; private set; }
		public LocalPlayerSettings LocalPlayerSettings { get; private set; }
		public MatchSettings MatchSettings { get; private set; }
		public RoundSettings RoundSettings { get; set; }
		public ShipSettings ShipSettings { get; private set; }
		public ShockWaveSettings ShockWaveSettings { get; private set; }
		public SimulationSettings SimulationSettings { get; private set; }

		/// <summary>
		/// Builds the settings of every mode, indexed by ModeType, and keeps playing the same mode
		/// (Freeplay at first).
		/// </summary>
		public void CreateMatchModeSettings() {
			ModeType current = this.MatchModeSettings != null ? this.MatchModeSettings.ModeType : ModeType.Freeplay;

			this.MatchModesAvailable = new[] {
				Versus(ModeType.Freeplay, StringId.Battle),
				Versus(ModeType.Battle, StringId.Battle),
				Story(ModeType.StandardStoryPuzzle, StringId.Story, PuzzleFormat.Story, 1),
				Story(ModeType.PracticePuzzle, StringId.PracticePuzzles, PuzzleFormat.Practice, 1),
				Elimination(),
				Marathon(),
				PuzzleRace(),
				Infinipuzzle(),
				Heartbeat(),
				TugOfWar(),
				StoryInfinipuzzle(),
				BossBattle(),
				Story(ModeType.SpecialPortraitModeBossBattle, StringId.Story, PuzzleFormat.Story, 4),
				Versus(ModeType.BattleMode, StringId.Battle)
			};

			this.MatchModeSettings = this.MatchModesAvailable[(int)current];
		}

		public void SetToExpoMode() {
			this.ExpoSettings.SetToExpoMode();
		}

		public void DisableLockedModifiers(uint unlockedModifiers) {
			this.MatchModeSettings.MatchLimitSetting.ConfigurationModifierSettings.DisableLockedModifiers(unlockedModifiers);
		}

		/// <summary>
		/// The values shared by every mode: a five-column board, three colours, any number of
		/// mistakes, and the score shown as a plain count.
		/// </summary>
		private static MatchModeSettings Mode(ModeType modeType, StringId modeName, int minPlayers, int maxPlayers, int[] scoreToWinOptions) {
			return new MatchModeSettings {
				ModeType = modeType,
				ModeName = modeName,
				ModeWinLimit = StringId.Empty,
				MatchPlayerSettings = new MatchPlayerSettings(minPlayers, maxPlayers, maxPlayers > 1),
				MatchLimitSetting = new MatchModeLimitSettings(scoreToWinOptions, 0, new ConfigurationModifierSettings()),
				MatchStatSettings = NewMatchStatSettings(),
				AvatarSelector = new PlayerAvatarSelector(),
				NumberOfColumns = 5,
				NumberOfRows = 12,
				StartingNumberOfRows = 6,
				StartingNumberOfRowsIfSprouts = 4,
				StartingNumberOfColors = 3,
				MaximumRowToSilentIgnoreShot = 12,
				NewRowAdditionStyle = NewRowAdditionStyle.None,
				NumberOfMistakesAllowed = -1,
				BadBlockHitsBeforeResultingInFailure = 3,
				NumberOfLives = 1,
				TimeForRespawn = deaths => 2f,
				CanResetPuzzle = true,
				ShouldWinningShotSlowDownGame = true,
				ShowCountdown = true,
				VictoryStat = StatType.WinsInSession,
				LobbyStats = new[] { StatType.MatchScore },
				StatLabel = StringId.SpeedrunScore,
				OneStatLabel = StringId.SpeedrunScore,
				UnlimitedStatLabel = StringId.SpeedrunScore,
				OneUnlimitedStatLabel = StringId.SpeedrunScore
			};
		}

		/// <summary>
		/// The stats every mode keeps: play time and the blocks smashed in the match (MatchScore,
		/// the score the results screen lists); the others stay Invalid unless a mode has its own.
		/// </summary>
		private static MatchStatSettings NewMatchStatSettings() {
			return new MatchStatSettings { TotalPlaytime = StatType.TotalPlayTimeInSeconds, BlockSmashed = StatType.MatchScore };
		}

		/// <summary>Two to four players race through the same puzzles; rounds decide the match.</summary>
		private static MatchModeSettings Versus(ModeType modeType, StringId modeName) {
			var mode = Mode(modeType, modeName, 2, 4, RoundOptions);
			mode.LoadBoardFromPuzzleFactory = true;
			mode.PuzzleFormat = PuzzleFormat.Multiplayer;
			mode.PrimaryStat = StatType.WinsInSession;
			mode.ModeWinLimit = StringId.RoundBasedHeader;
			mode.CheckForSimulationStalemate = true;
			mode.WaitToJoin = true;
			return mode;
		}

		/// <summary>Like Freeplay, but a defeated player is out until the next round.</summary>
		private static MatchModeSettings Elimination() {
			var mode = Versus(ModeType.Elimination, StringId.Battle);
			mode.NumberOfLives = 3;
			return mode;
		}

		/// <summary>A story level: one puzzle from the story data, solved by emptying the board.</summary>
		private static MatchModeSettings Story(ModeType modeType, StringId modeName, PuzzleFormat puzzleFormat, int maxPlayers) {
			var mode = Mode(modeType, modeName, 1, maxPlayers, NoLimit);
			mode.AvatarSelector = new PuzzleAvatarSelector();
			mode.LoadBoardFromPuzzleFactory = true;
			mode.PuzzleFormat = puzzleFormat;
			mode.CanPressResetToDiscardTriplet = true;
			mode.ShowHint = true;
			mode.ShowCountdown = false;
			mode.NumberOfMistakesAllowed = 0;
			mode.NumberOfLives = -1;
			mode.LobbyStats = new StatType[0];
			mode.VictoryStat = StatType.TotalMatchVictoriesStoryLevel;
			return mode;
		}

		/// <summary>
		/// A story level raced against the bosses: as in the versus modes, the board emptied first
		/// wins, and the wins place the players.
		/// </summary>
		private static MatchModeSettings BossBattle() {
			var mode = Story(ModeType.PuzzleBossBattle, StringId.Story, PuzzleFormat.Story, 4);
			mode.PrimaryStat = StatType.WinsInSession;
			mode.VictoryStat = StatType.WinsInSession;
			return mode;
		}

		/// <summary>Story endless puzzles: a set number of segments, one after another.</summary>
		private static MatchModeSettings StoryInfinipuzzle() {
			var mode = Story(ModeType.InfinitePuzzleStory, StringId.Infinipuzzle, PuzzleFormat.StoryInfinipuzzle, 1);
			mode.MatchLimitSetting = new MatchModeLimitSettings(SegmentOptions, 0, new ConfigurationModifierSettings());
			mode.NewRowAdditionStyle = NewRowAdditionStyle.BurstOfSmallPuzzlesUntilLimit;
			mode.PrimaryStat = StatType.SegmentsClearedInRound;
			mode.ShowMarkerBeforeSegments = true;
			mode.UsesSegmentsWithOddRowCount = true;
			return mode;
		}

		/// <summary>Solo: rows keep rising; the score is the blocks matched before the board fills.</summary>
		private static MatchModeSettings Marathon() {
			var mode = Mode(ModeType.Marathon, StringId.Marathon, 1, 1, NoLimit);
			mode.MatchStatSettings.ScoreInRound = StatType.MarathonScoreInRound;
			mode.PrimaryStat = StatType.MarathonScoreInRound;
			mode.DisplayStat = StatType.MarathonScoreInRound;
			mode.ShakeWhenAlmostFull = true;
			mode.AwardBonusBlocksWhenCleared = true;
			mode.ShowMarkerAfterInterval = true;
			mode.ShowScoreboard = true;
			mode.ScoreboardId = Bellalin.Common.Models.Stats.ScoreboardId.Marathon;
			return mode;
		}

		/// <summary>Solo: each cleared puzzle buys time on a clock that beats faster and faster.</summary>
		private static MatchModeSettings Heartbeat() {
			var mode = Mode(ModeType.Heartbeat, StringId.Heartbeat, 1, 1, NoLimit);
			mode.LoadBoardFromPuzzleFactory = true;
			mode.PuzzleFormat = PuzzleFormat.Freeplay;
			mode.GetNewPuzzleIDWhenBoardCleared = true;
			mode.HeartbeatInitialTime = 60f;
			mode.HeartbeatAccelerationTime = 0.5f;
			mode.MatchStatSettings.ScoreInRound = StatType.HeartbeatScoreInRound;
			mode.PrimaryStat = StatType.HeartbeatScoreInRound;
			mode.DisplayStat = StatType.HeartbeatScoreInRound;
			mode.HighscoreStat = StatType.BestDecisecondsElapsedSinceFirstBlockShotInHeartbeat;
			mode.ShowScoreboard = true;
			mode.ScoreboardId = Bellalin.Common.Models.Stats.ScoreboardId.Heartbeat;
			return mode;
		}

		/// <summary>Solo: puzzle segments without end until the allowed mistakes are used up.</summary>
		private static MatchModeSettings Infinipuzzle() {
			var mode = Mode(ModeType.InfinitePuzzle, StringId.Infinipuzzle, 1, 1, NoLimit);
			mode.LoadBoardFromPuzzleFactory = true;
			mode.PuzzleFormat = PuzzleFormat.Freeplay;
			mode.NewRowAdditionStyle = NewRowAdditionStyle.BurstOfSmallPuzzlesInfinite;
			mode.NumberOfMistakesAllowed = 2;
			mode.ShowMarkerBeforeSegments = true;
			mode.MatchStatSettings.ScoreInRound = StatType.InfinipuzzleScoreInRound;
			mode.PrimaryStat = StatType.InfinipuzzleScoreInRound;
			mode.DisplayStat = StatType.InfinipuzzleScoreInRound;
			mode.HighscoreStat = StatType.BestInfinipuzzleRoundUsingNoModifier;
			mode.ShowScoreboard = true;
			mode.ScoreboardId = Bellalin.Common.Models.Stats.ScoreboardId.Infinipuzzle;
			return mode;
		}

		/// <summary>Two to four players race to clear a set number of puzzle segments.</summary>
		private static MatchModeSettings PuzzleRace() {
			var mode = Mode(ModeType.PuzzleRace, StringId.PuzzleRace, 2, 4, new[] { 5, 10, 15 });
			mode.LoadBoardFromPuzzleFactory = true;
			mode.PuzzleFormat = PuzzleFormat.Matchup;
			mode.NewRowAdditionStyle = NewRowAdditionStyle.BurstOfSmallPuzzlesUntilLimit;
			mode.ShowMarkerBeforeSegments = true;
			mode.MatchStatSettings.ResetsInSession = StatType.PuzzleRaceResetsInSession;
			mode.PrimaryStat = StatType.SegmentsClearedInRound;
			mode.ModeWinLimit = StringId.RoundBasedHeader;
			return mode;
		}

		/// <summary>Two players push puzzle segments onto each other's board.</summary>
		private static MatchModeSettings TugOfWar() {
			var mode = Mode(ModeType.TugOfWar, StringId.TugOfWar, 2, 2, RoundOptions);
			mode.LoadBoardFromPuzzleFactory = true;
			mode.PuzzleFormat = PuzzleFormat.TugOfWar;
			mode.NewRowAdditionStyle = NewRowAdditionStyle.TugOfWar;
			mode.MatchStatSettings.ResetsInSession = StatType.TugOfWarResetsInSession;
			mode.PrimaryStat = StatType.WinsInSession;
			mode.ModeWinLimit = StringId.RoundBasedHeader;
			return mode;
		}
	}
}
