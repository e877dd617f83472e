namespace Bellalin.Common.Models.Settings {
	using System;
	using System.Reflection;
	using Bellalin.Common.Models.Games.Modes;
	using Bellalin.Common.Models.Players;
	using Bellalin.Common.Models.Resources;
	using Bellalin.Common.Models.Stats;

	/// <summary>
	/// How one mode plays: its boards, puzzles, players, limits, stats and on-screen helps.
	/// Settings builds one per mode; story levels derive their own.
	/// </summary>
	public class MatchModeSettings {
		public ModeType ModeType { get; set; }
		public StringId ModeName { get; set; }
		/// <summary>The text that names what a player must reach to win.</summary>
		public StringId ModeWinLimit { get; set; }

		public MatchPlayerSettings MatchPlayerSettings { get; set; }
		public MatchModeLimitSettings MatchLimitSetting { get; set; }
		public MatchStatSettings MatchStatSettings { get; set; }
		public IAvatarSelector AvatarSelector { get; set; }

		// The board.
		public int NumberOfColumns { get; set; }
		public int NumberOfRows { get; set; }
		public int StartingNumberOfRows { get; set; }
		public int StartingNumberOfRowsIfSprouts { get; set; }
		public int StartingNumberOfColors { get; set; }
		/// <summary>The rows a board must keep filled (0 for none).</summary>
		public int RequiredNumberOfRows { get; set; }
		public int RowShiftIndex { get; set; }
		/// <summary>Shots at blocks above this row are ignored without a sound.</summary>
		public int MaximumRowToSilentIgnoreShot { get; set; }
		/// <summary>A cleared board earns the bonus only while no column holds more blocks than this.</summary>
		public int MaximumRowsInColumnsForBoardClearedBonus { get; set; }
		public bool ShakeWhenAlmostFull { get; set; }

		// The puzzles.
		public bool LoadBoardFromPuzzleFactory { get; set; }
		public PuzzleFormat PuzzleFormat { get; set; }
		public NewRowAdditionStyle NewRowAdditionStyle { get; set; }
		public bool GetNewPuzzleIDWhenBoardCleared { get; set; }
		public bool UsesSegmentsWithOddRowCount { get; set; }
		public bool ShowMarkerBeforeSegments { get; set; }
		public bool ShowMarkerAfterInterval { get; set; }
		public bool AwardBonusBlocksWhenCleared { get; set; }
		public bool CheckForSimulationStalemate { get; set; }

		// Shots, mistakes and resets.
		public bool CanResetPuzzle { get; set; }
		public bool CanPressResetToDiscardTriplet { get; set; }
		/// <summary>Mistakes a player may make; a negative number allows any.</summary>
		public int NumberOfMistakesAllowed { get; set; }
		public int BadBlockHitsBeforeResultingInFailure { get; set; }
		public bool ShouldShotGuardFirstBlockInTriplet { get; set; }
		public bool ShouldWinningShotSlowDownGame { get; set; }
		public int NumberOfLives { get; set; }
		/// <summary>Seconds before a defeated player comes back, by the deaths in the round.</summary>
		public Func<int, float> TimeForRespawn { get; set; }

		// Timing and helps.
		public bool ShowCountdown { get; set; }
		public bool ShowCountdownForChallenges { get; set; }
		public bool ShowHint { get; set; }
		public bool WaitToJoin { get; set; }
		public float HeartbeatInitialTime { get; set; }
		public float HeartbeatAccelerationTime { get; set; }

		// Stats and scores.
		/// <summary>The stat that is the score a player must reach, or null for none.</summary>
		public StatType? PrimaryStat { get; set; }
		public StatType VictoryStat { get; set; }
		public StatType? DisplayStat { get; set; }
		public StatType? HighscoreStat { get; set; }
		public StatType? BestHighscoreStat { get; set; }
		public StatType[] LobbyStats { get; set; }
		public StringId StatLabel { get; set; }
		public StringId OneStatLabel { get; set; }
		public StringId UnlimitedStatLabel { get; set; }
		public StringId OneUnlimitedStatLabel { get; set; }
		public bool ShowScoreboard { get; set; }
		public ScoreboardId? ScoreboardId { get; set; }

		/// <summary>
		/// Gives each value that a story level's own settings leave unset the value of the mode of
		/// its type.
		/// </summary>
		public void TakeUnsetValuesFrom(MatchModeSettings mode) {
			foreach (PropertyInfo property in typeof(MatchModeSettings).GetProperties()) {
				object value = property.GetValue(this, null);
				if (value == null || (property.PropertyType.IsValueType && value.Equals(Activator.CreateInstance(property.PropertyType)))) {
					property.SetValue(this, property.GetValue(mode, null), null);
				}
			}
		}
	}
}
