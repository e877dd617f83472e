/*
 * Holds the simulation's timing and count tuning as properties. The Settings constructor fills
 * them in once, and they can still be changed later.
 */
namespace Bellalin.Common.Models.Settings {
	public sealed class SimulationSettings {
		/// <summary>
		/// Stores every value as given; times are in seconds.
		/// </summary>
		public SimulationSettings(float timeToFade, float minimumTimeBetweenColorIdentifierParticles, float timeToWaitBeforeShowingResetUIQuick,
			float timeToWaitBeforeShowingResetUILong, float shotSilentIgnoreTime, float resetSilentIgnoreTime, float resetCooldownTime,
			int minNumberOfConsecutiveMatchesToCelebrate, int maxPendingRowsDuringRespawn) {
			this.TimeToFade = timeToFade;
			this.MinimumTimeBetweenColorIdentifierParticles = minimumTimeBetweenColorIdentifierParticles;
			this.TimeToWaitBeforeShowingResetUIQuick = timeToWaitBeforeShowingResetUIQuick;
			this.TimeToWaitBeforeShowingResetUILong = timeToWaitBeforeShowingResetUILong;
			this.ShotSilentIgnoreTime = shotSilentIgnoreTime;
			this.ResetSilentIgnoreTime = resetSilentIgnoreTime;
			this.ResetCooldownTime = resetCooldownTime;
			this.MinNumberOfConsecutiveMatchesToCelebrate = minNumberOfConsecutiveMatchesToCelebrate;
			this.MaxPendingRowsDuringRespawn = maxPendingRowsDuringRespawn;
		}

		public float TimeToFade { get; set; }
		public float MinimumTimeBetweenColorIdentifierParticles { get; set; }
		/// <summary>
		/// Settings passes 5 seconds for the quick wait and 15 for the long one.
		/// </summary>
		public float TimeToWaitBeforeShowingResetUIQuick { get; set; }
		public float TimeToWaitBeforeShowingResetUILong { get; set; }
		/// <summary>
		/// Settings passes 0.2 seconds here and 0.5 for ResetSilentIgnoreTime.
		/// </summary>
		public float ShotSilentIgnoreTime { get; set; }
		public float ResetSilentIgnoreTime { get; set; }
		/// <summary>
		/// Settings passes one second.
		/// </summary>
		public float ResetCooldownTime { get; set; }
		/// <summary>
		/// Settings passes 3 here and also 3 for MaxPendingRowsDuringRespawn.
		/// </summary>
		public int MinNumberOfConsecutiveMatchesToCelebrate { get; set; }
		public int MaxPendingRowsDuringRespawn { get; set; }
	}
}
