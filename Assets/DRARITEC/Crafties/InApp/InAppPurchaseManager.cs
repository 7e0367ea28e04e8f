/*
 * Connects the game to the IAPManager singleton store. Init registers the product list, and the
 * init, purchase and restore callbacks that follow refresh a cached set of owned non-consumables.
 * Each unlock raises OnPurchaseSuccess with the content names mapped to the product id through the
 * serialized InAppInfo table. Handlers are attached in stages: init handlers come first and are
 * swapped for purchase handlers only once init succeeds, while restore handlers live for a single
 * RestorePurchases call. Queries such as IsPurchased, GetPurchases and RandomLockedInapp combine
 * that cache with promo unlocks from PromoContentProvider, and UI feedback after a purchase runs
 * only while the world map is loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Crafties.Statistics;
using DRARITEC.Crafties.UI;
using DRARITEC.Generic.Extensions;
using DRARITEC.IAP;
using NodeCanvas.StateMachines;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.Crafties.InApp
{
    public class InAppPurchaseManager : SceneObject
    {
        public enum InAppObject
        {
            Location,
            Character,
        }

        private const string PublicKey = "YOUR_LICENSE_PUBLIC_KEY";

        /// <summary>
        /// Maps content names (PurchaseObj) to store ids; several entries may share one id, so a
        /// single product can unlock several content names.
        /// </summary>
        [SerializeField] private InAppInfo[] _inAppInfos;


        public event Action OnInited;
        public event Action<string[], bool> OnPurchaseSuccess;
        public event Action<bool> OnRestorePurchaseFinished;

        /// <summary>
        /// Deferred LINQ query over the store's products, so IsPurchased is re-read on each
        /// enumeration; it stays null until Init first assigns it.
        /// </summary>
        private IEnumerable<IProduct> PurchasedNonConsumables { get; set; }

        [Dependency]
        public UIController UiController { private get; set; }

        [Dependency]
        public PromoContentProvider PromoContentProvider { private get; set; }

        [Dependency("UiFsm")]
        public FSMOwner UiFsm { private get; set; }

        [Dependency]
        public StatsCollector Stats { private get; set; }

        public IProduct CurrentProduct { get; set; }

        public bool Inited
        {
            get { return IAPManager.Instance.Inited; }
        }

        public bool PurchaseInProgress
        {
            get { return IAPManager.Instance.PurchaseInProgress; }
        }

        public bool RestoreInProgress
        {
            get { return IAPManager.Instance.RestoreInProgress; }
        }

        private bool _canStartPurchase;
        /// <summary>
        /// Set when the store asks for parental control before purchases may start; cleared once
        /// the check is actually shown.
        /// </summary>
        private bool _purchaseInQueue;

        public bool CanStartPurchase
        {
            get { return _canStartPurchase; }
            set
            {
                _canStartPurchase = value;
                // Turning the flag on replays a queued parental-control request, so a request that
                // arrived early is not lost; turning it off leaves the queue as it is.
                if (_canStartPurchase && _purchaseInQueue)
                {
                    NeedParentalControl();
                }
            }
        }

        public IEnumerable<string> GetPurchases()
        {
            List<string> result = new List<string>();

            // With everything unlocked, every mapped content name is returned, including repeats
            // that share an id, without consulting the cache.
            if (IsEverythingUnlocked())
            {
                return _inAppInfos.Select(i => i.PurchaseObj).ToArray();
            }
            // Requires PurchasedNonConsumables to be assigned, so Init must have run first.
            foreach (var iAppPurchase in PurchasedNonConsumables)
            {
                var product = iAppPurchase;
                // One owned id can yield several content names; an id mapped by three entries adds
                // all three.
                var res = _inAppInfos.Where(p => p.PurchaseIdendificator == product.Id).Select(p => p.PurchaseObj)
                                    .ToArray();
                result.AddRange(res);
            }

            // Distinct removes a name added twice when two owned ids map to that same name.
            return result.Distinct();
        }

        public override void Awake()
        {
            base.Awake();
            // Keeps the manager, and with it its store subscriptions, alive across scene loads.
            DontDestroyOnLoad(gameObject);
        }

        public void OnDestroy()
        {
            // Removes every handler this class can attach; removing a handler that was never added
            // leaves a C# event unchanged.
            UnsubscribeInit();
            UnsubscribePurchase();
            UnsubscribeRestore();
            IAPManager.Instance.NeedParentalControl -= NeedParentalControl;
        }

        public void Init()
        {
            Debug.Log("Init IAPManager");
            // Parental-control and init handlers are attached before IAPManager.Init so callbacks
            // raised while it runs are not missed.
            SubscribeParentControl();
            SubscribeInit();
            const string appid = "4";
            IAPManager.Instance.Init(appid, new DefaultTimeProvider(), new ProductInfo[]
            {
                new ProductInfo("com.fenbemex.papermates.unlock_garden", ProductType.NonConsumable),
                new ProductInfo("com.fenbemex.papermates.unlock_island", ProductType.NonConsumable),
                new ProductInfo("com.fenbemex.papermates.unlock_repairroom", ProductType.NonConsumable),
                new ProductInfo("com.fenbemex.papermates.unlock_ariroom", ProductType.NonConsumable),
                new ProductInfo("com.fenbemex.papermates.char_pack1", ProductType.NonConsumable),
                new ProductInfo("com.fenbemex.papermates.char_pack2", ProductType.NonConsumable),
                new ProductInfo("com.fenbemex.papermates.full_version", ProductType.NonConsumable)
            });

            // Builds the owned cache from whatever the store reports right after Init;
            // InitSucceeded refreshes it again later.
            UpdatePurchasedNonConsumables();

            // A full-version owner gets every still-unpurchased product announced without effects,
            // and the per-product loop is skipped.
            if (IsFullVersionPurchased())
            {
                Debug.LogWarning("Everything unlocked");
                UnlockAllPurchases(false);
                return;
            }

            // Replays an unlock event, without effects, for each product already owned so
            // listeners restore content at startup.
            foreach (var iAppPurchase in PurchasedNonConsumables)
            {
                ProductUnlocked(iAppPurchase.Id, false);
            }
        }

        public void Purchase(IProduct product)
        {
            if (product == null)
            {
                Debug.LogWarning("Trying to purchase null product");
                return;
            }

            // StartPurchase is recorded before the store call and is matched later by
            // SuccessPurchase or DenyPurchase in the store callbacks.
            Stats.StartPurchase(product);
            IAPManager.Instance.LaunchPurchase(product);
        }

        /// <summary>
        /// Coroutine that waits half a second, then resolves the content name; an unmapped name
        /// ends in the null-product warning of the overload above.
        /// </summary>
        public IEnumerator Purchase(string productName)
        {
            yield return new WaitForSeconds(0.5f);
            Purchase(GetProductByPurchaseName(productName));
        }

        public void RestorePurchases()
        {
            if (IAPManager.Instance.RestoreInProgress)
            {
                Debug.LogWarning("Restore already in progress");
                return;
            }

            // Restore handlers are attached per call and detached by RestoreSucceeded or
            // RestoreFailed; the in-progress guard above keeps them from being added twice.
            SubscribeRestore();
            IAPManager.Instance.RestorePurchases();
        }

        /// <summary>
        /// Checks run in order: promo unlock, then full version, then table mapping, then store
        /// state.
        /// </summary>
        public bool IsPurchased(string purchaseName)
        {
            if (PromoContentProvider.IsUnlocked(purchaseName))
            {
                return true;
            }

            if (IsFullVersionPurchased())
            {
                return true;
            }

            string idendificator = GetProductIdByPurchaseName(purchaseName);
            // A content name with no mapping, or one mapped to an empty id, counts as purchased
            // and is treated as free content.
            if (string.IsNullOrEmpty(idendificator))
            {
                return true;
            }

            IProduct product =
                IAPManager.Instance.GetProducts().FirstOrDefault(p => p.Id == idendificator);
            if (product != null)
            {
                // Reads the store product directly rather than the cache; an id the store does not
                // know yields false.
                return product.IsPurchased;
            }

            return false;
        }

        private string GetProductIdByPurchaseName(string purchaseObj)
        {
            Debug.Log("Getting product id for purchase " + purchaseObj);
            var inApp = _inAppInfos.FirstOrDefault(inApp => inApp.PurchaseObj == purchaseObj);

            if(inApp != null)
                return inApp.PurchaseIdendificator;

            return null;
        }

        public IProduct GetProductByPurchaseName(string purchaseName)
        {
            string id = GetProductIdByPurchaseName(purchaseName);
            if (id != null)
            {
                return IAPManager.Instance.GetProducts().FirstOrDefault(p => p.Id == id);
            }

            Debug.LogWarning("Product for purchase " + purchaseName + " not found");

            return null;
        }

        public IEnumerable<IProduct> GetProducts()
        {
            return IAPManager.Instance.GetProducts();
        }

        /// <summary>
        /// Returns false until the cache exists; otherwise counts the distinct ids owned either
        /// through the store or through promo-unlocked content names.
        /// </summary>
        public bool IsEverythingUnlocked()
        {
            if (PurchasedNonConsumables == null)
            {
                return false;
            }

            if (IsFullVersionPurchased())
            {
                return true;
            }
            var unlocked = PromoContentProvider.GetUnlockedContent();
            var addResult = new List<string>();
            foreach (var un in unlocked)
            {
                string str = un;
                addResult.AddRange(
                        _inAppInfos.Where(inap => inap.PurchaseObj == str).Select(inap => inap.PurchaseIdendificator)
                                  .ToList());
            }
            var result = addResult.Concat(PurchasedNonConsumables.Select(p => p.Id)).Distinct().ToList();
            int count = result.Distinct().Count();
            var iAppCount = _inAppInfos.Select(i => i.PurchaseIdendificator).Distinct().Count();
            // Counts as unlocked when the owned count is one less than the distinct ids in the
            // table; a table with 7 distinct ids needs 6 owned. The full-version case has already
            // returned above.
            return iAppCount - 1 == count;
        }

        /// <summary>
        /// Coroutine for the UI state machine: it stops with a message when offline or
        /// uninitialised, otherwise waits half a second and sends ProceedPurchase.
        /// </summary>
        public IEnumerator CheckPurchasePreconditions()
        {
            if (!HasInternetConnection())
            {
                UiController.ShowNoInternetMessage();
                yield break;
            }

            if (!Inited)
            {
                Debug.LogWarning("InAppManager not initialized");
                UiController.ShowMessage(Localization.Get("ERROR"), Localization.Get("PURCHASE_FAILED"),
                    MessagePopup.MessagePopupButtonEnum.CloseButton);
                yield break;
            }
        
            yield return new WaitForSeconds(0.5f);
            UiFsm.SendEvent("ProceedPurchase");

        }

        public void GetFullVersion()
        {
            if (!HasInternetConnection())
            {
                UiController.ShowNoInternetMessage();
                return;
            }

            if (!Inited)
            {
                Debug.LogWarning("InAppManager not initialized");
                UiController.ShowMessage(Localization.Get("ERROR"), Localization.Get("PURCHASE_FAILED"),
                    MessagePopup.MessagePopupButtonEnum.CloseButton);
                return;
            }
            // Looks up the Full_version content name in the serialized table, so that entry must
            // exist for the purchase to start.
            StartCoroutine(Purchase("Full_version"));
        }

        public void CancelTransaction()
        {
            IAPManager.Instance.CancelTransaction();
        }

        public void ContinueTransaction()
        {
            IAPManager.Instance.ContinueTransaction();
        }

        public bool HasInternetConnection()
        {
            // Any reachability other than NotReachable counts as online; no actual request is
            // made.
            return Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork ||
                    Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        /// <summary>
        /// Returns the content name of a random locked item of the given kind, or an empty string
        /// when the full version is owned or nothing is locked.
        /// </summary>
        public string RandomLockedInapp(InAppObject inAppObjectType)
        {
            if (IsFullVersionPurchased())
            {
                return string.Empty;
            }
            
                // Keeps entries whose name starts with LOC_ for locations or CHA_ for characters
                // and whose id is not owned, then keeps only the first entry per id, so two LOC_
                // entries sharing one id count once.
                var purchases =
                        _inAppInfos.Where(
                                p =>
                                p.PurchaseObj.StartsWith((inAppObjectType == InAppObject.Location) ? "LOC_" : "CHA_") &&
                                PurchasedNonConsumables.All(purchased => purchased.Id != p.PurchaseIdendificator))
                                  .GroupBy(p => p.PurchaseIdendificator).Select(g => g.First()).ToArray(); //distinct


                List<InAppInfo> lockeds = new List<InAppInfo>();
                foreach (InAppInfo purchase in purchases)
                {
                    // Promo-unlocked content is treated as owned even though its store id is not
                    // purchased.
                    if (!PromoContentProvider.IsUnlocked(purchase.PurchaseObj))
                    {
                        lockeds.Add(purchase);
                    }
                }

                if (!lockeds.Any())
                {
                    return string.Empty;
                }
                return lockeds.RandomElement().PurchaseObj;
        }

        private bool IsFullVersionPurchased()
        {
            // Looks only in the cached owned set, not in promo unlocks, and requires that cache to
            // be assigned.
            IProduct product =
                            PurchasedNonConsumables.FirstOrDefault(p => p.Id == "com.fenbemex.papermates.full_version");
            return product != null;
        }

        private void SubscribeParentControl()
        {
            IAPManager.Instance.NeedParentalControl += NeedParentalControl;
        }

        private void SubscribeInit()
        {
            IAPManager.Instance.InitSucceeded += InitSucceeded;
            IAPManager.Instance.InitFailed += InitFailed;
        }

        private void UnsubscribeInit()
        {
            IAPManager.Instance.InitSucceeded -= InitSucceeded;
            IAPManager.Instance.InitFailed -= InitFailed;
        }

        private void SubscribePurchase()
        {
            IAPManager.Instance.PurchaseSucceeded += PurchaseSucceeded;
            IAPManager.Instance.PurchaseFailed += PurchaseFailed;
            IAPManager.Instance.PurchaseCanceled += PurchaseCanceled;
            PromoContentProvider.OnActivationSuccess += OnActivationSuccess;
        }

        private void UnsubscribePurchase()
        {
            IAPManager.Instance.PurchaseSucceeded -= PurchaseSucceeded;
            IAPManager.Instance.PurchaseFailed -= PurchaseFailed;
            IAPManager.Instance.PurchaseCanceled -= PurchaseCanceled;
            PromoContentProvider.OnActivationSuccess -= OnActivationSuccess;
        }

        private void SubscribeRestore()
        {
            IAPManager.Instance.RestoreSucceeded += RestoreSucceeded;
            IAPManager.Instance.RestoreFailed += RestoreFailed;
        }

        private void UnsubscribeRestore()
        {
            IAPManager.Instance.RestoreSucceeded -= RestoreSucceeded;
            IAPManager.Instance.RestoreFailed -= RestoreFailed;
        }

        private void InitSucceeded()
        {
            // Init handlers fire once; purchase handlers are attached only after a successful
            // init, so a failed init leaves purchase callbacks unheard.
            UnsubscribeInit();
            SubscribePurchase();
            UpdatePurchasedNonConsumables();
            if (OnInited != null)
            {
                OnInited();
            }
            Debug.Log("OnInited succeeded");
        }

        private void InitFailed()
        {
            UnsubscribeInit();
            // OnInited fires on failure too, so listeners have to read Inited to tell the two
            // cases apart.
            if (OnInited != null)
            {
                OnInited();
            }
            Debug.Log("OnInited fired");
        }

        private void PurchaseSucceeded(IProduct product)
        {
            Debug.Log("Purchase succeeded: " + product);
            Stats.SuccessPurchase(product);
            // Stats and the cache update in any scene; the UI event and the unlock events are
            // skipped when the world map is not loaded.
            UpdatePurchasedNonConsumables();
            if (!WorldMapPopup.WorldMapLoaded)
            {
                return;
            }
            UiFsm.SendEvent("PurchaseSuccess");
            // The full version unlocks every store product not reported as purchased; any other id
            // unlocks only its own mapped content names.
            if (product.Id == "com.fenbemex.papermates.full_version")
            {
                UnlockAllPurchases();
            }
            else
            {
                ProductUnlocked(product.Id);
            }
            UiController.HideFader();
        }

        private void NeedParentalControl()
        {
            // Raised by the store; when purchases may not start yet, the request is queued and
            // replayed by the CanStartPurchase setter.
            if (_canStartPurchase)
            {
                Debug.Log("[Parental Control Started]");
                UiFsm.SendEvent("PurchaseProductWithParentalControl");

                ParentControlPopup parentControlPopup = UiController.ShowParentalControlPopupAndReturnIt();
                // The fader appears only after the popup confirms the age.
                parentControlPopup.AgeConfirmed += ShowFader;
                _purchaseInQueue = false;
            }
            else
            {
                _purchaseInQueue = true;
            }
        }

        private void ShowFader(ParentControlPopup parentControlPopup)
        {
            // Detaches itself so each popup shows the fader at most once.
            parentControlPopup.AgeConfirmed -= ShowFader;
            StartCoroutine(UiController.ShowFader(2, false));
        }

        private void UnlockAllPurchases(bool withEffect = true)
        {
            var products = IAPManager.Instance.GetProducts();
            // Ids come from products the store reports as unpurchased, so content of products
            // already owned is not announced again.
            List<string> result = products.Where(p => !p.IsPurchased).Select(p => p.Id).ToList();
            foreach (var p in result)
            {
                ProductUnlocked(p, withEffect);
            }
        }


        private void PurchaseFailed(IProduct product)
        {
            Stats.DenyPurchase(product);
            // The denial is recorded before the world-map check, as in PurchaseCanceled.
            if (!WorldMapPopup.WorldMapLoaded)
            {
                return;
            }
            UiController.HideFader();
            UiController.ShowMessage(Localization.Get("ERROR"), Localization.Get("PURCHASE_FAILED"),
                MessagePopup.MessagePopupButtonEnum.CloseButton);
        }

        private void PurchaseCanceled(IProduct product)
        {
            Debug.Log("Purchase cancelled: " + product);
            Stats.DenyPurchase(product);
            if (!WorldMapPopup.WorldMapLoaded)
            {
                return;
            }
            UiFsm.SendEvent("PurchaseCancel");
            UiController.HideFader();
        }

        private void RestoreSucceeded()
        {
            // Restore handlers are detached first so the next RestorePurchases call can attach
            // them again.
            UnsubscribeRestore();
            Debug.Log("Restore finished successfully");
            UpdatePurchasedNonConsumables();
            if (OnRestorePurchaseFinished != null)
            {
                OnRestorePurchaseFinished(true);
            }

            // Replays unlock events without effects for every owned product, after listeners have
            // heard the restore result.
            foreach (IProduct purchasedInapp in PurchasedNonConsumables)
                ProductUnlocked(purchasedInapp.Id, false);
        }

        private void RestoreFailed()
        {
            UnsubscribeRestore();
            if (OnRestorePurchaseFinished != null)
            {
                OnRestorePurchaseFinished(false);
            }
        }

        private void OnActivationSuccess(string[] obj)
        {
            // A promo activation can change IsEverythingUnlocked, so the refresh also rechecks
            // whether to hide the full-version popup.
            UpdatePurchasedNonConsumables();
        }

        private void UpdatePurchasedNonConsumables()
        {
            // Covers only purchased non-consumables; the query is evaluated again each time it is
            // enumerated, once by Count below and again by the loop after it.
            PurchasedNonConsumables = IAPManager.Instance.GetProducts().Where(
                    p => p.IsPurchased && p.ProductType == ProductType.NonConsumable);

            Debug.Log("Purchased non-consumables: " + PurchasedNonConsumables.Count());
            foreach (IProduct iAppProduct in PurchasedNonConsumables)
            {
                Debug.Log(iAppProduct.ToString());
            }

            // Hides the full-version offer once every product is owned through the store or
            // through promo unlocks.
            if (IsEverythingUnlocked())
            {
                UiController.HidePurchaseFullVersionPopup();
            }
        }

        private void ProductUnlocked(string productId, bool withEffect = true)
        {
            // Content names are gathered only when someone listens; a product id missing from the
            // table raises the event with an empty array.
            if (OnPurchaseSuccess != null)
            {
                var locationsInProduct =
                        _inAppInfos.Where(p => p.PurchaseIdendificator == productId).Select(p => p.PurchaseObj)
                                  .ToArray();
                OnPurchaseSuccess(locationsInProduct, withEffect);
            }
        }
    }
}
