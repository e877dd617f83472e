namespace Bellalin.Common.Models.Entitlements
{
	/// <summary>
	/// An upgrade (purchase) request handed to the platform. The entitlement changes only when the
	/// platform reports the purchase; the request itself grants nothing.
	/// </summary>
	public class EntitlementRequest
	{
	}
}
