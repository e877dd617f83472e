namespace Bellalin.Common.Models.Entitlements
{
	/// <summary>
	/// How much of a feature an entitlement allows.
	/// </summary>
	public enum FeatureAvailability
	{
		NotAvailable,
		TrialOnly,
		Unlocked
	}
}
