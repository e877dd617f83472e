namespace Bellalin.Common.Models.Settings {
	public sealed class ConfiguringSettings {
		/// <summary>
		/// Times are in seconds; after them the lobby treats its players as away from the
		/// keyboard.
		/// </summary>
		public ConfiguringSettings(float timeTillAwayFromKeyboard, float timeInLobbyBeforeAwayFromKeyboard) {
			this.TimeTillAwayFromKeyboard = timeTillAwayFromKeyboard;
			this.TimeInLobbyBeforeAwayFromKeyboard = timeInLobbyBeforeAwayFromKeyboard;
		}

		public float TimeTillAwayFromKeyboard { get; set; }
		public float TimeInLobbyBeforeAwayFromKeyboard { get; set; }
	}
}
