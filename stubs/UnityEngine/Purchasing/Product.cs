// Stand-in for Unity IAP (not on this machine): a product of the store. Nothing is ever sold, so
// hasReceipt stays false unless a test marks the product paid (IAPButton.IAPButtonStoreManager.MarkPaidForTest).
namespace UnityEngine.Purchasing
{
	public class Product
	{
		/// <summary>True once the product has been paid for; nothing in the game or host sets it.</summary>
		public bool hasReceipt { get; internal set; }
	}
}
