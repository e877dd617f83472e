namespace Bellalin.Common.Models.Settings {
	/// <summary>
	/// The anti-aliasing a platform renders with.
	/// </summary>
	public enum AntiAliasingType {
		MULTI_SAMPLE_FOUR
	}
}
