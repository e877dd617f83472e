namespace Bellalin.Common.Models.Settings {
	public sealed class LocalPlayerSettings {
		/// <summary>
		/// Times are in seconds without input.
		/// </summary>
		public LocalPlayerSettings(bool shouldRevertToRobot, float timeTillRevertToRobot, float timeTillHint) {
			this.ShouldRevertToRobot = shouldRevertToRobot;
			this.TimeTillRevertToRobot = timeTillRevertToRobot;
			this.TimeTillHint = timeTillHint;
		}

		/// <summary>An idle local player is handed to a robot; set per match.</summary>
		public bool ShouldRevertToRobot { get; set; }
		public float TimeTillRevertToRobot { get; set; }
		public float TimeTillHint { get; set; }
	}
}
