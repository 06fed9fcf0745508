//Stand-in for the Unity engine's in-app purchasing: a store that lists the products it was given
//and declines every payment. Nothing here completes a purchase.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable }

	public enum PurchaseProcessingResult { Complete, Pending }

	public enum InitializationFailureReason { PurchasingUnavailable }

	public enum PurchaseFailureReason { PurchasingUnavailable, PaymentDeclined }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : class;
	}

	public interface IAppleExtensions
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public class ProductDefinition
	{
		public string id, storeSpecificId;
	}

	public class Product
	{
		public ProductDefinition definition;
		public bool availableToPurchase = true;

		public Product(string id, ProductType type)
		{
			definition = new ProductDefinition { id = id, storeSpecificId = id };
		}
	}

	public class ProductCollection
	{
		internal List<Product> all = new List<Product>();

		public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;

		public PurchaseEventArgs(Product product) { purchasedProduct = product; }
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal ProductCollection products = new ProductCollection();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.all.Add(new Product(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Store store = new Store { listener = listener, products = builder.products };
			// OnInitialized is called before Initialize returns, with every product added to the
			// builder. Unity reports initialization later, once the store has answered.
			listener.OnInitialized(store, store);
		}

		//No payment goes through, and nothing is restored
		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			public IStoreListener listener;

			public ProductCollection products { get; set; }

			public void InitiatePurchase(Product product) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); }

			public T GetExtension<T>() where T : class { return this as T; }

			/// <summary>
			/// This reports success at once without asking any store, so a restore never leads to
			/// ProcessPurchase, unlike Unity, where restored items come back through it.
			/// </summary>
			public void RestoreTransactions(Action<bool> callback) { callback(true); }
		}
	}
}
