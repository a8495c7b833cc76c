using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace GarneRa
{
    /// <summary>
    /// Front for the platform store. Start hands the product ids to the store; Products stays
    /// null until the store has answered (Game waits for it before leaving LOAD) and is an empty
    /// list if the store could not start. One purchase runs at a time and its outcome goes to
    /// the callback it was submitted with.
    /// </summary>
    public class InAppPurchasesManager : Singleton<InAppPurchasesManager>, IStoreListener
    {
        /// <summary>
        /// Heart and aim packs, in the order of ShopNotification.PackageItems.
        /// </summary>
        public string[] ProductIdsConsumable = { "hearts_pack_25", "hearts_pack_60", "hearts_pack_200" };
        /// <summary>
        /// [0] removes the ads.
        /// </summary>
        public string[] ProductIdsNonConsumable = { "remove_ads" };

        private IStoreController m_storeController;
        private IExtensionProvider m_storeExtensions;
        private Action<Product, bool> m_purchaseCallback;

        public List<Product> Products { get; private set; }
        public bool PurchaseInProgress { get; private set; }

        /// <summary>
        /// Without a started store, a missing product or while another purchase runs, the
        /// callback gets a failure at once.
        /// </summary>
        public void SubmitPurchase(Product _product, Action<Product, bool> _callback)
        {
            if (m_storeController == null || _product == null || PurchaseInProgress)
            {
                _callback?.Invoke(_product, false);
                return;
            }

            PurchaseInProgress = true;
            m_purchaseCallback = _callback;
            m_storeController.InitiatePurchase(_product);
        }

        /// <summary>
        /// Reports true only when the restore brought back a non-consumable, i.e. ad removal.
        /// </summary>
        public void RestoreTransactions(Action<bool> _callback)
        {
            if (m_storeExtensions == null)
            {
                _callback(false);
                return;
            }

            m_storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(_success => _callback(_success && HasNonConsumableReceipt()));
        }

        public void OnInitialized(IStoreController _controller, IExtensionProvider _extensions)
        {
            m_storeController = _controller;
            m_storeExtensions = _extensions;
            Products = new List<Product>(_controller.products.all);
        }

        public void OnInitializeFailed(InitializationFailureReason _error)
        {
            Debug.Log("IAP store not available: " + _error);
            // An empty list still lets loading finish; the shop then keeps its buttons off.
            Products = new List<Product>();
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs _args)
        {
            FinishPurchase(_args.purchasedProduct, true);
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product _product, PurchaseFailureReason _reason)
        {
            Debug.Log("IAP purchase failed: " + _product.definition.id + " " + _reason);
            FinishPurchase(_product, false);
        }

        private void FinishPurchase(Product _product, bool _success)
        {
            // The callback is cleared before it runs, so it may start the next purchase.
            PurchaseInProgress = false;
            var callback = m_purchaseCallback;
            m_purchaseCallback = null;
            callback?.Invoke(_product, _success);
        }

        private bool HasNonConsumableReceipt()
        {
            foreach (var product in Products)
            {
                if (product.hasReceipt && Array.IndexOf(ProductIdsNonConsumable, product.definition.id) >= 0)
                {
                    return true;
                }
            }

            return false;
        }

        private void Start()
        {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var id in ProductIdsConsumable)
            {
                builder.AddProduct(id, ProductType.Consumable);
            }

            foreach (var id in ProductIdsNonConsumable)
            {
                builder.AddProduct(id, ProductType.NonConsumable);
            }

            UnityPurchasing.Initialize(this, builder);
        }
    }
}
