/*
 * These tests drive the game's web views end to end through the engine host: the policy pages
 * opened from Settings, the help popup and the in-app market. The constructor gives each test a
 * new device and a started game, and Dispose clears the two environment overrides and resets the
 * host. A test that changes reachability or system language through environment variables calls
 * Start again so the game picks up the new values. Frames.Until pumps engine frames until its
 * condition holds, and the assertions then check URL, page text, frame-rate settings and the
 * events sent to the UI state machine.
 */
using System;
using System.Linq;
using System.Reflection;
using DRARITEC.Crafties.UI;
using DRARITEC.Unity.Platform;
using DRARITECWebView;
using EvvoRo;
using Example;
using NodeCanvas.StateMachines;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The policy pages, the online help and the in-app market, served by the stand-in server.</summary>
    public class WebPageTests : IDisposable
    {
        public WebPageTests()
        {
            Boot.NewDevice();
            Start();
        }

        /// <summary>
        /// It is called again mid-test after the environment variables change.
        /// </summary>
        static void Start()
        {
            Boot.StartGame();
        }

        public void Dispose()
        {
            // These overrides are cleared so the next test's new device starts with the defaults.
            foreach (var name in new[] { "UNITY_INTERNET_REACHABILITY", "UNITY_SYSTEM_LANGUAGE" })
                Environment.SetEnvironmentVariable(name, null);
            EngineHost.Reset();
        }

        static UIController Ui => GameObject.Find("UIController").GetComponent<UIController>();

        /// <summary>Opens Settings (as the UI state machine does), taps one of its buttons; the web view once its page is loaded.</summary>
        static UniWebView OpenFromSettings(string button)
        {
            Ui.ShowPopup(UiScene.Prefab("SettingsPanelPopup"));
            Assert.True(NGUIHost.Click(Ui.CurrentPopup.transform.Find(button).gameObject));
            var view = DRARITECWebViewMain.Instance.GetComponent<UniWebView>();
            // The page must finish loading before the view is checked as shown with its toolbar.
            Frames.Until(() => !view.Loading, 20);
            Assert.True(view.Shown && view.toolBarShow);
            return view;
        }

        [Fact]
        public void PolicyPagesOpenOnlineOrFromTheBundledPageOfTheLanguage()
        {
            var view = OpenFromSettings("ButtonPrivacyPolicy");
            Assert.Equal("http://policies.example/privacy", view.url);
            Assert.Contains("Privacy Policy", view.PageText);
            UniWebView.HostClose(view);

            // Offline with Russian as the system language, the User Agreement comes from the
            // bundled ru.html under StreamingAssets.
            Environment.SetEnvironmentVariable("UNITY_INTERNET_REACHABILITY", "NotReachable");
            Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", "Russian");
            Start();
            view = OpenFromSettings("ButtonUserAgreement");
            Assert.StartsWith("file://", view.url);
            Assert.EndsWith("/StreamingAssets/EvvoRo/UserAgreement/ru.html", view.url);
            Assert.Contains("UserAgreement (ru)", view.PageText);

            // German has no bundled page, so while still offline the English page is shown.
            Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", "German");
            Start();
            Assert.Contains("PrivacyPolicy (en)", OpenFromSettings("ButtonPrivacyPolicy").PageText);
        }

        [Fact]
        public void HelpPageShowsUnderTheBusyFaderAtOneFrameASecondUntilClosed()
        {
            // vSync is set to 1 first, so the test can see the help page lower it to 0 and the
            // target frame rate to 1.
            QualitySettings.vSyncCount = 1;
            Ui.ShowPopup(PromoScene.HelpPopup); // the UI state machine's help state
            var view = GameObject.Find("WebView").GetComponent<UniWebView>();
            // The fader whose Id is 2 is the busy fader the help page is shown under.
            var busy = UnityEngine.Object.FindObjectsOfType<Fader>().Single(f => f.Id == 2);
            Frames.Until(() => view.Shown && busy.FadeComplete, 20);
            Assert.Equal("http://manual.example/help/", view.url);
            Assert.Contains("Help", view.PageText);
            Assert.Equal((0, 1, Fader.FaderStates.FadedIn), (QualitySettings.vSyncCount, Application.targetFrameRate, busy.CurrentState));

            // Closing the view restores vSync 1 and the device's TargetFPS and sends
            // OnClosePressed to the state machine; the busy fader then fades out.
            UniWebView.HostClose(view);
            Assert.Equal((1, Device.Instance.Settings.TargetFPS), (QualitySettings.vSyncCount, Application.targetFrameRate));
            Assert.Equal("OnClosePressed", Ui.GetComponent<FSMOwner>().SentEvents.Last().Name);
            Frames.Until(() => busy.CurrentState == Fader.FaderStates.FadedOut);

            // A page that fails to load closes the view as its close button does.
            Frames.WhileServerDown(() =>
            {
                Ui.ShowPopup(PromoScene.HelpPopup);
                Frames.Until(() => GameObject.Find("WebView").GetComponent<UniWebView>() == null, 20);
            });
            Assert.Equal(2, Ui.GetComponent<FSMOwner>().SentEvents.Count(e => e.Name == "OnClosePressed"));
            Frames.Until(() => busy.CurrentState == Fader.FaderStates.FadedOut);
        }

        [Fact]
        public void MarketOpensPastTheAgeCheckOnceItsManifestIsLoadedAndAnswersThePageLinks()
        {
            var button = GameObject.Find("UIController/UI Root").transform.Find("MarketButton").gameObject;
            // The market button turns active only once the market manifest has loaded.
            Frames.Until(() => button.activeSelf, 20);
            Ui.ShowMarket();
            EngineHost.RunFrames(10); // past the UI's short block against a double tap
            // Before the age-check popup is answered, no web view exists yet.
            Assert.Null(GameObject.Find("WebView"));
            PurchaseTests.Answer(Assert.IsType<ParentControlPopup>(Ui.CurrentPopup).transform);
            var view = GameObject.Find("WebView").GetComponent<UniWebView>();
            Frames.Until(() => !view.Loading, 20);
            // The page URL is the market path on the CDN for the English language.
            Assert.Equal("http://cdn.market-cdn.example/com.example.market/MarketV3/English/index.html", view.url);
            Assert.True(view.Shown);
            Assert.Contains("uniwebview://close", view.PageText);

            UniWebView.HostNavigate(view, "uniwebview://com.company.other");
            Assert.Contains("market://details?id=com.company.other", EngineHost.OpenedUrls);
            // Pausing hides the view; after resume the view is looked up again, reloads and shows
            // the same English index page.
            EngineHost.Pause();
            Assert.False(view.Shown);
            EngineHost.Resume();
            EngineHost.RunFrame();
            view = GameObject.Find("WebView").GetComponent<UniWebView>();
            Frames.Until(() => !view.Loading, 20);
            Assert.True(view.Shown);
            Assert.EndsWith("/English/index.html", view.url);

            UniWebView.HostNavigate(view, "uniwebview://close");
            EngineHost.RunFrame();
            Assert.Null(GameObject.Find("WebView"));
        }
    }
}
