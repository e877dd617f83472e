namespace Bellalin.Common.Models.Settings {
	/// <summary>
	/// Tuning of the shock wave a board sends out and of its dust.
	/// </summary>
	public sealed class ShockWaveSettings {
	}
}
