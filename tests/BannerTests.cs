/*
 * Each test starts the game through Boot and EngineHost and then reads what the banner code did.
 * It checks the OnBannerClosed events the UI state machine sent, the ad type Appodeal.HostShowing
 * reports, the URLs and movies the host opened, and the lines in BannerApi.Logs. The constructor
 * points the data and cache paths at a fresh temp folder through environment variables and empties
 * the log. Dispose unsets every variable in Settings and resets the host, so nothing carries over
 * into the next test. Tests that need a device which has already run once go through SecondLaunch,
 * which keeps the same data folder across Quit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppodealAds.Unity.Api;
using DRARITEC.AppodealAds;
using DRARITEC.Crafties.Banner;
using DRARITEC.Crafties.InApp;
using Example;
using NodeCanvas.StateMachines;
using QuaroLor;
using Stubs.Server;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Banners between screens: BannerManager, QuaroLor's own banners, Appodeal, the no-ads system. Each test
    /// starts on a new install (its own data and cache folders).</summary>
    public class BannerTests : IDisposable
    {
        /// <summary>
        /// The host reads these variables. Dispose clears all three, so the bundle identifier that
        /// only one test sets does not reach the next test.
        /// </summary>
        static readonly string[] Settings = { "UNITY_PERSISTENT_DATA_PATH", "UNITY_TEMPORARY_CACHE_PATH", "UNITY_BUNDLE_IDENTIFIER" };

        public BannerTests()
        {
            // A new Guid for every instance gives each test its own folder, since xUnit builds a
            // new class instance for each test.
            var dir = Path.Combine(Path.GetTempPath(), "BannerTests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable(Settings[0], Path.Combine(dir, "data"));
            Environment.SetEnvironmentVariable(Settings[1], Path.Combine(dir, "cache"));
            // The log is cleared under the same lock that Logged takes, so a test reads only its
            // own log lines.
            lock (BannerApi.Logs) BannerApi.Logs.Clear();
        }

        public void Dispose()
        {
            foreach (var name in Settings) Environment.SetEnvironmentVariable(name, null);
            EngineHost.Reset();
        }

        /// <summary>
        /// Fsm and Manager are looked up again on every read, so after Quit and StartGame they
        /// refer to the new launch's objects.
        /// </summary>
        static FSMOwner Fsm => SceneObject.Builder.Resolve<FSMOwner>("UiFsm");
        /// <summary>
        /// This counts every close sent so far on the current UiFsm, so assertions compare totals,
        /// not increments.
        /// </summary>
        static int Closed => Fsm.SentEvents.Count(e => e.Name == "OnBannerClosed");
        static BannerManager Manager => GameObject.Find("BannerManager").GetComponent<BannerManager>();
        static bool Logged(string log) { lock (BannerApi.Logs) return BannerApi.Logs.Contains(log); }

        /// <summary>The second launch on the device: the first one ran and quit.</summary>
        static void SecondLaunch()
        {
            // The first launch only marks the device as run before; Quit keeps the data folder
            // because the environment variables stay set.
            Boot.StartGame();
            EngineHost.Quit();
            Boot.StartGame();
        }

        /// <summary>The device going on or off line (the host's network state).</summary>
        static void SetReachability(NetworkReachability state) =>
            typeof(Application).GetProperty(nameof(Application.internetReachability)).SetValue(null, state);

        [Fact]
        public void BannerManagerSkipsTheFirstRunAndEachSessionsFirstCall()
        {
            // First launch: neither call shows anything and each sends a close at once, which
            // gives the count of 2.
            Boot.StartGame();
            Manager.ShowBannerIfPossible();
            Manager.ShowBannerIfPossible();
            Assert.Equal(2, Closed);
            EngineHost.Quit();

            // The count drops to 1 because it is read from the new launch's UiFsm, and the
            // session's first call again closes at once.
            Boot.StartGame();
            Manager.ShowBannerIfPossible();
            Assert.Equal(1, Closed);
            // Through QuaroLorSystem: no banner picture is cached yet, so QuaroLor's Appodeal video fills in.
            Manager.ShowBannerIfPossible();
            Assert.Equal(Appodeal.SKIPPABLE_VIDEO, Appodeal.HostShowing);
            // The video has to close by itself before the test ends, which brings this launch's
            // count to 2.
            Frames.Until(() => Closed == 2);
        }

        [Fact]
        public void CrossPromoBannersAreShownLoggedAndOpenTheirLinkPastTheAgeGate()
        {
            // A second launch is needed because on the first run the manager would show nothing.
            SecondLaunch();
            // The wait lasts until both pictures and the video sit in the cache, so the banners
            // below can show.
            Frames.Until(() => new[] { "b1.png", "b2.png", "b2.mp4" }.All(f => PictureCache.GetPathByFilename(f) != null));
            // The session's first call closes at once, so only the second call shows banner b1.
            Manager.ShowBannerIfPossible();
            Manager.ShowBannerIfPossible();
            Frames.Until(() => Logged("b1 view"));
            var picture = UnityEngine.Object.FindObjectOfType<NGUIBannerView>().GetComponentInChildren<UITexture>();
            Assert.NotNull(picture.mainTexture);

            // The tap only sends OnTap: no store page opens until the age gate is confirmed.
            NGUIHost.Click(picture.gameObject);
            Assert.Equal("OnTap", Fsm.SentEvents.Last().Name);
            Assert.Empty(EngineHost.OpenedUrls);
            Manager.OnAgeConfirmed();
            Assert.Equal("https://play.example/store/apps/details?id=com.company.other", EngineHost.OpenedUrls.Single());
            // The count is 2: one close from the skipped first call and one from b1 closing after
            // its link opened.
            Assert.Equal(2, Closed);
            Frames.Until(() => Logged("b1 click") && Logged("b1 redirect") && UnityEngine.Object.FindObjectOfType<NGUIBannerView>() == null);

            // The least recently shown one next: a video, played before its picture shows.
            Manager.ShowBannerIfPossible();
            Assert.Equal("file://" + PictureCache.GetPathByFilename("b2.mp4"), EngineHost.PlayedMovies.Last());
            Frames.Until(() => Logged("b2 view"));
            var view = UnityEngine.Object.FindObjectOfType<NGUIBannerView>();
            // While the device is offline, a tap opens no second link and sends no second OnTap.
            SetReachability(NetworkReachability.NotReachable);
            NGUIHost.Click(view.GetComponentInChildren<UITexture>().gameObject);
            Assert.Single(EngineHost.OpenedUrls);
            Assert.Single(Fsm.SentEvents, e => e.Name == "OnTap");
            SetReachability(NetworkReachability.ReachableViaLocalAreaNetwork);
            // The close button ends b2: it is logged as viewed but never as clicked.
            NGUIHost.Click(view.GetComponentInChildren<UIButton>().gameObject);
            Assert.Equal(3, Closed);
            Frames.Until(() => Logged("b2 viewed"));
            Assert.False(Logged("b2 click"));

            // A show time saved under an id that is no plain name is read back with the next metadata.
            var campaigns = new CampaignStorage(new[] { new Campaign { Id = "c1", Priority = 1 } });
            var storage = new BannerStorage();
            storage.PutBannerMetadata(new[] { new BannerInfo { Id = "b-3", CampaignId = "c1" } }, campaigns);
            storage.GetBannerToShow();
            // A fresh BannerInfo read by a fresh BannerStorage, so its timestamp can only come
            // from what GetBannerToShow saved for id b-3.
            var again = new BannerInfo { Id = "b-3", CampaignId = "c1" };
            new BannerStorage().PutBannerMetadata(new[] { again }, campaigns);
            Assert.True(again.ShowTimestamp > 0);
        }

        [Fact]
        public void AnUnreadableListAndNoFrequenceLeaveOneAppodealVideoPerSession()
        {
            // The identifier is set before StartGame so that this launch requests the list for it;
            // Dispose clears it.
            Environment.SetEnvironmentVariable("UNITY_BUNDLE_IDENTIFIER", "com.company.nobanners");
            var logs = new List<(string Text, LogType Type)>();
            // The handler is kept in a variable so the finally block can remove the same delegate,
            // even when an assertion fails.
            Application.LogCallback onLog = (text, stack, type) => logs.Add((text, type));
            Application.logMessageReceived += onLog;
            try
            {
                Boot.StartGame();
                // The failed list read is logged under this text; waiting for it makes sure the
                // list request has already failed.
                Frames.Until(() => logs.Any(l => l.Text.Contains("Can't get campaign info")));
                // The first call on QuaroLorMain still shows an Appodeal video and returns true.
                Assert.True(QuaroLorMain.Instance.ShowBannerIfPossible(null));
                var closed = false;
                QuaroLorMain.Instance.BannerClosed += () => closed = true;
                Frames.Until(() => closed);
                // The same session's second call returns false: only one video per session.
                Assert.False(QuaroLorMain.Instance.ShowBannerIfPossible(null));
                // The failed list must be logged as a message, never as an exception.
                Assert.DoesNotContain(logs, l => l.Type == LogType.Exception);
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }
        }

        /// <summary>The Appodeal build's scene object and banner system, wired as that build variant registers them.</summary>
        static AppodealBannerSystem AppodealBuild()
        {
            // The wrapper is registered before BuildUp, so the system gets it injected; Init then
            // runs with it, and one frame follows.
            SceneObject.Builder.RegisterInstance(new GameObject("AppodealWrapper").AddComponent<AppodealWrapper>());
            var system = (AppodealBannerSystem)SceneObject.Builder.BuildUp(new AppodealBannerSystem());
            system.Init();
            EngineHost.RunFrame();
            return system;
        }

        [Fact]
        public void AppodealShowsAVideoAfterTheFirstRunAndClosesOneThatNeverStarts()
        {
            Boot.StartGame();
            var system = AppodealBuild();
            // The wait lasts until the video interval is stored in PlayerPrefs, that is, until the
            // Appodeal config has been read.
            Frames.Until(() => PlayerPrefs.HasKey("appodeal.video_interval"));
            // First run: the call closes at once and nothing shows, so HostShowing stays 0.
            system.ShowBannerIfPossible();
            Assert.Equal(1, Closed);
            Assert.Equal(0, Appodeal.HostShowing);
            EngineHost.Quit();

            Boot.StartGame();
            // Quit tore down the scene, so the wrapper and the system are built again for this
            // launch.
            system = AppodealBuild();
            // Screens change until the config is in and a video shows.
            Frames.Until(() => { system.ShowBannerIfPossible(); return Appodeal.HostShowing != 0; });
            // The count is saved once the video shows, so the next wait waits for exactly this
            // video's close.
            var closed = Closed;
            Frames.Until(() => Closed == closed + 1);
            EngineHost.RunFrames(120); // past that video's own 4-second check

            // An SDK that never reports the show: the anti-hang timer closes it after 4 seconds.
            Appodeal.setSkippableVideoCallbacks(null);
            system.ShowBannerIfPossible();
            // Time.time is taken right after the show, so the assertion below checks that at least
            // 4 seconds of game time passed before the close.
            var shownAt = Time.time;
            Frames.Until(() => Closed == closed + 2);
            Assert.True(Time.time - shownAt >= 4f);

            // A full-version owner gets no video, an interstitial instead.
            var iap = GameObject.Find("InAppPurchase").GetComponent<InAppPurchaseManager>();
            Frames.Until(() => iap.Inited);
            iap.GetFullVersion();
            Frames.Until(() => iap.PurchaseInProgress);
            iap.ContinueTransaction();
            EngineHost.ClickGuiButton("Buy");
            Frames.Until(() => !iap.PurchaseInProgress);
            system.ShowBannerIfPossible();
            Assert.Equal(Appodeal.INTERSTITIAL, Appodeal.HostShowing);
        }

        [Fact]
        public void FakeBannerSystemClosesAtOnce()
        {
            Boot.StartGame();
            ((IBannerSystem)SceneObject.Builder.BuildUp(new FakeBannerSystem())).ShowBannerIfPossible();
            Assert.Equal(1, Closed);
        }
    }
}
