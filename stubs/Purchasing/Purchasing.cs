// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing stand-in on this machine. It initialises with the
// products it is given and lists them; no store takes payment here, so every purchase answers unpaid
// (OnPurchaseFailed with PaymentDeclined) unless a test's own call sets StandardPurchasingModule.testPurchasesPay.
// Its store's listing (the price of each product it sells) is its own small catalog; prices are only shown.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}

	public enum PurchaseFailureReason
	{
		PurchasingUnavailable,
		ExistingPurchasePending,
		ProductUnavailable,
		SignatureInvalid,
		UserCancelled,
		PaymentDeclined,
		DuplicateTransaction,
		Unknown
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IExtensionProvider
	{
	}

	public class StandardPurchasingModule
	{
		// Set only by a test's own call: when true, purchases are paid and handed to ProcessPurchase.
		public static bool testPurchasesPay;

		static StandardPurchasingModule _instance;

		public static StandardPurchasingModule Instance()
		{
			if (_instance == null)
			{
				_instance = new StandardPurchasingModule();
			}
			return _instance;
		}
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			storeSpecificId = id;
			this.type = type;
		}

		public string id { get; }
		public string storeSpecificId { get; }
		public ProductType type { get; }
	}

	// A product's title is its id and its price the stand-in store's listing (unknown for a product it does not list).
	public class ProductMetadata
	{
		public ProductMetadata(string localizedPriceString, string localizedTitle, decimal localizedPrice, string isoCurrencyCode)
		{
			this.localizedPriceString = localizedPriceString;
			this.localizedTitle = localizedTitle;
			this.localizedPrice = localizedPrice;
			this.isoCurrencyCode = isoCurrencyCode;
		}

		public string localizedPriceString { get; }
		public string localizedTitle { get; }
		public decimal localizedPrice { get; }
		public string isoCurrencyCode { get; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
		}

		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; }
		public string transactionID { get; internal set; }
		public string receipt { get; internal set; }
	}

	public class ProductCollection
	{
		readonly Product[] _all;

		internal ProductCollection(Product[] all)
		{
			_all = all;
		}

		public Product[] all => _all;

		internal Product WithID(string id)
		{
			return _all.FirstOrDefault(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}

		public Product purchasedProduct { get; }
	}

	public class ConfigurationBuilder
	{
		readonly List<ProductDefinition> _products = new List<ProductDefinition>();

		ConfigurationBuilder()
		{
		}

		internal IEnumerable<ProductDefinition> products => _products;

		public static ConfigurationBuilder Instance(StandardPurchasingModule module)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			// A product added twice is kept once, as the store lists each id once.
			if (!_products.Any(p => p.id == id))
			{
				_products.Add(new ProductDefinition(id, type));
			}
			return this;
		}
	}

	public static class UnityPurchasing
	{
		// Paid purchases not yet confirmed; like a store, they are handed to ProcessPurchase again at the next
		// initialisation.
		static readonly List<Product> _pendingPurchases = new List<Product>();

		// the store's listing: the price in US dollars of each product it sells
		static readonly Dictionary<string, decimal> _prices = new Dictionary<string, decimal>
		{
			{ "com.example.idle.starterpack", 2.99m },
			{ "com.example.idle.hashcoinssmall", 0.99m },
			{ "com.example.idle.hashcoinsmedium", 4.99m },
			{ "com.example.idle.hashcoinslarge", 9.99m }
		};

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var controller = new StandInStoreController(listener, builder.products);
			listener.OnInitialized(controller, controller);
			foreach (Product pending in _pendingPurchases.ToArray())
			{
				Product product = controller.products.WithID(pending.definition.id);
				if (product != null)
				{
					product.transactionID = pending.transactionID;
					product.receipt = pending.receipt;
					_pendingPurchases.Remove(pending);
					controller.Deliver(product);
				}
			}
		}

		class StandInStoreController : IStoreController, IExtensionProvider
		{
			readonly IStoreListener _listener;
			readonly ProductCollection _products;

			public StandInStoreController(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
			{
				_listener = listener;
				_products = new ProductCollection(definitions
					.Select(d => new Product(d, _prices.TryGetValue(d.id, out decimal price)
						? new ProductMetadata("$" + price.ToString("0.00", CultureInfo.InvariantCulture), d.id, price, "USD")
						: new ProductMetadata(string.Empty, d.id, 0m, string.Empty)))
					.ToArray());
			}

			public ProductCollection products => _products;

			public void InitiatePurchase(string productId)
			{
				Product product = _products.WithID(productId);
				if (product == null)
				{
					_listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
					return;
				}
				if (!StandardPurchasingModule.testPurchasesPay)
				{
					_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}

				string transactionId = Guid.NewGuid().ToString("N");
				product.transactionID = transactionId;
				product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + transactionId + "\",\"ProductID\":\"" + productId + "\"}";
				Deliver(product);
			}

			internal void Deliver(Product product)
			{
				_pendingPurchases.Add(product);
				if (_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
				{
					_pendingPurchases.Remove(product);
				}
			}

			public void ConfirmPendingPurchase(Product product)
			{
				_pendingPurchases.Remove(product);
			}
		}
	}
}
