// Stand-in for Unity IAP (UnityEngine.Purchasing) and its store, a billing service: it answers
// unpaid. A purchase fails with PaymentDeclined unless a test's own call has set
// StandInStore.NextPurchasePaid; then the product comes back with a receipt in the store's JSON
// form and waits for ConfirmPendingPurchase.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public class ProductDefinition
	{
		public string id;
		public ProductType type;
	}

	public class ProductMetadata
	{
		public decimal localizedPrice;
		public string localizedPriceString;
		public string isoCurrencyCode;
	}

	public class Product
	{
		public ProductDefinition definition;
		public ProductMetadata metadata;
		public string receipt;
		public string transactionID;
	}

	public class ProductCollection
	{
		internal readonly List<Product> list = new List<Product>();
		public Product WithID(string id) { return list.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreExtension { }
	public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

	public interface IAppleExtensions : IStoreExtension
	{
		void RegisterPurchaseDeferredListener(Action<Product> callback);
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		/// <summary>
		/// The modules are ignored here; Unity IAP picks its store through them.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition { id = id, type = type });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StandInStore store = new StandInStore(listener, builder);
			// The listener is called at once, before Initialize returns; Unity IAP calls it later,
			// once the store has answered.
			listener.OnInitialized(store, store);
		}
	}

	public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		// Set by the host: product prices in dollars. A product not listed costs 0, shown as "".
		public static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>();
		// Set by a test's own call only: the next purchase is paid.
		public static bool NextPurchasePaid;
		// Transaction ids that the game has confirmed.
		public static readonly List<string> Confirmed = new List<string>();

		private static readonly HashSet<string> _owned = new HashSet<string>();
		private static int _transactions;
		private readonly IStoreListener _listener;
		private readonly ProductCollection _products = new ProductCollection();

		internal StandInStore(IStoreListener listener, ConfigurationBuilder builder)
		{
			_listener = listener;
			foreach (ProductDefinition d in builder.products)
			{
				decimal price;
				bool listed = Prices.TryGetValue(d.id, out price);
				_products.list.Add(new Product
				{
					definition = d,
					metadata = new ProductMetadata
					{
						localizedPrice = price,
						localizedPriceString = listed ? "$" + price.ToString("0.00", CultureInfo.InvariantCulture) : string.Empty,
						isoCurrencyCode = "USD"
					}
				});
			}
		}

		public ProductCollection products { get { return _products; } }
		public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }
		/// <summary>
		/// The callback is never kept or called here, where Apple's store calls it for a purchase
		/// deferred by Ask to Buy.
		/// </summary>
		public void RegisterPurchaseDeferredListener(Action<Product> callback) { }

		public void InitiatePurchase(Product product)
		{
			if (!NextPurchasePaid)
			{
				_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			NextPurchasePaid = false;
			if (product.definition.type == ProductType.NonConsumable) _owned.Add(product.definition.id);
			Deliver(product);
		}

		private void Deliver(Product product)
		{
			product.transactionID = "GPA." + (++_transactions).ToString("0000", CultureInfo.InvariantCulture);
			string purchase = "{\"orderId\":\"" + product.transactionID + "\",\"productId\":\"" + product.definition.id + "\"}";
			string payload = "{\"json\":" + Quote(purchase) + ",\"signature\":\"\"}";
			product.receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":" + Quote(payload) + "}";
			if (_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
				ConfirmPendingPurchase(product);
		}

		private static string Quote(string s) { return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""; }

		public void ConfirmPendingPurchase(Product product) { Confirmed.Add(product.transactionID); }

		public void RestoreTransactions(Action<bool> callback)
		{
			foreach (Product p in _products.list.Where(p => _owned.Contains(p.definition.id)))
				Deliver(p);
			callback(true);
		}
	}
}

namespace UnityEngine.Purchasing.Security
{
	public interface IPurchaseReceipt
	{
		string productID { get; }
		string transactionID { get; }
	}

	public class IAPSecurityException : Exception
	{
		public IAPSecurityException(string message) : base(message) { }
	}

	// The repository holds no store key, so no receipt can be checked: every one is refused.
	public class CrossPlatformValidator
	{
		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			throw new IAPSecurityException("No store key to check the receipt against");
		}
	}

	// Generated key classes; here they hold no key.
	public static class GooglePlayTangle { public static byte[] Data() { return new byte[0]; } }
	public static class AppleTangle { public static byte[] Data() { return new byte[0]; } }
}
