/*
 * Holds the three float timing values for AttractSettings, assigned unchanged by the constructor
 * and writable afterwards through public setters.
 */
namespace Bellalin.Common.Models.Settings {
	public sealed class AttractSettings {
		public AttractSettings(float startTime, float matchTime, float delayTime) {
			this.StartTime = startTime;
			this.MatchTime = matchTime;
			this.DelayTime = delayTime;
		}

		public float StartTime { get; set; }
		public float MatchTime { get; set; }
		public float DelayTime { get; set; }
	}
}
