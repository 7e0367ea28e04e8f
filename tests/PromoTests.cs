/*
 * Drives promo-code entry through the Settings popup and checks the native popup layer under the
 * editor, Android and iPhone platform settings. Each test starts on an emptied persistent-data
 * folder and a freshly booted game. Dispose clears every environment variable the tests set and
 * resets the engine host, so the next test boots on the defaults. The Enter helper runs one whole
 * entry and returns the result popup's title, which the tests compare against message keys, events
 * and stored prefs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DRARITEC.Crafties.InApp;
using DRARITEC.Crafties.UI;
using DRARITEC.Promo;
using Example;
using Stubs.MobileNativePopups;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Promo codes entered from Settings against the stand-in promo server, and the native popups. Each test boots the game on fresh prefs.</summary>
    public class PromoTests : IDisposable
    {
        public PromoTests()
        {
            // The folder is deleted together with its contents, so no prefs from an earlier run
            // can leak into this test.
            var prefs = Path.Combine(Path.GetTempPath(), "PromoTests");
            if (Directory.Exists(prefs)) Directory.Delete(prefs, true);
            // The variable is set before StartGame so the game boots on the emptied folder.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", prefs);
            Boot.StartGame();
        }

        public void Dispose()
        {
            // These are the three variables the tests in this class set; assigning null removes
            // each one from the process.
            foreach (var name in new[] { "UNITY_PERSISTENT_DATA_PATH", "UNITY_PLATFORM", "UNITY_INTERNET_REACHABILITY" })
                Environment.SetEnvironmentVariable(name, null);
            // Resetting after the variables are cleared means later boots read the defaults.
            EngineHost.Reset();
        }

        /// <summary>
        /// Passing true makes the search include inactive children as well.
        /// </summary>
        static MNP_EditorUIController EditorPopup => MNP_EditorTesting.Instance.GetComponentInChildren<MNP_EditorUIController>(true);

        /// <summary>Settings (opened as the UI state machine does), its promo button, the code typed into the native text field,
        /// frames until the client is done; returns the result popup's text after pressing its OK.</summary>
        static string Enter(string code, Action typed = null)
        {
            var ui = GameObject.Find("UIController").GetComponent<UIController>();
            // Settings is opened only when it is not already the current popup, so several Enter
            // calls in one test reuse the open panel.
            if (!(ui.CurrentPopup is SettingsPanelPopup)) ui.ShowPopup(UiScene.Prefab("SettingsPanelPopup"));
            Assert.True(NGUIHost.Click(ui.CurrentPopup.transform.Find("ButtonPromocodes").gameObject));
            var promo = DRARITECPromocodesMain.Instance;
            UnityBridgeClass.HostEnterText(code);
            // The callback runs after the text is entered but before any frame advances, so it
            // sees the state while the server request is pending.
            typed?.Invoke();
            Frames.Until(() => !promo.InActivationProcess, 20);
            Assert.False(NativePopupsManager.PreloaderShown);
            // The title is read before OK is pressed, because the result popup is answered and
            // dismissed by that press.
            var message = EditorPopup.Title;
            EditorPopup.HostPress("PROMOCODES_OK_BUTTON");
            return message;
        }

        [Fact]
        public void ValidCodeIsActivatedStoredAndUnlocksItsContent()
        {
            var provider = GameObject.Find("GameMain").GetComponent<PromoContentProvider>();
            string[] unlocked = null;
            Reward reward = null;
            provider.OnActivationSuccess += objects => unlocked = objects;
            DRARITECPromocodesMain.Instance.ActivationSucceeded += r => reward = r;

            // The field takes 6 characters; the preloader shows while the server is asked.
            Assert.Equal("PROMOCODES_SUCCSESS_MESSAGE", Enter("FOX1234", () => Assert.True(NativePopupsManager.PreloaderShown)));
            Assert.Equal("char_pack1", reward.Id);
            Assert.Equal(new[] { "CHA_Pack1" }, unlocked);
            // The reward is also written to prefs as JSON under the client's key, so it outlives
            // the session.
            Assert.Equal("[{\"Id\":\"char_pack1\",\"Consumable\":true}]", ZPlayerPrefs.GetString("DRARITEC.Promo_promoContent_uilgf"));
        }

        [Fact]
        public void RefusalsShowTheirMessageAndLeaveTheClientReady()
        {
            int failures = 0;
            DRARITECPromocodesMain.Instance.ActivationFailed += () => failures++;
            // The empty entry also raises ActivationFailed, which is why five failures are counted
            // across these five entries.
            Assert.Equal("PROMOCODES_INPUTFIELD_EMPTY_MESSAGE", Enter(""));
            Assert.Equal("PROMOCODES_ERROR_NOT_FOUND", Enter("AB-12"));
            Assert.Equal("PROMOCODES_ERROR_NOT_FOUND", Enter("NOPE00"));
            Assert.Equal("PROMOCODES_ERROR_ALREADY_ACTIVATED", Enter("USED42"));
            Frames.WhileServerDown(() => { Assert.Equal("PROMOCODES_DEFAULT_ERROR", Enter("ISL456")); });
            Assert.Equal(5, failures);

            // Reachability is only read at boot, so the game is started again after the variable
            // changes.
            Environment.SetEnvironmentVariable("UNITY_INTERNET_REACHABILITY", "NotReachable");
            Boot.StartGame();
            Assert.Equal("PROMOCODES_ERROR_NO_INTERNET", Enter("ISL456"));
        }

        [Fact]
        public void StoredRewardsUnlockContentAfterARestart()
        {
            // The reward goes straight into the saved store before quitting, so after the restart
            // only the save can unlock the location.
            RewardStore.CreateRewardStoreFromSave().RewardsAdd(new Reward("unlock_island", true));
            EngineHost.Quit();
            Boot.StartGame();

            var provider = GameObject.Find("GameMain").GetComponent<PromoContentProvider>();
            Assert.True(provider.IsUnlocked("LOC_Island"));
            Assert.False(provider.IsUnlocked("LOC_Garden"));
            Assert.Equal(new[] { "LOC_Island" }, provider.GetUnlockedContent());
            Assert.True(GameObject.Find("InAppPurchase").GetComponent<InAppPurchaseManager>().IsPurchased("LOC_Island"));
        }

        [Fact]
        public void NativePopupsRunTheChosenActionOnEachPlatform()
        {
            // Labels are recorded in the order they are pressed across all three platforms, giving
            // the final sequence No, Yes, No.
            var chosen = new List<string>();
            void Show()
            {
                var popup = new MNPopup("Title", "Message");
                popup.AddAction("Yes", () => chosen.Add("Yes"));
                popup.AddAction("No", () => chosen.Add("No"));
                popup.Show();
            }
            Show();
            Assert.Equal(new[] { "Yes", "No" }, EditorPopup.Buttons);
            EditorPopup.HostPress("No");
            // A platform change takes effect only after the engine is reset, so each Show after
            // this runs on the new native side.
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", "Android");
            EngineHost.Reset();
            Show();
            Assert.Equal(new[] { "Yes", "No" }, NativePopupsManager.Dialog.Buttons);
            NativePopupsManager.HostAnswer("Yes");
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", "IPhonePlayer");
            EngineHost.Reset();
            Show();
            // Index 1 selects the second action, "No".
            GameObject.Find("IOSPopUp").SendMessage("onPopUpCallBack", "1"); // the iOS side's answer: the button's index
            Assert.Equal(new[] { "No", "Yes", "No" }, chosen);

            MNP.ShowPreloader("", "");
            Assert.True(NativePopupsManager.PreloaderShown);
            MNP.HidePreloader();
            Assert.False(NativePopupsManager.PreloaderShown);

            string text = null;
            // A TextLimit of 4 cuts the entered "ABCDEF" to "ABCD" before OnPositiveButtonPressed
            // receives it.
            new MNInputTextPopup("Title", "", "OK") { TextLimit = 4, OnPositiveButtonPressed = t => text = t }.Show();
            UnityBridgeClass.HostEnterText("ABCDEF");
            Assert.Equal("ABCD", text);

            var button = new GameObject("Button", typeof(MNP_UIButton), typeof(UnityEngine.UI.Text)).GetComponent<MNP_UIButton>();
            // Title has to be assigned before SetText, which writes into that label.
            button.Title = button.GetComponent<UnityEngine.UI.Text>();
            button.SetText("OK");
            Assert.Equal("OK", button.Title.text);
        }
    }
}
