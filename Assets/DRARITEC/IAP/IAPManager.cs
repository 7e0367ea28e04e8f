using System;
using System.Collections.Generic;
using System.Linq;
using FenleNix;
using FenleNix.IAP;
using UnityEngine;
using SdkProduct = FenleNix.IAP.IProduct;

namespace DRARITEC.IAP
{
    /// <summary>
    /// The game's in-app layer over the SDK's in-app manager (Sdk.GetInAppPurchaseManager()). The
    /// products are the ones named at Init; the store gives their prices. A purchase first asks
    /// for the parental gate (NeedParentalControl) and goes to the store only on
    /// ContinueTransaction. The ids the store reports as owned are kept in PlayerPrefs, so they are
    /// known from Init on after a restart.
    /// </summary>
    public class IAPManager : IPurchaseListener, IRestorePurchaseListener
    {
        /// <summary>
        /// The setting (environment variable) naming the SDK backend's base URL; unset, the SDK
        /// keeps its own default.
        /// </summary>
        private const string ServerUrlSetting = "FENLENIX_SERVER_URL";

        /// <summary>
        /// The PlayerPrefs key of the owned ids, comma-separated.
        /// </summary>
        private const string OwnedKey = "DRARITEC.IAP.Owned";

        private static IAPManager _instance;

        public static IAPManager Instance
        {
            get { return _instance ?? (_instance = new IAPManager()); }
        }

        public event Action NeedParentalControl;
        public event Action InitSucceeded;
        public event Action InitFailed;
        public event Action RestoreSucceeded;
        public event Action RestoreFailed;
        public event Action<IProduct> PurchaseSucceeded;
        public event Action<IProduct> PurchaseFailed;
        public event Action<IProduct> PurchaseCanceled;

        private IInAppPurchaseManager _store;
        private readonly List<Product> _products = new List<Product>();
        private readonly HashSet<string> _owned = new HashSet<string>();
        private Product _pending;

        /// <summary>
        /// True once the store has answered the last Init successfully.
        /// </summary>
        public bool Inited { get; private set; }

        /// <summary>
        /// True from LaunchPurchase until the purchase is cancelled or the store answers.
        /// </summary>
        public bool PurchaseInProgress
        {
            get { return _pending != null; }
        }

        public bool RestoreInProgress { get; private set; }

        /// <summary>
        /// Starts the SDK for the app id, on the backend the setting names, and its in-app manager.
        /// InitSucceeded or InitFailed follows when the store has answered.
        /// </summary>
        public void Init(string appId, DefaultTimeProvider timeProvider, ProductInfo[] products)
        {
            Sdk.SetAppId(appId, Environment.GetEnvironmentVariable(ServerUrlSetting));
            Inited = false;
            _products.Clear();
            _products.AddRange(products.Select(info => new Product(this, info)));
            _owned.UnionWith(PlayerPrefs.GetString(OwnedKey, string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            _store = Sdk.GetInAppPurchaseManager();
            _store.Init(null, this).NotifyWhenFinished(task =>
            {
                Inited = task.Success;
                if (!task.Success)
                    Debug.LogWarning("Store init failed: " + task.ErrorMessage);
                else
                {
                    foreach (var product in _products)
                        product.StoreProduct = _store.GetProductById(product.Id);
                    ReadOwned();
                }
                Raise(task.Success ? InitSucceeded : InitFailed);
            });
        }

        public IEnumerable<IProduct> GetProducts()
        {
            return _products.Cast<IProduct>();
        }

        public void LaunchPurchase(IProduct product)
        {
            _pending = Find(product.Id);
            Raise(NeedParentalControl);
        }

        /// <summary>
        /// The parental gate was passed: the pending purchase goes to the store.
        /// </summary>
        public void ContinueTransaction()
        {
            if (_pending == null)
                return;

            var storeProduct = _pending.StoreProduct;
            if (storeProduct == null)
            {
                Debug.LogWarning("Product " + _pending.Id + " is not in the store");
                Finish(_pending.Id, PurchaseFailed);
                return;
            }
            _store.LaunchPurchaseFlow(storeProduct);
        }

        public void CancelTransaction()
        {
            if (_pending != null)
                Finish(_pending.Id, PurchaseCanceled);
        }

        /// <summary>
        /// Fails at once when the store has not been inited.
        /// </summary>
        public void RestorePurchases()
        {
            if (!Inited)
            {
                Debug.LogWarning("Restore failed: the store is not inited");
                Raise(RestoreFailed);
                return;
            }
            RestoreInProgress = true;
            _store.RestorePurchases(this);
        }

        void IPurchaseListener.OnPurchaseCancelled(SdkProduct product)
        {
            Finish(product.Identifier, PurchaseCanceled);
        }

        void IPurchaseListener.OnPurchaseFailed(SdkProduct product, string errorMessage)
        {
            Debug.LogWarning("Purchase of " + product.Identifier + " failed: " + errorMessage);
            Finish(product.Identifier, PurchaseFailed);
        }

        void IPurchaseListener.OnPurchaseValidationFailed(SdkProduct product)
        {
            Finish(product.Identifier, PurchaseFailed);
        }

        void IPurchaseListener.OnPurchaseSucceeded(SdkProduct product, IPurchase purchase)
        {
            _owned.Add(product.Identifier);
            ReadOwned();
            Finish(product.Identifier, PurchaseSucceeded);
        }

        void IRestorePurchaseListener.OnPurchaseRestored(SdkProduct product)
        {
            _owned.Add(product.Identifier);
        }

        void IRestorePurchaseListener.OnRestoreFinishedSuccessfully()
        {
            RestoreInProgress = false;
            ReadOwned();
            Raise(RestoreSucceeded);
        }

        void IRestorePurchaseListener.OnRestoreFailed(string errorMessage)
        {
            Debug.LogWarning("Restore failed: " + errorMessage);
            RestoreInProgress = false;
            Raise(RestoreFailed);
        }

        private void Finish(string productId, Action<IProduct> outcome)
        {
            _pending = null;
            if (outcome != null)
                outcome(Find(productId));
        }

        /// <summary>
        /// A store product the game did not name at Init is added, typed by the store.
        /// </summary>
        private Product Find(string productId)
        {
            var product = _products.FirstOrDefault(p => p.Id == productId);
            if (product == null)
            {
                var storeProduct = _store == null ? null : _store.GetProductById(productId);
                var type = storeProduct != null && storeProduct.IsConsumable ? ProductType.Consumable : ProductType.NonConsumable;
                product = new Product(this, new ProductInfo(productId, type)) { StoreProduct = storeProduct };
                _products.Add(product);
            }
            return product;
        }

        /// <summary>
        /// Adds the store's purchased non-consumables to the owned set and keeps the set.
        /// </summary>
        private void ReadOwned()
        {
            _owned.UnionWith(_store.GetPurchasedNonConsumables().Select(p => p.Identifier));
            PlayerPrefs.SetString(OwnedKey, string.Join(",", _owned.ToArray()));
            PlayerPrefs.Save();
        }

        private static void Raise(Action action)
        {
            if (action != null)
                action();
        }

        /// <summary>
        /// A product named at Init, with the store's price once the store knows it.
        /// </summary>
        private class Product : IProduct
        {
            private readonly IAPManager _manager;
            private readonly ProductInfo _info;

            public Product(IAPManager manager, ProductInfo info)
            {
                _manager = manager;
                _info = info;
            }

            public string Id { get { return _info.Id; } }
            public ProductType ProductType { get { return _info.ProductType; } }
            public bool IsPurchased { get { return _manager._owned.Contains(Id); } }
            public string LocalizedPrice { get { return StoreProduct == null ? string.Empty : StoreProduct.LocalPrice; } }
            public float Price { get { return StoreProduct == null ? 0 : StoreProduct.Price; } }
            public string Currency { get { return StoreProduct == null ? string.Empty : StoreProduct.Currency; } }

            /// <summary>
            /// The store's entry, kept when the store's init finishes.
            /// </summary>
            public SdkProduct StoreProduct { get; set; }

            public override string ToString()
            {
                return Id + " " + LocalizedPrice + (IsPurchased ? " (purchased)" : string.Empty);
            }
        }
    }
}
