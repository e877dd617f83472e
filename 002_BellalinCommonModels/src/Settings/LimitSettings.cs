namespace Bellalin.Common.Models.Settings {
	/// <summary>
	/// A player's saved choices for a mode's match limits; the modifiers that were on are kept as
	/// a 32-bit packet of ConfigurationModifier flags.
	/// </summary>
	public class LimitSettings {
		public int SelectedOptionIndex { get; set; }
		public bool IsRubberBandingEnabled { get; set; }
		public bool UseSameBoards { get; set; }
		public bool BlockBadMoves { get; set; }
		public bool SlowDownFinalShot { get; set; }
		public int ConfigurationModifierSettingsPacket { get; set; }

		/// <summary>
		/// Records the choices a mode's limits hold now.
		/// </summary>
		public static LimitSettings CreateFromMatchModeLimitSettings(MatchModeLimitSettings matchModeLimitSettings) {
			return new LimitSettings {
				SelectedOptionIndex = matchModeLimitSettings.SelectedOptionIndex,
				IsRubberBandingEnabled = matchModeLimitSettings.IsRubberBandingEnabled,
				UseSameBoards = matchModeLimitSettings.UseSameBoards,
				BlockBadMoves = matchModeLimitSettings.BlockBadMoves,
				SlowDownFinalShot = matchModeLimitSettings.SlowDownFinalShot,
				ConfigurationModifierSettingsPacket = (int)matchModeLimitSettings.ConfigurationModifierSettings.EnabledModifiers
			};
		}

		/// <summary>
		/// Keeps a mode's limits, modifiers included, on the profile's entry for the mode; modes
		/// without an entry keep nothing.
		/// </summary>
		public static void SaveToProfile(Players.Profiles.IPlayerProfile profile, MatchModeSettings mode) {
			if (profile == null) {
				return;
			}

			LimitSettings saved = CreateFromMatchModeLimitSettings(mode.MatchLimitSetting);
			switch (mode.ModeType) {
				case Games.Modes.ModeType.Freeplay:
					profile.FreeplaySettings = saved;
					break;
				case Games.Modes.ModeType.Elimination:
					profile.EliminationSettings = saved;
					break;
				case Games.Modes.ModeType.PuzzleRace:
					profile.PuzzleRaceSettings = saved;
					break;
				case Games.Modes.ModeType.TugOfWar:
					profile.TugOfWarSettings = saved;
					break;
				case Games.Modes.ModeType.InfinitePuzzle:
					profile.InfinipuzzleSettings = saved;
					break;
			}
		}

		/// <summary>
		/// Puts a player's saved choices back into a mode's limits; nothing changes when the
		/// player has none saved. A saved option index beyond the mode's options is ignored.
		/// </summary>
		public static void UpdateMatchModeLimitSettings(LimitSettings limitSettings, MatchModeLimitSettings matchModeLimitSettings) {
			if (limitSettings == null) {
				return;
			}

			if (limitSettings.SelectedOptionIndex < matchModeLimitSettings.ScoreToWinOptions.Length) {
				matchModeLimitSettings.SelectedOptionIndex = limitSettings.SelectedOptionIndex;
			}

			matchModeLimitSettings.IsRubberBandingEnabled = limitSettings.IsRubberBandingEnabled;
			matchModeLimitSettings.UseSameBoards = limitSettings.UseSameBoards;
			matchModeLimitSettings.BlockBadMoves = limitSettings.BlockBadMoves;
			matchModeLimitSettings.SlowDownFinalShot = limitSettings.SlowDownFinalShot;
			matchModeLimitSettings.ConfigurationModifierSettings.SetEnabledModifiers((ConfigurationModifier)(uint)limitSettings.ConfigurationModifierSettingsPacket);
		}
	}
}
