namespace Bellalin.Common.Models.Settings {
	using Bellalin.Common.Models.Games.Modes;

	/// <summary>
	/// A player's saved multiplayer choices: the mode offered first and the battle mode played
	/// last.
	/// </summary>
	public class MultiplayerSettings {
		public ModeType DefaultModeType { get; set; }

		public ModeType BattleModeLastPlayed { get; set; }
	}
}
