/*
 * Drives the booted game's UI through EngineHost frames and keys and NGUIHost clicks and drags,
 * and checks what results. The tests cover the popup stack, faders, messages, the back button,
 * purchase offers, settings, the character panel, hints, the start, credits and settings screens,
 * screen scaling, and several layout components. Each test starts the game in its constructor with
 * a two-entry English string table. Dispose restores network reachability and the language
 * variable and quits the engine, so tests that change these do not affect later ones. Objects are
 * reached by scene path or through Resolve on the scene object builder. State machine effects are
 * checked through Fsm.SentEvents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Bears.Banner;
using DRARITEC.CameraTools;
using DRARITEC.Config;
using DRARITEC.Crafties;
using DRARITEC.Crafties.Animation;
using DRARITEC.Crafties.Audio;
using DRARITEC.Crafties.InApp;
using DRARITEC.Crafties.Manipulation;
using DRARITEC.Crafties.Manipulation.Controllers;
using DRARITEC.Crafties.Manipulation.Drop;
using DRARITEC.Crafties.NodeCanvasHelper;
using DRARITEC.Crafties.State;
using DRARITEC.Crafties.UI;
using DRARITEC.IAP;
using DRARITEC.Multiresolution;
using DRARITEC.UI;
using DRARITECWebView;
using Example;
using DRARITEC.Promo;
using Logic;
using NodeCanvas.StateMachines;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using Xunit;
using AudioSettings = DRARITEC.Crafties.Audio.AudioSettings;

namespace Tests
{
    /// <summary>The UI of the booted game: the host clicks NGUI buttons and plays the UI state machine's actions.</summary>
    public class UiTests : IDisposable
    {
        public UiTests()
        {
            Boot.NewDevice();
            Boot.StartGame();
            // Only the version and price formats are defined. Other labels show their keys, which
            // is what the title and message asserts compare against.
            Localization.Set("English", new Dictionary<string, string> { { "SETTINGS_VERSION", "Version {0}" }, { "INAPP_BUY_LEVEL", "Buy for {0}" } });
        }

        public void Dispose()
        {
            // Reachability is set through a static property, so it is put back here before the
            // next test.
            SetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
            Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", null);
            EngineHost.Quit();
        }

        /// <summary>
        /// Looks objects up through the scene object builder, optionally by name, as for the UI
        /// state machine.
        /// </summary>
        static T Resolve<T>(string name = null) => SceneObject.Builder.Resolve<T>(name);
        static UIController Ui => Resolve<UIController>();
        static FSMOwner Fsm => Resolve<FSMOwner>("UiFsm");
        static Transform Root => GameObject.Find("UIController/UI Root").transform;
        static GameObject Child(Component parent, string name) => parent.transform.Find(name).gameObject;
        static string Text(Component parent, string name) => Child(parent, name).GetComponent<UILabel>().text;
        /// <summary>
        /// True when any hit recorded by the analytics object contains the text. The hint test uses
        /// it to check that wishes met were reported.
        /// </summary>
        static bool Hit(string text) => GameObject.Find("GAv3").GetComponent<GoogleAnalyticsV3>().Hits.Any(h => h.Contains(text));

        /// <summary>
        /// Writes Application.internetReachability through reflection so the UI's network checks
        /// see the given state.
        /// </summary>
        static void SetReachability(NetworkReachability state) =>
            typeof(Application).GetProperty(nameof(Application.internetReachability)).SetValue(null, state);

        static void Escape()
        {
            // The key is held for one frame and released in the next, so each call makes exactly
            // one press-and-release across two frames.
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.RunFrame();
            EngineHost.ReleaseKey(KeyCode.Escape);
            EngineHost.RunFrame();
        }

        /// <summary>The message shown (title, text, the one button shown), closed with its button.</summary>
        static string Message()
        {
            var popup = Ui.CurrentPopup;
            // Single makes the helper fail for popups with more than one button.
            var button = popup.GetComponentsInChildren<UIButton>().Single().gameObject;
            // The title, message and button object name are joined with bars, for example
            // "TITLE|TEXT|OkButton". An empty title shows as a leading bar.
            var shown = Text(popup, "Title") + "|" + Text(popup, "Message") + "|" + button.name;
            Assert.True(NGUIHost.Click(button));
            EngineHost.RunFrame();
            // This uses Unity's overloaded == on objects, which is true once the popup has been
            // destroyed.
            Assert.True(popup == null);
            return shown;
        }

        /// <summary>The UI state machine's scene switch, then frames until the location is loaded.</summary>
        static void Location(string scene, Action build)
        {
            // PlayerPrefs are wiped first, so saved state from earlier tests cannot change what
            // the location loads.
            PlayerPrefs.DeleteAll();
            // The registered builder lays out the standard location content first, then the test's
            // own objects.
            EngineHost.RegisterScene(scene, () => { LocationScene.Build(); build(); });
            Resolve<SceneNavigationHelper>().SwitchScene(scene);
            // Waits both for the scene controller to report the scene and for the UI state machine
            // to have received OnLevelWasLoaded.
            Frames.Until(() => Resolve<SceneController>().CurrentScene == scene && Fsm.SentEvents.Any(e => e.Name == "OnLevelWasLoaded"));
        }

        static GameObject Character(string name, float x, params Type[] components) =>
            LocationScene.Static(name, new Vector3(x, 0, 0), new[] { typeof(CharacterMovableObject) }.Concat(components).ToArray());

        [Fact]
        public void PopupStackKeepsOneActivePopupOnTop()
        {
            var ui = Ui;
            ui.ShowPopup(UiScene.Prefab("StartPopup"));
            var below = ui.CurrentPopup;
            ui.ShowPopup(UiScene.Prefab("CreditsPopup"));
            var top = ui.CurrentPopup;
            // The new popup is parented directly under UI Root. The one below stays but is
            // inactive until the top popup is hidden.
            Assert.Same(Root, top.transform.parent);
            Assert.False(below.IsActived);
            Assert.True(top.IsActived);

            ui.HideCurrentPopup();
            // Destruction completes after a frame, so the checks run one frame later.
            EngineHost.RunFrame();
            Assert.True(top == null);
            Assert.Same(below, ui.CurrentPopup);
            Assert.True(below.IsActived);
        }

        [Fact]
        public void FadersBlockPurchasesFadeInHidePopupsAndAllFadeOut()
        {
            var ui = Ui;
            var iap = Resolve<InAppPurchaseManager>();
            var switches = 0;
            ui.OnSceneSwitchStarted += () => switches++;
            ui.ShowPopup(UiScene.Prefab("StartPopup"));
            var popup = ui.CurrentPopup;
            iap.CanStartPurchase = true;

            // Showing fader 1 blocks new purchases, counts as a scene switch start, and hides the
            // open popup.
            ui.StartCoroutine(ui.ShowFader(1));
            Assert.False(iap.CanStartPurchase);
            Assert.Equal(1, switches);
            Frames.Until(() => popup == null);
            // Fader 2, shown with false, fades in without another switch start, so the count stays
            // at 1.
            ui.StartCoroutine(ui.ShowFader(2, false));
            Frames.Until(() => UnityEngine.Object.FindObjectsOfType<Fader>().Count(f => f.CurrentState == Fader.FaderStates.FadedIn) == 2);
            Assert.Equal(1, switches);

            ui.HideFader();
            // HideFader fades out every fader, not only the last one shown.
            Frames.Until(() => UnityEngine.Object.FindObjectsOfType<Fader>().All(f => f.CurrentState == Fader.FaderStates.FadedOut));
        }

        [Fact]
        public void MessagesShowTheirTextAndButton()
        {
            var ui = Ui;
            ui.ShowMessage("TITLE", "TEXT");
            Assert.Equal("TITLE|TEXT|OkButton", Message());
            // Each message type has fixed title and text keys and either OkButton or CloseButton.
            // The camera and storage requests have empty titles.
            ui.ShowNoInternetMessage();
            Assert.Equal("MESSAGE_TITLE_NO_INTERNET|MESSAGE_NO_INTERNET|CloseButton", Message());
            ui.ShowCameraExplanation();
            Assert.Equal("|CAMERA_REQUEST1|OkButton", Message());
            ui.AskForCameraAgain();
            Assert.Equal("|CAMERA_REQUEST2|OkButton", Message());
            ui.ShowCamePermission();
            Assert.Equal("CAMERA_ERROR|CAMERA_NOT_ALLOWED|CloseButton", Message());
            ui.ShowExternalStorageExplanation();
            Assert.Equal("|EXTERNAL_STORAGE_REQUEST1|OkButton", Message());
            ui.AskForExternalStorageAgain();
            Assert.Equal("|EXTERNAL_STORAGE_REQUEST2|OkButton", Message());
            ui.ShowNoExternalStorageAccess();
            Assert.Equal("|EXTERNAL_STORAGE_NOT_ALLOWED|CloseButton", Message());
        }

        [Fact]
        public void BackButtonFollowsItsTypeAndEscapeClicksOnlyTheNewestHandler()
        {
            var ui = Ui;
            var back = Child(Root, "BackButton");
            Func<string, bool> shown = name => Child(Root, name).activeSelf;
            // Home shows the home sprite with the plain tap sound. Disabled hides the button and
            // shows the market button. Back shows the arrow with the cancel sound.
            ui.SetBackButton(UIController.BackButtonType.Home);
            Assert.True(back.activeSelf && shown("HomeSprite") && !shown("ArrowSprite") && !shown("MarketButtonInMainScene"));
            Assert.Equal(Sound.ButtonOrigPlay, back.GetComponent<TapSound>().Sound);
            ui.SetBackButton(UIController.BackButtonType.Disabled);
            Assert.True(!back.activeSelf && shown("MarketButtonInMainScene"));
            ui.SetBackButton(UIController.BackButtonType.Back);
            Assert.True(back.activeSelf && !shown("HomeSprite") && shown("ArrowSprite"));
            Assert.Equal(Sound.ButtonCancel, back.GetComponent<TapSound>().Sound);

            ui.ShowNoInternetMessage();
            var message = ui.CurrentPopup;
            // A frame runs before Escape so the message is fully shown when the key is pressed.
            EngineHost.RunFrame();
            // The first Escape goes to the newest handler, the message, which closes without the
            // state machine receiving OnBackPressed. Only the second Escape reaches the back
            // button.
            Escape();
            Assert.True(message == null);
            Assert.DoesNotContain(Fsm.SentEvents, e => e.Name == "OnBackPressed");
            Escape();
            Assert.Contains(("OnBackPressed", (object)"BackButton"), Fsm.SentEvents);
        }

        [Fact]
        public void PurchaseOfferFollowsOwnershipConnectionAndProduct()
        {
            Func<GameObject> offer = () => UiScene.Prefab("PurchasePopup");
            var failed = false;
            // Flags the log line that begins "Store init failed".
            Application.LogCallback onLog = (text, stack, type) => failed |= text.StartsWith("Store init failed");
            Application.logMessageReceived += onLog;
            // The game restarts with the server stopped so the store init fails. The finally block
            // brings the server back and removes the log hook even if the wait throws.
            EngineHost.Quit();
            Boot.Server.Stop();
            try { Boot.StartGame(); Frames.Until(() => failed, 20); }
            finally { Boot.RestartServer(); Application.logMessageReceived -= onLog; }
            // With the store not inited, an offer ends in the purchase-failed message instead of
            // the popup.
            Ui.ShowPurchasePopup(offer(), "CHA_Pack2");
            Assert.Equal("ERROR|PURCHASE_FAILED|CloseButton", Message());

            // A second start with the server up gives a working store for the rest of the test.
            Boot.StartGame();
            var ui = Ui;
            var iap = Resolve<InAppPurchaseManager>();
            var offers = 0;
            ui.OnShowedPurchasePopup += () => offers++;
            // An offer for CHA_Bear opens no popup and raises no offer event.
            ui.ShowPurchasePopup(offer(), "CHA_Bear");
            Assert.Null(ui.CurrentPopup);
            Assert.Equal(0, offers);
            // Offline, the offer becomes the no-internet message but still raises the offer event.
            // That is why the count is 2 after only one real popup below.
            SetReachability(NetworkReachability.NotReachable);
            ui.ShowPurchasePopup(offer(), "CHA_Pack2");
            Assert.Equal("MESSAGE_TITLE_NO_INTERNET|MESSAGE_NO_INTERNET|CloseButton", Message());
            SetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);

            Frames.Until(() => iap.Inited, 20);
            ui.ShowPurchasePopup(offer(), "CHA_Pack2");
            var popup = ui.CurrentPopup;
            Assert.Equal("INAPP_TITLE_CHAR_PACK2", Text(popup, "Title"));
            // The price label fills the "Buy for {0}" format from the constructor with the
            // product's localized price.
            Assert.Equal("Buy for " + iap.CurrentProduct.LocalizedPrice, Text(popup, "Price"));
            Assert.NotEmpty(iap.CurrentProduct.LocalizedPrice);
            Assert.Equal(2, offers);
            var sent = Fsm.SentEvents.Count;
            NGUIHost.Click(Child(popup, "BuyButton"));
            NGUIHost.Click(Child(popup, "CloseButton"));
            // Buy and Close only send events to the UI state machine. The two names must appear in
            // order after the count taken before the clicks.
            Assert.Equal(new[] { "PurchaseProduct", "OnClosePressed" }, Fsm.SentEvents.Skip(sent).Select(e => e.Name));

            var banner = Child(UnityEngine.Object.FindObjectOfType<PurchaseFullVersionPopup>(), "Center").transform;
            var low = banner.localPosition.y;
            // The banner's Center child slides up. The wait lasts until it is at least 130 units
            // above where it was first read.
            Frames.Until(() => banner.localPosition.y >= low + 130);
            var age = ui.ShowParentalControlPopupAndReturnIt();
            var confirmed = 0;
            age.AgeConfirmed += p => confirmed++;
            // Opening the parental control popup removes the purchase banner. The answer is then
            // given through the purchase tests' helper.
            Frames.Until(() => banner == null);
            PurchaseTests.Answer(age.transform);
            EngineHost.RunFrame();
            // Answering confirms the age exactly once and closes the popup after a frame.
            Assert.Equal(1, confirmed);
            Assert.True(age == null);

            // An object whose product the store does not sell.
            BootScene.Set(iap, "_inAppInfos", new[] { new InAppInfo { PurchaseObj = "CHA_Pack3", PurchaseIdendificator = "com.fenbemex.papermates.char_pack3" } });
            // _inAppInfos is replaced by reflection with a single mapping to an id the store
            // lacks, so CurrentProduct stays null and the offer fails.
            ui.ShowPurchasePopup(offer(), "CHA_Pack3");
            Assert.Null(iap.CurrentProduct);
            Assert.Equal("ERROR|PURCHASE_FAILED|CloseButton", Message());
        }

        [Fact]
        public void SettingsSwitchAudioOpenTheManualAndRestore()
        {
            var ui = Ui;
            var audio = Resolve<AudioSettings>();
            ui.ShowPopup(UiScene.Prefab("SettingsPanelPopup"));
            var settings = (SettingsPanelPopup)ui.CurrentPopup;
            // A frame runs first, so the toggles reflect the stored audio state when they are
            // compared.
            EngineHost.RunFrame();
            Assert.Equal(audio.IsMusicOn(), Child(settings, "MusicButton").GetComponent<UIToggle>().value);
            var music = audio.IsMusicOn();
            var sound = audio.IsSoundOn();
            NGUIHost.Click(Child(settings, "MusicButton"));
            NGUIHost.Click(Child(settings, "SoundButton"));
            Assert.Equal(!music, audio.IsMusicOn());
            Assert.Equal(!sound, audio.IsSoundOn());
            // The second clicks put music and sound back to their starting values.
            NGUIHost.Click(Child(settings, "MusicButton"));
            NGUIHost.Click(Child(settings, "SoundButton"));
            // The restore button is not shown, so the restore is started by calling RestoreInApps
            // directly below.
            Assert.False(Child(settings, "ButtonRestoreInapps").activeSelf);

            NGUIHost.Click(Child(settings, "ButtonManual"));
            var view = DRARITECWebViewMain.Instance.GetComponent<UniWebView>();
            // The manual is a local HTML page under StreamingAssets, loaded into the web view.
            Assert.EndsWith("StreamingAssets/faq/Paper-tales.html", view.url);
            Frames.Until(() => !view.Loading);
            Assert.Contains("<h1>Manual</h1>", view.PageText);

            Frames.Until(() => Resolve<InAppPurchaseManager>().Inited, 20);
            // Restore first shows a waiting message with a rotating button, then the result
            // message once the store answers.
            settings.RestoreInApps();
            Assert.Equal("RESTORING", Text(ui.CurrentPopup, "Message"));
            Assert.True(Child(ui.CurrentPopup, "RotateButton").activeSelf);
            Frames.Until(() => ui.CurrentPopup != null && Text(ui.CurrentPopup, "Message") != "RESTORING");
            Assert.Equal("RESTORE_TITLE|RESTORE_INAPP_SUCCESS|CloseButton", Message());
        }

        [Fact]
        public void CharacterPanelListsOtherScenesCharactersAndHandsThemToTheScene()
        {
            // Every location holds the boot scene's characters; those of other places wait off screen.
            var indexer = Resolve<ObjectIndexer>();
            // The panel must list exactly the characters placed off screen, in CharsInfo order,
            // followed by a locked pack icon.
            Location("LOC_Garden", () =>
            {
                foreach (var info in indexer.CharsInfo)
                    Character(info.Name, info.OriginalScene == "LOC_Garden" ? 0 : -1000);
            });
            var ui = Ui;
            ui.ShowPopup(UiScene.Prefab("CharacterPanelPopup"));
            var panel = (CharacterPanelPopup)ui.CurrentPopup;
            var grid = panel.GetComponentInChildren<UIGrid>();
            var icons = grid.GetComponentsInChildren<CharacterPanelIcon>();
            var pack = icons.Last();
            Assert.Equal(indexer.CharsInfo.Where(c => c.OriginalScene != "LOC_Garden").Select(c => c.Name), icons.Select(i => i.MovableObject.name));
            Assert.Equal("CharacterPanelLockedIcon(Clone)", pack.name);
            Assert.Equal("GUI_CharPortraits_Bear", icons[0].transform.Find("Character").GetComponent<UISprite>().spriteName);

            // Starting a drag on the locked pack does not drag anything. It asks the state machine
            // to launch the pack purchase.
            NGUIHost.DragStart(pack.gameObject);
            Assert.Contains(("OnLaunchPurchaseCharacter", (object)"CHA_Pack2"), Fsm.SentEvents);
            Fsm.currentStateName = "Playing";
            // With the state machine set to Playing, dragging the bear's icon 300 upward over the
            // main camera hands the bear to the gesture manipulator. The panel state records it as
            // in LOC_Garden, and the icon is removed after a frame.
            NGUIHost.DragStart(icons[0].gameObject);
            NGUIHost.Drag(icons[0].gameObject, new Vector2(0, 300), GameObject.Find("Main Camera"));
            Assert.Equal("CHA_Bear", Resolve<GestureController>().GetManipulator().MovableObjectSelected.name);
            Assert.Equal("LOC_Garden", indexer.PanelState.Characters["CHA_Bear"]);
            EngineHost.RunFrame();
            Assert.True(icons[0] == null);

            // A promo code's reward unlocks the pack; the activation's event runs the panel's unlock.
            RewardStore.CreateRewardStoreFromSave().RewardsAdd(new Reward("char_pack2", true));
            // UnlockCharacter with the pack id replaces the locked icon with a normal one at the
            // end of the grid. The saved reward is deleted afterward.
            panel.StartCoroutine(panel.UnlockCharacter(new[] { "CHA_Pack2" }, true));
            Frames.Until(() => pack == null);
            RewardStore.DeleteRewards();
            Assert.Equal("CharacterPanelIcon(Clone)", grid.GetChildList().Last().name);
        }

        [Fact]
        public void HintsAppearOverTheirCharactersFollowThemAndHideWhenTheWishIsMet()
        {
            ConsumeSlotDropDetector bearMouth = null, catohareMouth = null;
            // The builder lays out three interactive props, five characters from x -4 to 4, and
            // three items at x 6. The bear and the catohare get mouth slots that accept food.
            Location("LOC_Garden", () =>
            {
                var statics = new GameObject("Static");
                foreach (var name in new[] { "Contrabass", "Heap", "Shower" })
                    LocationScene.Static(name, Vector3.zero, typeof(InteractiveObject)).transform.SetParent(statics.transform);
                statics.transform.Find("Heap").gameObject.AddComponent<HeapController>();
                statics.transform.Find("Shower").gameObject.AddComponent<OpenCloseController>();
                new GameObject("ShowerSlot", typeof(FloatingSlotAnimator)).transform.SetParent(statics.transform.Find("Shower"));
                bearMouth = LocationScene.Slot<ConsumeSlotDropDetector>(Character("CHA_Bear", -4), "Mouth", Vector3.up);
                catohareMouth = LocationScene.Slot<ConsumeSlotDropDetector>(Character("CHA_Catohare", -2, typeof(CatoHareCharAnimationController)), "Mouth", Vector3.up);
                Character("CHA_Fox", 0, typeof(Animator), typeof(HandLessCharAnimationController));
                Character("CHA_Mole", 2);
                Character("CHA_Frog", 4);
                foreach (var item in new[] { "Apple", "Carrot", "Shovel" })
                    LocationScene.Movable(item, new Vector3(6, 0, 0));
                UiScene.Hints(statics);
            });
            Func<string, Hint> hint = name => UnityEngine.Object.FindObjectsOfType<Hint>().Single(h => h.Owner.name == name);
            // Five hints become visible, one for each character.
            Frames.Until(() => UnityEngine.Object.FindObjectsOfType<Hint>().Count(h => h.IsVisible) == 5);
            Assert.Equal("GUI_Hints_Contrabass", hint("CHA_Fox").Id);
            var fox = hint("CHA_Fox").Owner;
            var x = hint("CHA_Fox").transform.position.x;
            fox.transform.position += Vector3.right;
            EngineHost.RunFrame();
            // A hint follows its owner: moving the fox right moves its hint right after a frame.
            Assert.True(hint("CHA_Fox").transform.position.x > x);

            Vector3 at;
            // Each wish is met in its own way: the bear and catohare are fed, the fox plays
            // contrabass, the shovel digs the heap, and the frog is placed in the shower slot with
            // the shower open.
            var accept = new AcceptInfo { AcceptType = AcceptType.UserAccept };
            bearMouth.Accept(GameObject.Find("Apple").GetComponent<MovableObject>(), out at, accept);
            catohareMouth.Accept(GameObject.Find("Carrot").GetComponent<MovableObject>(), out at, accept);
            fox.GetComponent<HandLessCharAnimationController>().SetBodyState(CharacterBodyState.PlayingContrabass);
            GameObject.Find("Shovel").GetComponent<MovableObject>().OnInteractionComplete(GameObject.Find("Static/Heap").GetComponent<InteractiveObject>());
            var frog = hint("CHA_Frog").Owner;
            frog.transform.SetParent(GameObject.Find("ShowerSlot").transform);
            frog.OnPlaced();
            GameObject.Find("Static/Shower").GetComponent<OpenCloseController>().SetOpened(true);
            EngineHost.RunFrame();
            // Meeting a wish hides its hint and reports both the satisfaction event and the hint
            // id to analytics.
            Assert.All(UnityEngine.Object.FindObjectsOfType<Hint>(), h => Assert.False(h.IsVisible));
            foreach (var id in new[] { "Apple", "Carrot", "Contrabass", "Dig", "Shower" })
                Assert.True(Hit("HINT_DESIRE_SATISFACTION") && Hit("GUI_Hints_" + id), id);
            // Past the AppearDelay (3 s) the bear wishes for no apple: it ate the only one.
            EngineHost.RunFrames(100);
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Hint>(), h => h.IsVisible && h.Id == "GUI_Hints_Apple");

            // A shower hint let go of its owner no longer listens; with no shower in the scene one is not met.
            var shower = GameObject.Find("Static/Shower").GetComponent<OpenCloseController>();
            new UseShowerHintData { Owner = frog }.Owner = null;
            shower.SetOpened(true);
            // The shower controller is removed immediately, so a hint data created after this
            // finds no shower in the scene.
            UnityEngine.Object.DestroyImmediate(shower);
            Assert.False(new UseShowerHintData { Owner = frog }.IsSatisfied);
            // OnPlaced must still run with no shower present.
            frog.OnPlaced();
        }

        [Fact]
        public void StartPopupLoadsCreditsVersionAndPlatformShow()
        {
            var ui = Ui;
            ui.ShowPopup(UiScene.Prefab("StartPopup"));
            var start = (StartPopup)ui.CurrentPopup;
            var bar = start.GetComponentInChildren<UIProgressBar>();
            // EmulatedLoading fills the bar over time: about half after 50 frames and nearly full
            // after 110.
            start.EmulatedLoading();
            EngineHost.RunFrames(50);
            Assert.InRange(bar.value, 0.4f, 0.6f);
            EngineHost.RunFrames(60);
            Assert.InRange(bar.value, 0.98f, 1f);

            ui.ShowPopup(UiScene.Prefab("CreditsPopup"));
            var credits = ui.CurrentPopup;
            // Credits are built into List from the Department, Name and CompanyName templates. The
            // labels show keys, since only two strings are defined.
            Resolve<UiCreditsBuilder>().BuildCredits(Child(credits, "List"), Child(credits, "Department"), Child(credits, "Name"), Child(credits, "CompanyName"));
            var lines = Child(credits, "List").GetComponentsInChildren<UILabel>();
            Assert.Equal(new[] { "CREDITS_DEVELOPMENT", "CREDITS_DEVELOPMENT_NAMES", "CREDITS_ART", "CREDITS_ART_NAMES", "CREDITS_COMPANY" }, lines.Select(l => l.text));
            // Department headings use the color (255, 210, 0) on a 0 to 255 scale.
            Assert.Equal(new Color(1, 210 / 255f, 0, 1), lines[0].color);

            ui.ShowPopup(UiScene.Prefab("SettingsPanelPopup"));
            EngineHost.RunFrame();
            // The "Version {0}" format from the constructor gives "Version 1.0.0".
            Assert.Equal("Version 1.0.0", Text(ui.CurrentPopup, "Version").Trim());
            // Only the IosAndroid variant of the platform-specific UI is present.
            Assert.Contains(Root.GetComponentsInChildren<Transform>(), t => t.name == "IosAndroid");
            Assert.DoesNotContain(Root.GetComponentsInChildren<Transform>(), t => t.name == "WindowsPhone");
        }

        [Fact]
        public void ScreenScalingPicksTheSetForTheScreenHeight()
        {
            var root = Root.GetComponent<UIRoot>();
            var manager = MultiresolutionManagerSingleton.Instance;
            // At start the SD set is active, with constrained scaling and a manual height of 768.
            Assert.Equal("SD", manager.CurrentResolution);
            Assert.Equal(UIRoot.Scaling.Constrained, root.scalingStyle);
            Assert.Equal(768, root.manualHeight);

            Screen.SetResolution(2048, 1536, true);
            // Instantiate copies the loaded data, so the override does not change the loaded
            // asset.
            var data = UnityEngine.Object.Instantiate(MultiresolutionData.Load());
            data.ManualHeightOverrides = new[] { new MultiresolutionData.ManualHeightOverride { ScreenHeight = 1536, ManualHeight = 1200 } };
            manager.Init(data);
            // For a screen 1536 high, the HD set is chosen and the override's 1200 replaces the
            // manual height. UpdateObject applies the same value to a UIRoot created afterward.
            Assert.True(manager.SetupCurrentResolution());
            Assert.Equal("HD", manager.CurrentResolution);
            Assert.Equal(1200, root.manualHeight);
            var newUi = new GameObject("NewUi", typeof(UIRoot));
            manager.UpdateObject(newUi);
            Assert.Equal(1200, newUi.GetComponent<UIRoot>().manualHeight);
        }

        [Fact]
        public void TweenPositionParallaxFitTextureAndLanguage()
        {
            var panel = new GameObject("Panel", typeof(UISprite), typeof(TweenPosition), typeof(AutoSetTweenPosition));
            panel.transform.SetParent(Root, false);
            var sprite = panel.GetComponent<UISprite>();
            sprite.height = 200;
            // Both anchors target the root, with the bottom anchor relative 1, which places the
            // sprite against the top of the 768-high root.
            sprite.topAnchor.target = sprite.bottomAnchor.target = Root;
            sprite.bottomAnchor.relative = 1;
            EngineHost.RunFrame();
            var tween = panel.GetComponent<TweenPosition>();
            Assert.Equal(tween.from - new Vector3(0, 200), tween.to);
            // from.y = 200 + 768/2 - 200/2 = 484, and to lies 200 below it.
            Assert.Equal(200 + 768 / 2f - 200 / 2f, tween.from.y, 1);

            var rig = new GameObject("Rig");
            var camera = new GameObject("ParallaxCamera", typeof(Camera), typeof(ParallaxController));
            camera.transform.SetParent(rig.transform, false);
            // The first frame reads the gyro baseline. A 5 degree turn then rotates the camera
            // between 1 and 10 degrees. A 40 degree turn rotates it further, but still by at most
            // 10.
            EngineHost.SetGyroAttitude(Quaternion.identity);
            EngineHost.RunFrame();
            EngineHost.SetGyroAttitude(Quaternion.Euler(0, 5, 0));
            EngineHost.RunFrames(10);
            var angle = Quaternion.Angle(Quaternion.identity, camera.transform.localRotation);
            Assert.InRange(angle, 1f, 10f);
            EngineHost.SetGyroAttitude(Quaternion.Euler(0, 40, 0));
            EngineHost.RunFrames(10);
            Assert.InRange(Quaternion.Angle(Quaternion.identity, camera.transform.localRotation), angle, 10f);

            var back = new GameObject("Back", typeof(UITexture)).GetComponent<UITexture>();
            back.width = 400;
            back.height = 200;
            var art = new GameObject("Art", typeof(UITexture), typeof(FitTexture));
            // _back is set by reflection to the 400 x 200 back texture. The 100 x 100 texture ends
            // at scale 2, which is min(400/100, 200/100).
            BootScene.Set(art.GetComponent<FitTexture>(), "_back", back);
            art.GetComponent<UITexture>().mainTexture = new Texture2D(100, 100);
            EngineHost.RunFrame();
            Assert.Equal(new Vector3(2, 2, 2), art.transform.localScale);

            Localization.Set("Chinese (Simplified)", new Dictionary<string, string>());
            // The language is chosen at start from UNITY_SYSTEM_LANGUAGE. ChineseSimplified picks
            // the defined "Chinese (Simplified)" table, while Portuguese, which has no table,
            // falls back to English.
            Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", "ChineseSimplified");
            Boot.StartGame();
            Assert.Equal("Chinese (Simplified)", Localization.language);
            Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", "Portuguese");
            Boot.StartGame();
            Assert.Equal("English", Localization.language);
        }
    }
}
