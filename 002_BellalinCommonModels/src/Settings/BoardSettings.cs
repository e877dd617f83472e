/*
 * Groups six float board values, passed to the constructor in the same order as the properties
 * below. Each is assigned unchanged, with no checks, and stays writable through its public setter.
 */
namespace Bellalin.Common.Models.Settings {
	public sealed class BoardSettings {
		public BoardSettings(float timeToAddRow, float shakeDistance, float groundY, float targetArrowDisplayTimeInSeconds,
			float pressStartFadeStartTime, float pressStartFadeDuration) {
			this.TimeToAddRow = timeToAddRow;
			this.ShakeDistance = shakeDistance;
			this.GroundY = groundY;
			// Only TargetArrowDisplayTimeInSeconds states its unit in its name; no value here goes
			// through any unit conversion.
			this.TargetArrowDisplayTimeInSeconds = targetArrowDisplayTimeInSeconds;
			this.PressStartFadeStartTime = pressStartFadeStartTime;
			this.PressStartFadeDuration = pressStartFadeDuration;
		}

		public float TimeToAddRow { get; set; }
		public float ShakeDistance { get; set; }
		public float GroundY { get; set; }
		public float TargetArrowDisplayTimeInSeconds { get; set; }
		public float PressStartFadeStartTime { get; set; }
		public float PressStartFadeDuration { get; set; }
	}
}
