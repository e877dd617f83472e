namespace Bellalin.Common.Models.Settings {
	/// <summary>
	/// The clock of the round being played.
	/// </summary>
	public sealed class RoundSettings {
		/// <summary>Seconds since the round started.</summary>
		public float ElapsedTime { get; set; }

		/// <summary>The elapsed time in whole deciseconds, the unit time stats are kept in.</summary>
		public int ElapsedTimeAsStat {
			get { return (int)(this.ElapsedTime * 10f); }
		}
	}
}
