// Stand-in for Unity IAP (not on this machine): why a purchase failed.
namespace UnityEngine.Purchasing
{
	public enum PurchaseFailureReason
	{
		/// <summary>The store takes no payments (always the case here).</summary>
		PurchasingUnavailable,
	}
}
