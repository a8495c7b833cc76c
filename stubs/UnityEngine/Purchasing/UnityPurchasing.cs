// Billing stand-in for the engine's in-app purchasing (UnityEngine.Purchasing): a store that
// offers the configured products at the prices the host set, declines every payment and so has
// nothing to restore. Every request is recorded as "store".
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        /// <summary>
        /// Answers at once: OnInitialized with the configured products the store has a price
        /// for, or OnInitializeFailed when the network is unreachable or none has a price.
        /// </summary>
        public static void Initialize(IStoreListener _listener, ConfigurationBuilder _builder)
        {
            var ids = string.Join(", ", _builder.Products.Select(_definition => _definition.id));
            Host.Record("store", "initialise " + ids);

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Host.Record("store", "initialise failed: " + InitializationFailureReason.PurchasingUnavailable);
                _listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
                return;
            }

            var products = new List<Product>();
            foreach (var definition in _builder.Products)
            {
                string price;
                if (StandInStore.Prices.TryGetValue(definition.id, out price))
                {
                    products.Add(new Product(definition, new ProductMetadata(price)));
                }
            }

            if (products.Count == 0)
            {
                Host.Record("store", "initialise failed: " + InitializationFailureReason.NoProductsAvailable);
                _listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }

            var store = new Store(_listener, products.ToArray());
            _listener.OnInitialized(store, store);
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener m_listener;

            public Store(IStoreListener _listener, Product[] _products)
            {
                m_listener = _listener;
                products = new ProductCollection(_products);
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product _product)
            {
                Host.Record("store", "purchase " + _product.definition.id + ": declined");
                m_listener.OnPurchaseFailed(_product, PurchaseFailureReason.PaymentDeclined);
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(object)this;
            }

            /// <summary>The restore itself succeeds, but nothing was ever paid, so it finds nothing.</summary>
            public void RestoreTransactions(Action<bool> _callback)
            {
                Host.Record("store", "restore: nothing found");
                _callback(true);
            }
        }
    }

    /// <summary>
    /// Not the engine's API: what the host sets on the store stand-in. Cleared by
    /// Host.Reset.
    /// </summary>
    public static class StandInStore
    {
        static StandInStore()
        {
            Host.Resetting += () => Prices.Clear();
        }

        /// <summary>
        /// The store's catalogue: localized price string per product id. Products without a price
        /// are not offered.
        /// </summary>
        internal static Dictionary<string, string> Prices { get; } = new Dictionary<string, string>();

        public static void SetPrice(string _productId, string _localizedPrice)
        {
            Prices[_productId] = _localizedPrice;
        }
    }
}
