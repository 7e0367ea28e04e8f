/*
 * Tests purchases through InAppPurchaseManager as the boot scene starts it, with the host standing
 * in for the UI state machine, the age-check popup and the store's test-purchase dialog. The
 * constructor starts each test on a new device, and StartGame boots the scene and waits until the
 * store answers. Pay continues a transaction and presses a dialog button, and Answer solves the
 * age check. Results are checked through the events the state machine received, analytics hits,
 * the _unlocked log and the manager's ownership queries. Dispose quits the engine, clears the
 * store account and removes the environment variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DRARITEC.Crafties.InApp;
using DRARITEC.Crafties.UI;
using Example;
using NodeCanvas.StateMachines;
using Stubs.JavaSdk;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Purchases through InAppPurchaseManager as GameMain starts it, on the SDK's standalone side. The host plays
    /// the UI state machine's actions, the age check and the SDK's test-purchase dialog.</summary>
    public class PurchaseTests : IDisposable
    {
        /// <summary>
        /// Each OnPurchaseSuccess adds one entry: the unlocked names joined by commas, with "!"
        /// appended when the effect flag is set, e.g. "LOC_RepairRoom!".
        /// </summary>
        readonly List<string> _unlocked = new List<string>();

        static InAppPurchaseManager Iap => GameObject.Find("InAppPurchase").GetComponent<InAppPurchaseManager>();
        static UIController Ui => GameObject.Find("UIController").GetComponent<UIController>();
        /// <summary>
        /// Each access builds a fresh list from the state machine's sent events, so it always
        /// reflects the latest ones.
        /// </summary>
        static List<string> Fsm => GameObject.Find("UIController").GetComponent<FSMOwner>().SentEvents.Select(e => e.Name).ToList();
        /// <summary>
        /// The cast throws when the current popup is not a MessagePopup.
        /// </summary>
        static string Message => ((MessagePopup)Ui.CurrentPopup).transform.Find("Message").GetComponent<UILabel>().text;
        static List<string> Hits => GameObject.Find("GAv3").GetComponent<GoogleAnalyticsV3>().Hits;

        public PurchaseTests() => Boot.NewDevice();

        public void Dispose()
        {
            // Quitting before the account is cleared ends the session that used it.
            EngineHost.Quit();
            InAppManager.ClearAccount();
            foreach (var name in new[] { "UNITY_PERSISTENT_DATA_PATH", "UNITY_INTERNET_REACHABILITY", "UNITY_PLATFORM" })
                Environment.SetEnvironmentVariable(name, null);
        }

        /// <summary>A new process with the boot scene, with unlocks recorded from before GameMain.Start inits the store;
        /// then frames until the store has answered.</summary>
        void StartGame()
        {
            Boot.Start();
            // The scene is registered before it is loaded, since LoadScene refers to it by name.
            EngineHost.RegisterScene(BootScene.Name, BootScene.Build);
            EngineHost.LoadScene(BootScene.Name);
            var answered = false;
            // Both handlers are attached before any frame runs, so store events raised during
            // startup are caught.
            Iap.OnInited += () => answered = true;
            Iap.OnPurchaseSuccess += (objects, effect) => _unlocked.Add(string.Join(",", objects) + (effect ? "!" : ""));
            // This has no frame limit of its own and waits until OnInited fires.
            Frames.Until(() => answered);
        }

        /// <summary>Past the age check the state machine continues the transaction; the player answers the store's dialog.</summary>
        static void Pay(string button = "Buy")
        {
            Iap.ContinueTransaction();
            EngineHost.ClickGuiButton(button);
            // Waits until the manager reports that no purchase is in progress.
            Frames.Until(() => !Iap.PurchaseInProgress);
        }

        /// <summary>The player types the sum the age check asks, off by the given amount, and confirms.</summary>
        static void Answer(int off = 0) => Answer(Ui.CurrentPopup.transform, off);

        internal static void Answer(Transform age, int off = 0)
        {
            // Every digit run in the question is summed and the offset added; for "7 + 5" with off
            // 1, the typed answer is "13".
            NGUIHost.Type(age.Find("Answer").gameObject, (Regex.Matches(age.Find("Question").GetComponent<UILabel>().text, "\\d+").Sum(m => int.Parse(m.Value)) + off).ToString());
            NGUIHost.Click(age.Find("ConfirmButton").gameObject);
        }

        [Fact]
        public void BuyingALocationPassesTheAgeCheckAndTheStoreDialogWithItsStatistics()
        {
            StartGame();
            new GameObject("WorldMap", typeof(WorldMapPopup));
            var product = Iap.GetProductByPurchaseName("LOC_RepairRoom");
            Iap.StartCoroutine(Iap.CheckPurchasePreconditions());
            // The precondition check runs as a coroutine and reports ProceedPurchase to the state
            // machine, so frames run until that event arrives.
            Frames.Until(() => Fsm.Contains("ProceedPurchase"));

            Iap.Purchase(product);
            // Purchase alone sends no parental-control event; it is sent once CanStartPurchase
            // becomes true.
            Assert.DoesNotContain("PurchaseProductWithParentalControl", Fsm);
            Iap.CanStartPurchase = true;
            Assert.Contains("PurchaseProductWithParentalControl", Fsm);
            ((ParentControlPopup)Ui.CurrentPopup).OnBackPressed();
            // Backing out of the age check and cancelling gives the first PurchaseCancel.
            Iap.CancelTransaction();
            Assert.Contains("PurchaseCancel", Fsm);

            Iap.Purchase(product);
            Answer();
            // Cancelling in the store dialog gives the second PurchaseCancel, and each cancel logs
            // one DENY_PURCHASE hit.
            Pay("Cancel");
            Assert.Equal(2, Fsm.Count(e => e == "PurchaseCancel"));
            Assert.Equal(2, Hits.Count(h => h.StartsWith("Event InApp/DENY_PURCHASE/product=" + product.Id)));

            Iap.Purchase(product);
            Answer(1);
            // A wrong answer leaves the age check open so the player can answer again.
            Assert.IsType<ParentControlPopup>(Ui.CurrentPopup);
            Answer();
            Pay();
            Assert.Contains("PurchaseSuccess", Fsm);
            Assert.Equal(new[] { "LOC_RepairRoom!" }, _unlocked);
            Assert.True(product.IsPurchased);
            // The start time in the latest START_PURCHASE hit must also appear in the success hit,
            // which ties both hits to one purchase.
            var started = Regex.Match(Hits.Last(h => h.Contains("START_PURCHASE")), "purchaseStartTime=(\\d+)").Groups[1].Value;
            Assert.Contains(Hits, h => h.StartsWith("Event InApp/SUCCESS_PURCHASE/product=" + product.Id + ", purchaseStartTime=" + started));
        }

        [Fact]
        public void OwnershipFollowsFreeNamesAndTheStore()
        {
            StartGame();
            // LOC_Forest counts as owned without any purchase, while LOC_AriRoom does not.
            Assert.True(Iap.IsPurchased("LOC_Forest"));
            Assert.False(Iap.IsPurchased("LOC_AriRoom"));
            Assert.False(Iap.IsEverythingUnlocked());
            // RandomLockedInapp returns the name of a location that is still locked.
            var location = Iap.RandomLockedInapp(InAppPurchaseManager.InAppObject.Location);
            Assert.StartsWith("LOC_", location);
            Assert.False(Iap.IsPurchased(location));
            Assert.StartsWith("CHA_", Iap.RandomLockedInapp(InAppPurchaseManager.InAppObject.Character));
        }

        [Fact]
        public void AnAndroidRestoreOnANewDeviceReannouncesTheAccountsItems()
        {
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", "Android");
            InAppManager.ClearAccount();
            StartGame();
            Iap.Purchase(Iap.GetProductByPurchaseName("LOC_Garden"));
            // Without this flag the store does not charge the purchase, so Pay would not give the
            // account an item.
            InAppManager.NextPurchasePaid = true;
            Pay();
            EngineHost.Quit();

            // On a new device only the store account keeps the purchase, so it has to come back
            // through the restore.
            Boot.NewDevice();
            StartGame();
            bool? restored = null;
            Iap.OnRestorePurchaseFinished += result => restored = result;
            Iap.RestorePurchases();
            // The flag is already set when RestorePurchases returns, before any frame runs.
            Assert.True(Iap.RestoreInProgress);
            Frames.Until(() => restored != null);
            Assert.True(restored);
            Assert.Contains("LOC_Garden", _unlocked);
        }

        [Fact]
        public void StartLoadsTheProductsAndReannouncesOwnedOnesWithoutEffect()
        {
            StartGame();
            // Seven products carry a USD currency and a non-empty localized price once the store
            // has answered.
            Assert.Equal(7, Iap.GetProducts().Count(p => p.Currency == "USD" && p.LocalizedPrice != ""));
            Iap.Purchase(Iap.GetProductByPurchaseName("LOC_Island"));
            Pay();
            EngineHost.Quit();

            // The log is cleared so that only announcements from the second boot count.
            _unlocked.Clear();
            StartGame();
            Assert.Contains("LOC_Island", _unlocked);
            // Owned items announced at startup carry no "!", because they arrive without the
            // effect flag.
            Assert.DoesNotContain(_unlocked, u => u.EndsWith("!"));
        }

        [Fact]
        public void TheFullVersionUnlocksEverything()
        {
            StartGame();
            new GameObject("WorldMap", typeof(WorldMapPopup));
            Assert.False(Iap.IsEverythingUnlocked());
            Iap.GetFullVersion();
            // GetFullVersion does not start the purchase at once, so frames run until one is in
            // progress before the dialog is answered.
            Frames.Until(() => Iap.PurchaseInProgress);
            Pay();
            Assert.Contains("PurchaseSuccess", Fsm);
            Assert.Contains("CHA_Pack2!", _unlocked);
            Assert.True(Iap.IsEverythingUnlocked());
            Assert.True(Iap.IsPurchased("CHA_Pack2"));
            // With everything unlocked, no character is left and an empty string is returned.
            Assert.Equal("", Iap.RandomLockedInapp(InAppPurchaseManager.InAppObject.Character));
        }

        [Fact]
        public void WithoutInternetOrStoreAPurchaseShowsAMessageAndRestoreFails()
        {
            Environment.SetEnvironmentVariable("UNITY_INTERNET_REACHABILITY", "NotReachable");
            StartGame();
            Iap.GetFullVersion();
            // With no internet the purchase never starts and a message popup is shown instead.
            Assert.Equal("MESSAGE_NO_INTERNET", Message);
            EngineHost.Quit();

            Environment.SetEnvironmentVariable("UNITY_INTERNET_REACHABILITY", null);
            // Only the boot runs while the server is down, so the store never finishes init.
            Frames.WhileServerDown(() => { StartGame(); });
            Assert.False(Iap.Inited);
            Iap.StartCoroutine(Iap.CheckPurchasePreconditions());
            Assert.Equal("PURCHASE_FAILED", Message);
            bool? restored = null;
            Iap.OnRestorePurchaseFinished += result => restored = result;
            Iap.RestorePurchases();
            // The restore fails without any frame advancing.
            Assert.False(restored);
        }
    }
}
