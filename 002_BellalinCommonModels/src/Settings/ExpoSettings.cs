namespace Bellalin.Common.Models.Settings {
	/// <summary>
	/// Switches for running the game unattended at a show (expo mode). Out of expo mode every
	/// feature is allowed and nothing is forced; SetToExpoMode turns the kiosk behaviour on.
	/// </summary>
	public sealed class ExpoSettings {
		private static readonly ExpoSettings instance = new ExpoSettings();

		private ExpoSettings() {
			this.AllowChallenges = true;
			this.AllowChangingHandicap = true;
			this.AllowExitMultiplayerConfiguring = true;
			this.AllowMultiplayerPausing = true;
		}

		/// <summary>The one set of expo switches, shared by the models and the views.</summary>
		public static ExpoSettings Instance {
			get { return instance; }
		}

		public bool AllowChallenges { get; set; }
		public bool AllowChangingHandicap { get; set; }
		public bool AllowExitMultiplayerConfiguring { get; set; }
		public bool AllowMultiplayerPausing { get; set; }
		public bool AllowJumpToTitleWithCheatCode { get; set; }
		public bool AlwaysHideCursor { get; set; }
		public bool AlwaysPlayCutScenes { get; set; }
		public bool AlwaysUnlockAllLevels { get; set; }
		public bool EnableFakeProfile { get; set; }
		public bool MakePlayerRobotWhenDroppingOut { get; set; }
		public bool MakePlayerRobotWhenIdleTooLong { get; set; }
		public bool NeverShowExitOption { get; set; }
		public bool QuitPlayingWhenHostDropsOut { get; set; }
		public bool ResetAllSettingsAndRecreateExpoSettingsAfterMultiplayerGame { get; set; }
		public bool ShowMenuButtonWhenUsingTouch { get; set; }
		public bool ShowSimulationPickUpAndPlayMessage { get; set; }
		public bool SkipBossBattleInOverworld { get; set; }

		/// <summary>
		/// Turns on the kiosk behaviour: everything unlocked, cutscenes always, robots for idle or
		/// departed players, no exit, no pausing or leaving the lobby.
		/// </summary>
		public void SetToExpoMode() {
			this.AllowChallenges = false;
			this.AllowChangingHandicap = false;
			this.AllowExitMultiplayerConfiguring = false;
			this.AllowMultiplayerPausing = false;
			this.AllowJumpToTitleWithCheatCode = true;
			this.AlwaysHideCursor = true;
			this.AlwaysPlayCutScenes = true;
			this.AlwaysUnlockAllLevels = true;
			this.EnableFakeProfile = true;
			this.MakePlayerRobotWhenDroppingOut = true;
			this.MakePlayerRobotWhenIdleTooLong = true;
			this.NeverShowExitOption = true;
			this.QuitPlayingWhenHostDropsOut = true;
			this.ResetAllSettingsAndRecreateExpoSettingsAfterMultiplayerGame = true;
			this.ShowMenuButtonWhenUsingTouch = true;
			this.ShowSimulationPickUpAndPlayMessage = true;
			this.SkipBossBattleInOverworld = true;
		}
	}
}
