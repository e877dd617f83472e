// Stand-in for Unity IAP's IAPButton (not on this machine): a purchase button whose store takes no
// payments, so every purchase attempt reports onPurchaseFailed(PurchasingUnavailable).
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
	/// <summary>Starts a purchase of its product when the Button on its object is clicked.</summary>
	public class IAPButton : MonoBehaviour
	{
		public string productId;

		OnPurchaseCompletedEvent completedEvent;
		OnPurchaseFailedEvent failedEvent;
		int eventsOwner;

		/// <summary>Called when a purchase is paid (never, unless a test marked the product paid).</summary>
		public OnPurchaseCompletedEvent onPurchaseComplete
		{
			get
			{
				this.OwnEvents();
				return this.completedEvent;
			}
			set
			{
				this.OwnEvents();
				this.completedEvent = value;
			}
		}

		/// <summary>Called when a purchase fails (every purchase here).</summary>
		public OnPurchaseFailedEvent onPurchaseFailed
		{
			get
			{
				this.OwnEvents();
				return this.failedEvent;
			}
			set
			{
				this.OwnEvents();
				this.failedEvent = value;
			}
		}

		public void SetProductId(string productId)
		{
			this.productId = productId;
		}

		/// <summary>Unity does not copy listeners added at run time to an Instantiate copy, so a copy gets events of its own.</summary>
		void OwnEvents()
		{
			if (this.eventsOwner != this.GetInstanceID())
			{
				this.completedEvent = new OnPurchaseCompletedEvent();
				this.failedEvent = new OnPurchaseFailedEvent();
				this.eventsOwner = this.GetInstanceID();
			}
		}

		void Start()
		{
			Button button = this.GetComponent<Button>();
			if (button != null)
			{
				button.onClick.AddListener(this.PurchaseProduct);
			}
		}

		/// <summary>Asks the store to buy productId; the outcome arrives in onPurchaseComplete or onPurchaseFailed.</summary>
		public void PurchaseProduct()
		{
			IAPButtonStoreManager.Instance.InitiatePurchase(this, this.productId);
		}

		public class OnPurchaseCompletedEvent : UnityEvent<Product>
		{
		}

		public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason>
		{
		}

		/// <summary>The store behind every IAPButton: it knows products by id and sells none.</summary>
		public class IAPButtonStoreManager
		{
			static readonly IAPButtonStoreManager instance = new IAPButtonStoreManager();

			readonly Dictionary<string, Product> products = new Dictionary<string, Product>();

			public static IAPButtonStoreManager Instance
			{
				get { return instance; }
			}

			/// <summary>The product with this id, unpaid unless a test marked it paid.</summary>
			public Product GetProduct(string productID)
			{
				Product product;
				if (productID == null)
				{
					return null;
				}

				if (!this.products.TryGetValue(productID, out product))
				{
					product = new Product();
					this.products[productID] = product;
				}

				return product;
			}

			/// <summary>
			/// TEST-ONLY: marks a product as paid for, as if the store had sold it. Nothing in the game
			/// or the host calls this; only a test's own call may. A purchase attempt of a product
			/// marked this way completes; every other attempt fails.
			/// </summary>
			public void MarkPaidForTest(string productID)
			{
				this.GetProduct(productID).hasReceipt = true;
			}

			internal void InitiatePurchase(IAPButton button, string productID)
			{
				Product product = this.GetProduct(productID);
				if (product != null && product.hasReceipt)
				{
					button.onPurchaseComplete.Invoke(product);
				}
				else
				{
					button.onPurchaseFailed.Invoke(product, PurchaseFailureReason.PurchasingUnavailable);
				}
			}
		}
	}
}
