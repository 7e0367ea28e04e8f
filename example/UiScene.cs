/*
 * Builds the UI side of the boot scene on a given root and under a hidden holder, so that
 * UIController and the UI state machine can later clone prefabs from there. Build must run first.
 * It wires the back button, creates the inactive holder that survives scene loads, then has each
 * private builder add one prefab under that holder. Three of these prefabs go straight into the
 * controller's own fields; the rest are found later by name through Prefab, which Hints also uses.
 * All builders share BootScene's Make, Button, Set and Internal helpers to create child objects,
 * hook clicks, fill named fields and name types.
 */
using System;
using DRARITEC.Config;
using DRARITEC.Crafties.Audio;
using DRARITEC.Crafties.CharEditor;
using DRARITEC.Crafties.UI;
using UnityEngine;
using static Example.BootScene;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// The UI part of the boot scene, as the Unity scene references it: the back button's parts,
    /// the language pick, and the prefabs that UIController and the UI state machine instantiate,
    /// kept under an inactive "UiPrefabs" object as assets are kept out of the scene. The state
    /// machine's prefabs (settings, purchase offer, character panel, start, credits) and the
    /// locations' hint bubble are found with Prefab(name).
    /// </summary>
    public static class UiScene
    {
        /// <summary>
        /// The holder that Build creates. It stays null until Build runs, so Prefab and Hints
        /// depend on Build having been called first.
        /// </summary>
        static GameObject _prefabs;

        public static void Build(UIController controller, GameObject root)
        {
            root.AddComponent<LocalizationInitializer>();
            // Transform.Find returns null when the root has no direct child named BackButton, and
            // reading gameObject on that null throws a NullReferenceException.
            var back = root.transform.Find("BackButton").gameObject;
            back.AddComponent<UIButton>();
            // The event name sent here matches the method that the popups' close buttons target
            // below, OnBackPressed.
            back.AddComponent<FSMClickSenderString>().SetEventName("OnBackPressed");
            back.AddComponent(Internal("UI.AndroidBackButtonHandler"));

            // The holder is made inactive before anything is added, so no prefab's components wake
            // while they sit in it. DontDestroyOnLoad applies because the holder is a root object.
            _prefabs = new GameObject("UiPrefabs");
            _prefabs.SetActive(false);
            Object.DontDestroyOnLoad(_prefabs);
            controller.FadersPrefabs = new[] { Fader("SceneFader", 1), Fader("BusyFader", 2) };
            // Only these three prefabs are stored in the controller's fields. The five builders
            // after them just leave their prefab in the holder for Prefab(name) to find.
            BootScene.Set(controller, "_messagePopupPrefab", MessagePopup());
            BootScene.Set(controller, "_parentControlPopup", ParentControlPopup());
            BootScene.Set(controller, "_fullVersionPopupPrefab", FullVersionPopup());
            PurchasePopup();
            SettingsPopup();
            CharacterPanelPopup();
            StartPopup();
            CreditsPopup();
            Hint();
        }

        /// <summary>
        /// Looks a prefab up by the name it was given to Make, such as "Hint" or "StartPopup",
        /// among the holder's objects.
        /// </summary>
        public static GameObject Prefab(string name)
        {
            return BootScene.Prefab(_prefabs, name);
        }

        /// <summary>A location's hint manager, giving bubbles to the characters of the scene.</summary>
        public static HintManager Hints(GameObject staticRoot)
        {
            var go = new GameObject("HintManager");
            // The object stays inactive until both fields are set. Unity defers Awake and OnEnable
            // for components added to an inactive object, so the manager first wakes with its hint
            // prefab and static root already in place.
            go.SetActive(false);
            var manager = go.AddComponent<HintManager>();
            BootScene.Set(manager, "_hintPrefab", Prefab("Hint"));
            BootScene.Set(manager, "_staticRoot", staticRoot);
            go.SetActive(true);
            return manager;
        }

        static Fader Fader(string name, int id)
        {
            var go = Make(name, _prefabs, typeof(UISprite), typeof(TweenColor), typeof(Fader));
            var tween = go.GetComponent<TweenColor>();
            tween.from = Color.clear;
            tween.to = Color.black;
            tween.duration = 0.3f;
            // Disabled so the fade waits to be played, instead of running from clear to black over
            // 0.3 seconds as soon as a clone is enabled.
            tween.enabled = false;
            var fader = go.GetComponent<Fader>();
            fader.Id = id;
            return fader;
        }

        /// <summary>Buttons in the order of MessagePopupButtonEnum; each one closes the message.</summary>
        static GameObject MessagePopup()
        {
            var go = Make("MessagePopup", _prefabs, typeof(MessagePopup));
            var popup = go.GetComponent<MessagePopup>();
            BootScene.Set(popup, "_titleLabel", Make("Title", go, typeof(UILabel)).GetComponent<UILabel>());
            BootScene.Set(popup, "_messageLabel", Make("Message", go, typeof(UILabel)).GetComponent<UILabel>());
            // The _buttons field is read by position, so this array's order must follow
            // MessagePopupButtonEnum. The third slot, RotateButton, is a bare object made without
            // a click target.
            BootScene.Set(popup, "_buttons", new[]
            {
                Button(go, "OkButton", popup, "OnBackPressed", true), Button(go, "CloseButton", popup, "OnBackPressed", true),
                Make("RotateButton", go), Button(go, "SettingsButton", popup, "OnBackPressed", true),
            });
            return go;
        }

        static GameObject ParentControlPopup()
        {
            var go = Make("ParentControlPopup", _prefabs, typeof(ParentControlPopup));
            var popup = go.GetComponent<ParentControlPopup>();
            BootScene.Set(popup, "_questionLabel", Make("Question", go, typeof(UILabel)).GetComponent<UILabel>());
            BootScene.Set(popup, "_answerInput", Make("Answer", go, typeof(UIInput)).GetComponent<UIInput>());
            Button(go, "ConfirmButton", popup, "ConfirmAge");
            Button(go, "CloseButton", popup, "OnBackPressed", true);
            return go;
        }

        /// <summary>The banner's "Center" panel, 130 high, slides up into view.</summary>
        static GameObject FullVersionPopup()
        {
            var go = Make("PurchaseFullVersionPopup", _prefabs, typeof(PurchaseFullVersionPopup));
            // Neither from nor to is set on this TweenPosition, so both keep the tween's defaults.
            // Like the fader's tween, it is disabled until played.
            var center = Make("Center", go, typeof(UISprite), typeof(TweenPosition));
            center.GetComponent<UISprite>().height = 130;
            var tween = center.GetComponent<TweenPosition>();
            tween.duration = 0.3f;
            tween.enabled = false;
            return go;
        }

        /// <summary>One entry per store product, named after its id's last part.</summary>
        static void PurchasePopup()
        {
            var go = Make("PurchasePopup", _prefabs, typeof(PurchasePopup));
            var popup = go.GetComponent<PurchasePopup>();
            BootScene.Set(popup, "_sprite", Make("Picture", go, typeof(UISprite)).GetComponent<UISprite>());
            BootScene.Set(popup, "_priceLabel", Make("Price", go, typeof(UILabel)).GetComponent<UILabel>());
            BootScene.Set(popup, "_titleLabel", Make("Title", go, typeof(UILabel)).GetComponent<UILabel>());
            BootScene.Set(popup, "_badgeLabel", Make("Badge", go, typeof(UILabel)).GetComponent<UILabel>());
            // Array.ConvertAll keeps the order and count of Products, so an empty product list
            // gives no entries. For a product "Pack" this gives ProductId ProductPrefix + "Pack",
            // sprite "GUI_Purchase_Pack", and keys "INAPP_TITLE_PACK" and "INAPP_BADGE_PACK". Only
            // the two keys are upper-cased.
            BootScene.Set(popup, "_entries", Array.ConvertAll(BootScene.Products, p => new PurchasePopup.Entry
            {
                ProductId = BootScene.ProductPrefix + p.Product, SpriteName = "GUI_Purchase_" + p.Product,
                TitleKey = "INAPP_TITLE_" + p.Product.ToUpperInvariant(), BadgeKey = "INAPP_BADGE_" + p.Product.ToUpperInvariant(),
            }));
            Button(go, "BuyButton", popup, "OnBuyPressed");
            Button(go, "CloseButton", popup, "OnBackPressed", true);
        }

        static void SettingsPopup()
        {
            var go = Make("SettingsPanelPopup", _prefabs, typeof(SettingsPanelPopup));
            var popup = go.GetComponent<SettingsPanelPopup>();
            // NGUI's EventDelegate finds the target method by its string name. Renaming
            // OnCheckSettingsSound or OnCheckSettingsMusic therefore breaks these toggles without
            // a compile error.
            Make("SoundButton", go, typeof(UIToggle)).GetComponent<UIToggle>().onChange.Add(new EventDelegate(popup, "OnCheckSettingsSound"));
            Make("MusicButton", go, typeof(UIToggle)).GetComponent<UIToggle>().onChange.Add(new EventDelegate(popup, "OnCheckSettingsMusic"));
            // Button returns the button's object, so the manual button also carries an
            // HtmlPagePopup component.
            Button(go, "ButtonManual", popup, "ShowManualButtonPressed").AddComponent<HtmlPagePopup>();
            Button(go, "ButtonRestoreInapps", popup, "RestoreInApps");
            Button(go, "ButtonPrivacyPolicy", popup, "ShowConfidentialPoliceButtonPressed");
            Button(go, "ButtonUserAgreement", popup, "ShowUserAgreementButtonPressed");
            Button(go, "ButtonPromocodes", popup, "ShowPromotionalCodesButtonPressed");
            Button(go, "CloseButton", popup, "OnBackPressed", true);
            Make("Version", go, typeof(UILabel), Internal("UI.VersionLabel"));
            var platform = Make("Platform", go);
            // UiPlatformSpecific gets one child object per platform group, IosAndroid and
            // WindowsPhone, both placed under Platform.
            var specific = platform.AddComponent(Internal("UI.UiPlatformSpecific"));
            BootScene.Set(specific, "_iosAndroid", Make("IosAndroid", platform));
            BootScene.Set(specific, "_windowsPhone", Make("WindowsPhone", platform));
        }

        /// <summary>The panel slides open with its tween; icons go in the scroll view's grid.</summary>
        static void CharacterPanelPopup()
        {
            var go = Make("CharacterPanelPopup", _prefabs, typeof(TweenPosition), typeof(CharacterPanelTweener), typeof(CharacterPanelPopup));
            var tween = go.GetComponent<TweenPosition>();
            tween.to = new Vector3(0, 200, 0);
            tween.duration = 0.3f;
            tween.enabled = false;
            // CharacterPanelTweener drives the panel through this same TweenPosition, so the to
            // value and duration set above are what it plays.
            BootScene.Set(go.GetComponent<CharacterPanelTweener>(), "_tweener", tween);
            // The panel's strip, below the screen until the panel opens; its collider takes NGUI's events.
            var strip = Make("Background", go, new Vector2(0, -460), typeof(UISprite), typeof(BoxCollider)).GetComponent<UISprite>();
            strip.width = 1280;
            strip.height = 200;
            var popup = go.GetComponent<CharacterPanelPopup>();
            var view = Make("ScrollView", go, typeof(UIScrollView));
            Make("Grid", view, typeof(UIGrid));
            BootScene.Set(popup, "_scrollView", view.GetComponent<UIScrollView>());
            // Both icon prefabs come from the same CharacterIcon layout, so they differ only by
            // their object name.
            BootScene.Set(popup, "_characterIconPrefab", CharacterIcon("CharacterPanelIcon"));
            BootScene.Set(popup, "_characterLockedIconPrefab", CharacterIcon("CharacterPanelLockedIcon"));
            // The unlock effect is an empty object kept in the holder, with no components added
            // here.
            BootScene.Set(popup, "_unlockCharFX", Make("UnlockCharFX", _prefabs));
        }

        static GameObject CharacterIcon(string name)
        {
            var go = Make(name, _prefabs, typeof(CharacterPanelIcon));
            var icon = go.GetComponent<CharacterPanelIcon>();
            // _character receives the GameObject itself, while the three slot fields receive their
            // CharacterSlotView components.
            BootScene.Set(icon, "_character", Make("Character", go, typeof(UISprite)));
            BootScene.Set(icon, "_characterSlotLeftHand", Make("LeftHand", go, typeof(CharacterSlotView)).GetComponent<CharacterSlotView>());
            BootScene.Set(icon, "_characterSlotRightHand", Make("RightHand", go, typeof(CharacterSlotView)).GetComponent<CharacterSlotView>());
            BootScene.Set(icon, "_characterSlotHead", Make("Head", go, typeof(CharacterSlotView)).GetComponent<CharacterSlotView>());
            return go;
        }

        static void StartPopup()
        {
            var go = Make("StartPopup", _prefabs, typeof(StartPopup));
            BootScene.Set(go.GetComponent<StartPopup>(), "_progressBar", Make("ProgressBar", go, typeof(UIProgressBar)).GetComponent<UIProgressBar>());
        }

        /// <summary>A list, and the label templates UiCreditsBuilder clones into it.</summary>
        static void CreditsPopup()
        {
            var go = Make("CreditsPopup", _prefabs, typeof(WindowPopup));
            // The three label templates are siblings of List, not children of it. UIGrid positions
            // only its own children, so it arranges only the clones put into List.
            Make("List", go, typeof(UIGrid));
            foreach (var template in new[] { "Department", "Name", "CompanyName" })
            {
                Make(template, go, typeof(UILabel));
            }
            // CreditsPopup has no popup class of its own; its close button targets the generic
            // WindowPopup's OnBackPressed.
            Button(go, "CloseButton", go.GetComponent<WindowPopup>(), "OnBackPressed", true);
        }

        /// <summary>The bubble fades in (the first tween); its sprite pops by scale when the wish is met.</summary>
        static void Hint()
        {
            var go = Make("Hint", _prefabs, typeof(UIWidget), typeof(TweenColor), typeof(Hint), typeof(UIButton));
            // Only from is set on the fade; its to value and the pop's from value keep their tween
            // defaults. Unlike the faders' tweens, neither tween is disabled here.
            var fade = go.GetComponent<TweenColor>();
            fade.from = Color.clear;
            fade.duration = 0.3f;
            var sprite = Make("Sprite", go, typeof(UISprite), typeof(TweenScale));
            var pop = sprite.GetComponent<TweenScale>();
            pop.to = new Vector3(1.3f, 1.3f, 1.3f);
            pop.duration = 0.2f;
            var hint = go.GetComponent<Hint>();
            BootScene.Set(hint, "_sprite", sprite.GetComponent<UISprite>());
            // Hint is given the sprite twice: its UISprite component in _sprite and its GameObject
            // in SpriteHint.
            hint.SpriteHint = sprite;
            // Clicking the bubble calls the Hint's SetCurrentCharacterName through an NGUI
            // EventDelegate resolved by name.
            go.GetComponent<UIButton>().onClick.Add(new EventDelegate(hint, "SetCurrentCharacterName"));
        }
    }
}
