namespace Bellalin.Common.Models.Settings {
	public sealed class ShipSettings {
		/// <summary>
		/// Seconds a leaving player's ship stays before it drops out.
		/// </summary>
		public ShipSettings(float dropOutTime) {
			this.DropOutTime = dropOutTime;
		}

		public float DropOutTime { get; set; }
	}
}
