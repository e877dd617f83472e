namespace Bellalin.Common.Models.Settings {
	using System;
	using Bellalin.Common.Models.Resources;

	/// <summary>
	/// The limits of a match in one mode: the score that wins (picked from the mode's options by
	/// SelectedOptionIndex), the help and pace options and the modifiers played with.
	/// </summary>
	public sealed class MatchModeLimitSettings {
		public MatchModeLimitSettings(int[] scoreToWinOptions, int selectedOptionIndex, ConfigurationModifierSettings configurationModifierSettings) {
			this.ScoreToWinOptions = scoreToWinOptions;
			this.SelectedOptionIndex = selectedOptionIndex;
			this.ConfigurationModifierSettings = configurationModifierSettings;
			this.BlockBadMoves = true;
			this.SlowDownFinalShot = true;
		}

		/// <summary>The winning scores the player can pick from; 0 plays without a limit.</summary>
		public int[] ScoreToWinOptions { get; private set; }

		public int SelectedOptionIndex { get; set; }

		public int ScoreToWin {
			get { return this.ScoreToWinOptions[this.SelectedOptionIndex]; }
		}

		public ConfigurationModifierSettings ConfigurationModifierSettings { get; set; }

		/// <summary>A player who falls behind gets help.</summary>
		public bool IsRubberBandingEnabled { get; set; }

		/// <summary>Every player gets the same boards.</summary>
		public bool UseSameBoards { get; set; }

		/// <summary>Shots that cannot make a match are stopped.</summary>
		public bool BlockBadMoves { get; set; }

		/// <summary>The shot that decides the match is shown slowed down.</summary>
		public bool SlowDownFinalShot { get; set; }

		/// <summary>
		/// Takes over another limit's choices and modifiers (as sent by the host). When the
		/// modifiers change, settingChanged (if given) is told with the ActiveModifiers text and
		/// the new description.
		/// </summary>
		public void UpdateTo(MatchModeLimitSettings other, Action<StringId, object> settingChanged) {
			this.SelectedOptionIndex = other.SelectedOptionIndex;
			this.IsRubberBandingEnabled = other.IsRubberBandingEnabled;
			this.UseSameBoards = other.UseSameBoards;
			this.BlockBadMoves = other.BlockBadMoves;
			this.SlowDownFinalShot = other.SlowDownFinalShot;
			bool modifiersChanged = !this.ConfigurationModifierSettings.Equals(other.ConfigurationModifierSettings);
			this.ConfigurationModifierSettings.UpdateTo(other.ConfigurationModifierSettings);
			if (modifiersChanged && settingChanged != null) {
				settingChanged(StringId.ActiveModifiers, new ConfigurationModifierDescription(this.ConfigurationModifierSettings));
			}
		}

		/// <summary>
		/// Online players must all see the same thing, so every player gets the same boards and
		/// the daily modifier is not used.
		/// </summary>
		public void EnsureLegalOnlineSettings() {
			this.UseSameBoards = true;
			this.ConfigurationModifierSettings.IsDailyModifierEnabled = false;
		}
	}
}
