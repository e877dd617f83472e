namespace Bellalin.Common.Models.Settings {
	/// <summary>
	/// How a modifier stands in a set of modifier settings.
	/// </summary>
	public enum ConfigurationModifierAvailability {
		Locked,
		Unlocked,
		Available,
		ChallengeAvailable,
		Enabled,
		Active,
		Random
	}
}
