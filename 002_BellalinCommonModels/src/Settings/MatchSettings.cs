namespace Bellalin.Common.Models.Settings {
	public sealed class MatchSettings {
		/// <summary>
		/// How many times faster a match runs while only robots play in it (attract mode).
		/// </summary>
		public MatchSettings(int robotsOnlySpeedUp) {
			this.RobotsOnlySpeedUp = robotsOnlySpeedUp;
		}

		public int RobotsOnlySpeedUp { get; set; }
	}
}
