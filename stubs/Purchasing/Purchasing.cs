// Stand-in for the Unity IAP store (UnityEngine.Purchasing): initialises with the products it is given; a purchase
// answers unpaid (OnPurchaseFailed). Only a test's own call (StandInStore.paid = true) makes it pay; then
// ProcessPurchase gets the product with a receipt and a transaction id. Restore returns nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }

	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

	public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, PaymentDeclined, UserCancelled, Unknown }

	public enum PurchaseProcessingResult { Complete, Pending }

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
	}

	public interface IStoreExtension { }

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public class StandardPurchasingModule : AbstractPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

		/// <summary>
		/// The modules are ignored here; the builder only collects products.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			definitions.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id, ProductType type)
		{
			this.id = storeSpecificId = id;
			this.type = type;
		}

		public string id { get; }

		public string storeSpecificId { get; }

		public ProductType type { get; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition) { this.definition = definition; }

		public ProductDefinition definition { get; }

		/// <summary>
		/// Always true here, whatever the product.
		/// </summary>
		public bool availableToPurchase { get { return true; } }

		public bool hasReceipt { get { return receipt != null; } }

		public string receipt { get; internal set; }

		public string transactionID { get; internal set; }
	}

	public class ProductCollection
	{
		internal readonly List<Product> all = new List<Product>();

		public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product product) { purchasedProduct = product; }

		public Product purchasedProduct { get; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new StandInStore(listener);
			foreach (var d in builder.definitions)
				store.products.all.Add(new Product(d));
			// Unlike Unity IAP, which initialises asynchronously and can call OnInitializeFailed,
			// this calls OnInitialized at once, inside Initialize.
			listener.OnInitialized(store, store);
		}
	}

	/// <summary>The store itself: unpaid unless a test sets <see cref="paid"/>; it keeps the receipts it issued.</summary>
	public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
	{
		public static bool paid;

		static readonly HashSet<string> issued = new HashSet<string>();
		static int _nextTransaction;
		readonly IStoreListener _listener;

		internal StandInStore(IStoreListener listener)
		{
			_listener = listener;
			products = new ProductCollection();
		}

		public ProductCollection products { get; }

		/// <summary>True for a receipt this store issued (what the game's server checks).</summary>
		public static bool Issued(string receipt) { return receipt != null && issued.Contains(receipt); }

		public void InitiatePurchase(Product product)
		{
			if (!paid)
			{
				_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			product.transactionID = "T" + ++_nextTransaction;
			product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Product\":\"" + product.definition.id + "\"}";
			issued.Add(product.receipt);
			// The returned result is ignored: unlike Unity IAP, a Pending answer is not kept or
			// delivered again.
			_listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		/// <summary>
		/// Every extension type is answered with this store; a type it does not implement throws an
		/// invalid cast, where Unity IAP returns its own extension.
		/// </summary>
		public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

		public void RestoreTransactions(Action<bool> callback) { callback(true); }
	}
}

namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule { }

	public abstract class AbstractPurchasingModule : IPurchasingModule { }
}
