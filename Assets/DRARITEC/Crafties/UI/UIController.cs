/*
 * Keeps the scene-persistent UI state: a stack of popups, one full-version banner outside that
 * stack, cached fader instances, the back button look and the market button. ShowPopup
 * instantiates a prefab under _uiRoot, deactivates the previous top and pushes the new one, and
 * HideCurrentPopup pops it and reactivates the one beneath; CurrentPopup tracks the top. ShowFader
 * and HideFader fade faders in and out, and a scene switch also blocks purchases and closes every
 * popup. Purchase, permission and error paths end in ShowMessage, which puts a MessagePopup on the
 * stack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Crafties.InApp;
using DRARITEC.Market;
using DRARITEC.Multiresolution;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using DRARITEC.Crafties.Audio;

namespace DRARITEC.Crafties.UI
{
    public class UIController : SceneObject
    {
        public enum BackButtonType
        {
            Disabled = 0,
            Home = 1,
            Back = 2
        }

        /// <summary>
        /// Looked up by Id; ids must be unique because ShowFader uses SingleOrDefault, which throws
        /// on duplicates.
        /// </summary>
        public Fader[] FadersPrefabs;
        private UICamera _uiCamera;


        [SerializeField]
        private GameObject _uiRoot;

        [SerializeField]
        private GameObject _backButton;

        [SerializeField]
        private GameObject _marketButtonInMainScene;

        [SerializeField]
        private GameObject _marketButton;

        [SerializeField]
        private GameObject _homeSprite;

        [SerializeField]
        private GameObject _arrowSprite;

        [SerializeField]
        private GameObject _fullVersionPopupPrefab;

        [SerializeField]
        private GameObject _messagePopupPrefab;

        [SerializeField]
        private GameObject _parentControlPopup;

        private Popup _purchaseFullVersionPopup;
        /// <summary>
        /// One instance per fader id, created on first use under _uiRoot and reused afterwards.
        /// </summary>
        private List<Fader> _faders = new List<Fader>();

        /// <summary>
        /// Popups opened by ShowPopup, top first; the full-version banner is never pushed here.
        /// </summary>
        private readonly Stack<Popup> _popupsStack = new Stack<Popup>();

        public event Action OnSceneSwitchStarted;
        public event Action OnShowedPurchasePopup;

        [Dependency]
        public InAppPurchaseManager InAppManager { private get; set; }

        [Dependency]
        public MarketController MarketController { private get; set; }

        public Popup CurrentPopup { get; private set; }

        public override void Awake()
        {
            base.Awake();
            // DontDestroyOnLoad keeps the controller alive across scene loads.
            DontDestroyOnLoad(this);
            _uiCamera = GetComponentInChildren<UICamera>();
            MultiresolutionManagerSingleton.Instance.Init(MultiresolutionData.Load());
            MultiresolutionManagerSingleton.Instance.SetupCurrentResolution();
        }

        public void OnEnable()
        {
            // Paired with the removal in OnDisable, so a disabled controller stops answering
            // parental-control requests.
            MarketController.NeedParentalControl += OpenMarketParentalControl;
        }

        private void OpenMarketParentalControl()
        {
            var parentControlPopup = ShowParentalControlPopupAndReturnIt();
            // The handler removes itself when the age is confirmed, so each popup reports the pass
            // to the market once.
            parentControlPopup.AgeConfirmed += OnMarketParentalControllPassed;
        }

        private void OnMarketParentalControllPassed(ParentControlPopup parentControlPopup)
        {
            parentControlPopup.AgeConfirmed -= OnMarketParentalControllPassed;
            MarketController.OnParentalControlPassed();
        }

        private void Start()
        {
            StartCoroutine(EnableMarketButtonWhenItReady());
        }

        private IEnumerator EnableMarketButtonWhenItReady()
        {
            // Polls each frame until the market is ready; only then is the button activated here.
            yield return new WaitUntil(() => MarketController.IsReadyToShowMarket);
            _marketButton.SetActive(true);
        }

        public void OnDisable()
        {
            MarketController.NeedParentalControl -= OpenMarketParentalControl;
        }

        public void ShowMarket()
        {
            // The UI camera is off for 0.2 seconds while the market opens, so taps on the game UI
            // are not handled during that time.
            StartCoroutine(DisableUiTemporarily());
            MarketController.ShowMarket();
        }

        private IEnumerator DisableUiTemporarily()
        {
            DisableUi();
            yield return new WaitForSeconds(0.2f);
            EnableUi();
        }

        public void DisableUi()
        {
            // Disabling NGUI's UICamera stops it from dispatching input; the top popup is also
            // marked inactive.
            _uiCamera.enabled = false;
            if (CurrentPopup != null)
            {
                CurrentPopup.IsActived = false;
            }
        }

        public void EnableUi()
        {
            _uiCamera.enabled = true;
            if (CurrentPopup != null)
            {
                CurrentPopup.IsActived = true;
            }
        }

        public void HideCurrentPopup()
        {
            // Pops and hides the top popup, then makes the next one current and active; an empty
            // stack changes nothing.
            if (_popupsStack.Count > 0)
            {
                CurrentPopup = _popupsStack.Pop();
                CurrentPopup.Hide();
            }

            if (_popupsStack.Count > 0)
            {
                CurrentPopup = _popupsStack.Peek();
                CurrentPopup.IsActived = true;
            }
        }

        private void HideAllPopups()
        {
            // Hides each stacked popup, top first, without reactivating any; the full-version
            // banner is left alone.
            while (_popupsStack.Count > 0)
            {
                CurrentPopup = _popupsStack.Pop();
                CurrentPopup.Hide();
            }
        }

        public void ShowPopup(GameObject popupPrefab)
        {
            if (CurrentPopup != null)
            {
                CurrentPopup.IsActived = false;
            }
            // AddChild instantiates the prefab under _uiRoot, which must carry a Popup component;
            // Show runs before the push.
            CurrentPopup = NGUITools.AddChild(_uiRoot, popupPrefab).GetComponent<Popup>();
            CurrentPopup.Show();
            _popupsStack.Push(CurrentPopup);

        }
        
        /// <summary>
        /// Callers yield on this coroutine or start it; isSwitchScene defaults to true, so the
        /// purchase block and popup cleanup apply unless false is passed, as the print and web view
        /// popups do.
        /// </summary>
        public IEnumerator ShowFader(int id, bool isSwitchScene = true)
        {
            if (isSwitchScene)
            {
                // A scene switch blocks new purchases, and this method does not lift the block.
                InAppManager.CanStartPurchase = false;
                Debug.Log("[InAppManager] purchases temporarily cannot be started");
            }
            
            if (isSwitchScene && OnSceneSwitchStarted != null)
            {
                OnSceneSwitchStarted();
            }

            var prefab = FadersPrefabs.SingleOrDefault(p => p.Id == id);
            if (prefab == null)
            {
                Debug.LogError("Fader prefab is null");
                yield break;
            }

			if (!_faders.Exists (f => f.Id == id))
			{
				var faderInstance = Instantiate(prefab);
                _faders.Add(faderInstance);

                // Parented to the UI root with its scale reset to one.
                faderInstance.transform.SetParent(_uiRoot.transform);
                faderInstance.transform.localScale = Vector3.one;
			}
                
            var fader = _faders.SingleOrDefault(f => f.Id == prefab.Id);
            if (fader != null)
            {
                fader.FadeIn();

                // A caller yielding on this coroutine waits until the fade-in completes, checked
                // once per frame.
                while (!fader.FadeComplete)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            if (isSwitchScene)
            {
                // Popups close only after the fade-in has completed.
                HideAllPopups();
            }
        }

        public void HideFader()
        {
            StartCoroutine(HideFaderCoroutine());
        }


        private IEnumerator HideFaderCoroutine()
        {
            // Takes a snapshot of the faders that are fully faded in and fades them out one after
            // another, each after a 0.1-second pause; a fader still fading in is not in the list.
            var currentFaders = _faders.FindAll(f => f.CurrentState == Fader.FaderStates.FadedIn);
            foreach (var currentFader in currentFaders)
            {
                if (currentFader != null)
                {
                    yield return new WaitForSeconds(0.1f);
                    currentFader.FadeOut();
                    while (!currentFader.FadeComplete)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
            }
        }

        public void ShowStartAnimationCurentPopup()
        {
            CurrentPopup.StartAnimation();
        }

        public void ShowFinishAnimationCurentPopup()
        {
            CurrentPopup.FinishAnimation();
        }

        public void ShowNoInternetMessage()
        {
            ShowMessage(Localization.Get("MESSAGE_TITLE_NO_INTERNET"), Localization.Get("MESSAGE_NO_INTERNET"), MessagePopup.MessagePopupButtonEnum.CloseButton);
        }

        public void ShowPurchasePopup(GameObject prefab, string purchaseName)
        {
            // An item already bought returns at once, and OnShowedPurchasePopup is not raised.
            if (InAppManager.IsPurchased(purchaseName))
            {
                return;
            }
            
            if (!InAppManager.HasInternetConnection())
            {
                ShowNoInternetMessage();
            }
            else if (!InAppManager.Inited)
            {
                Debug.LogWarning("InAppManager not initialized");
                ShowMessage(Localization.Get("ERROR"), Localization.Get("PURCHASE_FAILED"), MessagePopup.MessagePopupButtonEnum.CloseButton);
            }
            else
            {
                // CurrentProduct is set before ShowPopup because a PurchasePopup reads it in Awake
                // while the prefab is instantiated.
                InAppManager.CurrentProduct = InAppManager.GetProductByPurchaseName(purchaseName);
                if (InAppManager.CurrentProduct == null)
                {
                    Debug.LogWarning("Product for purchase not found: " + purchaseName);
                    ShowMessage(Localization.Get("ERROR"), Localization.Get("PURCHASE_FAILED"), MessagePopup.MessagePopupButtonEnum.CloseButton);
                }
                else
                {
                    ShowPopup(prefab);
                    ShowPurchaseFullVersionPopup();
                }
            }
            // Raised after every branch past the purchased check, including the no-internet and
            // error messages.
            if (OnShowedPurchasePopup != null)
            {
                OnShowedPurchasePopup();
            }
        }

        public void ShowPurchaseFullVersionPopup()
        {
            if (!InAppManager.IsEverythingUnlocked())
            {
                // Only one banner exists at a time; it lives outside the stack, so
                // HideCurrentPopup and HideAllPopups never close it.
                if (_purchaseFullVersionPopup == null)
                {
                    _purchaseFullVersionPopup = NGUITools.AddChild(_uiRoot, _fullVersionPopupPrefab).GetComponent<Popup>();
                    _purchaseFullVersionPopup.Show();
                }
            }
        }

        public void HidePurchaseFullVersionPopup()
        {
            if (_purchaseFullVersionPopup != null)
            {
                _purchaseFullVersionPopup.Hide();
                // Clearing the field lets the next ShowPurchaseFullVersionPopup create a new
                // banner.
                _purchaseFullVersionPopup = null;
            }
        }

        public void ShowParentalControlPopup()
        {
            HidePurchaseFullVersionPopup();
            ShowPopup(_parentControlPopup);
        }

        public ParentControlPopup ShowParentalControlPopupAndReturnIt()
        {
            ShowParentalControlPopup();
            // The cast needs the parental-control prefab's Popup component to be a
            // ParentControlPopup, or it throws.
            return (ParentControlPopup)CurrentPopup;
        }

        public void ShowExternalStorageExplanation()
        {
            ShowMessage(string.Empty, Localization.Get("EXTERNAL_STORAGE_REQUEST1"), MessagePopup.MessagePopupButtonEnum.OkButton);
        }

        public void AskForExternalStorageAgain()
        {
            ShowMessage(string.Empty, Localization.Get("EXTERNAL_STORAGE_REQUEST2"), MessagePopup.MessagePopupButtonEnum.OkButton);
        }

        public void ShowCameraExplanation()
        {
            ShowMessage(string.Empty, Localization.Get("CAMERA_REQUEST1"), MessagePopup.MessagePopupButtonEnum.OkButton);
        }

        public void AskForCameraAgain()
        {
            ShowMessage(string.Empty, Localization.Get("CAMERA_REQUEST2"), MessagePopup.MessagePopupButtonEnum.OkButton);
        }

        /// <summary>
        /// EnableUi runs first so the message can be tapped even while the UI is temporarily
        /// disabled. The z of -100 puts it in front of other popups.
        /// </summary>
        public void ShowMessage(string title, string message, MessagePopup.MessagePopupButtonEnum button = MessagePopup.MessagePopupButtonEnum.OkButton)
        {
            EnableUi();
            ShowPopup(_messagePopupPrefab);
            var messagePopup = (MessagePopup)CurrentPopup;
            messagePopup.SetTitle(title);
            messagePopup.SetMessage(message);
            messagePopup.SetButton(button);
            messagePopup.transform.localPosition = new Vector3(0, 0, -100);
        }

        public void SetBackButton(BackButtonType type)
        {
            // Example: Back shows the button with the arrow sprite and the cancel sound and hides
            // the main-scene market button; Disabled hides the back button, shows the market
            // button and leaves the sprites and sound as they were.
            NGUITools.SetActive(_backButton, type != BackButtonType.Disabled);

            if (type == BackButtonType.Back)
            {
                NGUITools.SetActive(_marketButtonInMainScene, false);
            }
            else if (type == BackButtonType.Home)
            {
                NGUITools.SetActive(_marketButtonInMainScene, false);
            }
            else
            {
                NGUITools.SetActive(_marketButtonInMainScene, true);
            }

            if (type != BackButtonType.Disabled)
            {
                NGUITools.SetActive(_homeSprite, type == BackButtonType.Home);
                NGUITools.SetActive(_arrowSprite, type == BackButtonType.Back);

                var tapSound = _backButton.GetComponent<TapSound>();
                tapSound.Sound = type == BackButtonType.Home ? Sound.ButtonOrigPlay : Sound.ButtonCancel;
            }
        }

        public void ShowCamePermission()
        {
            ShowMessage(Localization.Get("CAMERA_ERROR"), Localization.Get("CAMERA_NOT_ALLOWED"), MessagePopup.MessagePopupButtonEnum.CloseButton);
        }

        public void ShowNoExternalStorageAccess()
        {
            ShowMessage(string.Empty, Localization.Get("EXTERNAL_STORAGE_NOT_ALLOWED"), MessagePopup.MessagePopupButtonEnum.CloseButton);
        }

        public void ClearDi()
        {
            SceneDependentCache.Clear();
        }
    }
}
