/*
 * Exercises the SDK's standalone side against the server at Boot.SdkUrl: setup through the facade,
 * remote content listing, download, cache reads and clearing, in-app purchases answered through an
 * on-screen menu, push calls and host checks. Each asynchronous call returns a task object, and
 * the tests wait on it with Frames.Until before reading Success, Result or ErrorMessage. Several
 * tests run part of their body inside Frames.WhileServerDown to check how failures are reported.
 * One test swaps Config.MainUrl and puts the captured server URL back before asserting, so a
 * failure there does not leave Config pointing elsewhere.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Example;
using FenleNix;
using FenleNix.Default;
using FenleNix.Default.RemoteContent;
using FenleNix.IAP;
using FenleNix.RemoteContent;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Records the purchase callbacks, and whether any came off the thread that made it.</summary>
    internal class PurchaseListener : IPurchaseListener, IRestorePurchaseListener
    {
        /// <summary>
        /// Callback descriptions in arrival order. Tests compare them by index and by count, so
        /// each callback adds exactly one entry.
        /// </summary>
        public readonly List<string> Events = new List<string>();
        public bool OffMainThread;
        /// <summary>
        /// Captured when the listener is constructed, so "main" means the thread that created it,
        /// which is the test thread here.
        /// </summary>
        private readonly int _mainThread = Thread.CurrentThread.ManagedThreadId;
        /// <summary>
        /// OffMainThread only ever turns on: once any callback arrives on another thread it stays
        /// true, even if later callbacks come on the creating thread.
        /// </summary>
        private void Add(string e) { OffMainThread |= Thread.CurrentThread.ManagedThreadId != _mainThread; Events.Add(e); }
        public void OnPurchaseCancelled(IProduct product) { Add("cancelled " + product.Identifier); }
        public void OnPurchaseFailed(IProduct product, string errorMessage) { Add("failed " + errorMessage); }
        public void OnPurchaseValidationFailed(IProduct product) { Add("invalid " + product.Identifier); }
        /// <summary>
        /// The order id ends the entry, which is why the purchase test matches this event with
        /// StartsWith on the product part only.
        /// </summary>
        public void OnPurchaseSucceeded(IProduct product, IPurchase purchase) { Add("bought " + purchase.ProductId + " " + purchase.OrderId); }
        public void OnPurchaseRestored(IProduct product) { Add("restored " + product.Identifier); }
        public void OnRestoreFinishedSuccessfully() { Add("restore finished"); }
        public void OnRestoreFailed(string errorMessage) { Add("restore failed " + errorMessage); }
    }

    /// <summary>The SDK's standalone side, started through the facade on the Editor platform.</summary>
    public class SdkStandaloneTests
    {
        /// <summary>
        /// Captured once after start so that a test which redirects Config.MainUrl can put the
        /// original value back.
        /// </summary>
        private readonly string _serverUrl;

        /// <summary>
        /// xUnit builds a new instance for each test, so every fact begins with its own
        /// Boot.NewDevice and Boot.StartSdk.
        /// </summary>
        public SdkStandaloneTests()
        {
            Boot.NewDevice();
            Boot.StartSdk();
            _serverUrl = Boot.SdkUrl;
        }

        [Fact]
        public void SetAppIdThroughTheFacadeStartsTheEditorSide()
        {
            // Instance is used as a bool here. The task tests expect the same expression to turn
            // false after EngineHost.Quit, so this asserts that the queue exists.
            Assert.True(MessageQueue.Instance);
            Assert.Equal("4", Config.AppId);
            // The product list URL is the server URL plus the app id path. For example, app id 4
            // gives <server>/api/apps/4/products.
            Assert.Equal(_serverUrl + "/api/apps/4/products", Config.InAppListUrl);
            Assert.Equal("ContentManagerEditor", Sdk.GetContentManager().GetType().Name);
        }

        [Fact]
        public void RemoteContentIsListedDownloadedCachedAndCleared()
        {
            var manager = Sdk.GetContentManager();
            // The cache is cleared first, so the downloads below go to the server and
            // LatestInCache is set by this test rather than by an earlier one.
            manager.ClearCache();
            var listTask = manager.RequestContentList();
            Frames.Until(() => listTask.Finished);
            Assert.True(listTask.Success, listTask.ErrorMessage);
            var items = listTask.Result.ToList();
            // The manager keeps the fetched list: GetContentList must have as many entries as the
            // request returned.
            Assert.Equal(items.Count, manager.GetContentList().Count());

            var image = items.First(c => c.Type == ContentType.Image);
            var texture = image.DownloadAsTexture();
            float progress = 0;
            var progressThread = 0;
            // The listener records the last progress value and the thread it ran on. The asserts
            // below require a final 1 on the test thread, so progress is delivered on the main
            // thread.
            texture.NotifyProgressChanged(t => { progress = t.Progress; progressThread = Thread.CurrentThread.ManagedThreadId; });
            Frames.Until(() => texture.Finished);
            Assert.True(texture.Success, texture.ErrorMessage);
            Assert.True(texture.Result.width > 0);
            Assert.Equal(1f, progress);
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, progressThread);
            Assert.True(image.LatestInCache);

            var binary = items.First(c => c.Type == ContentType.Binary);
            var bytes = binary.DownloadAsBinary();
            Frames.Until(() => bytes.Finished);
            using (var reader = bytes.Result)
                Assert.Equal(binary.Size, reader.ReadBytes(1 << 20).Length);

            var text = items.First(c => c.Type == ContentType.Text);
            var json = text.DownloadAsText();
            Frames.Until(() => json.Finished);
            using (var reader = json.Result)
                Assert.StartsWith("{", reader.ReadToEnd().Trim());

            // The same binary item is downloaded again, this time as a bundle, and that must also
            // succeed with a result.
            var bundle = binary.DownloadAsBundle();
            Frames.Until(() => bundle.Finished);
            Assert.True(bundle.Success, bundle.ErrorMessage);
            Assert.NotNull(bundle.Result);

            var cached = image.ReadTextureFromCache();
            Frames.Until(() => cached.Finished);
            Assert.Equal(texture.Result.width, cached.Result.width);
            var cachedText = text.ReadTextFromCache();
            Assert.True(cachedText.Success);
            // The cached text reader is disposed at once, so no open reader remains on the cache
            // before the files are locked and cleared below.
            cachedText.Result.Dispose();
            // Opening the cached file with FileShare.None locks it for this block. Both a cache
            // read and a fresh download of the same item must fail while the lock is held.
            using (new FileStream(Path.Combine(Content.CacheDir, binary.Identifier), FileMode.Open, FileAccess.Read, FileShare.None))
            {
                Assert.False(binary.ReadBinaryFromCache().Success);
                var locked = binary.DownloadAsBinary();
                Frames.Until(() => locked.Finished);
                Assert.False(locked.Success);
            }

            // After ClearCache the list is empty. Cache reads then fail with the exact message
            // "File not found": at once for binary, and through a finished task for textures.
            manager.ClearCache();
            Assert.Empty(manager.GetContentList());
            var missing = binary.ReadBinaryFromCache();
            Assert.False(missing.Success);
            Assert.Equal("File not found", missing.ErrorMessage);
            var missingTexture = image.ReadTextureFromCache();
            Frames.Until(() => missingTexture.Finished);
            Assert.Equal("File not found", missingTexture.ErrorMessage);
        }

        [Fact]
        public void ContentDatesAreUtcAndTheCacheHoldsInAnyTimeZone()
        {
            // The whole test runs in a zone behind UTC, so any conversion of content dates to
            // local time would show up as a shifted Updated value or a stale cache check.
            Frames.InTimeZone("America/Los_Angeles", () =>
            {
                var manager = Sdk.GetContentManager();
                manager.ClearCache();
                var list = manager.RequestContentList();
                Frames.Until(() => list.Finished);
                var icon = list.Result.First(c => c.Identifier == "icon");
                // Updated must equal the listed time read as UTC, not shifted by the zone's
                // offset.
                Assert.Equal(new System.DateTime(2016, 5, 1, 10, 0, 0, System.DateTimeKind.Utc), icon.Updated);
                var download = icon.DownloadAsBinary();
                Frames.Until(() => download.Finished);
                Assert.True(icon.LatestInCache);
                // With the server down, the second download still succeeds. It can only be served
                // from the cached copy that LatestInCache reported as current.
                Frames.WhileServerDown(() =>
                {
                    var again = icon.DownloadAsBinary();
                    Frames.Until(() => again.Finished);
                    Assert.True(again.Success, again.ErrorMessage);
                });
            });
        }

        [Fact]
        public void ContentDownloadFailsWithItsMessageWhenTheServerIsDown()
        {
            var manager = Sdk.GetContentManager();
            var listTask = manager.RequestContentList();
            Frames.Until(() => listTask.Finished);
            var item = listTask.Result.First(c => c.Type == ContentType.Binary);
            // The list is fetched before the cache is cleared and before the server goes down, so
            // the item exists but has no cached copy to fall back on.
            manager.ClearCache();
            Frames.WhileServerDown(() =>
            {
                var download = item.DownloadAsBinary();
                // SpinUntil polls for 1000 ms on the test thread without running frames, so
                // Finished must still be false when it gives up.
                Assert.False(SpinWait.SpinUntil(() => download.Finished, 1000)); // it finishes in a frame, as the other failures do
                Frames.Until(() => download.Finished);
                Assert.False(download.Success);
                Assert.False(string.IsNullOrEmpty(download.ErrorMessage));
                var list = manager.RequestContentList();
                Frames.Until(() => list.Finished);
                Assert.False(list.Success);
            });
            Config.MainUrl = "http://google.com"; // answers every path 200 with an empty body
            // A 200 answer with an empty body must still make the list request fail, rather than
            // yield an empty list.
            var bad = manager.RequestContentList();
            Frames.Until(() => bad.Finished);
            Config.MainUrl = _serverUrl;
            Assert.False(bad.Success);
            // A freshly built ContentManagerEditor returns a non-null list even before any request
            // is made.
            Assert.NotNull(new ContentManagerEditor().GetContentList());
        }

        [Fact]
        public void PurchasesGoThroughTheTestPurchaseMenu()
        {
            var manager = Sdk.GetInAppPurchaseManager();
            var listener = new PurchaseListener();
            // Init takes a key and the listener that receives every later purchase callback. The
            // product lookups below need init to have finished.
            var init = manager.Init("key", listener);
            Frames.Until(() => init.Finished);
            Assert.True(init.Success, init.ErrorMessage);
            Assert.True(manager.Inited);
            var garden = manager.GetProductById("com.fenbemex.papermates.unlock_garden");
            var island = manager.GetProductById("com.fenbemex.papermates.unlock_island");
            Assert.Equal("USD", garden.Currency);

            // Launching the flow opens the test purchase menu. PurchaseInProgress stays true until
            // one of its buttons is clicked.
            manager.LaunchPurchaseFlow(island);
            Assert.True(manager.PurchaseInProgress);
            // Cancel yields exactly one event and clears PurchaseInProgress.
            EngineHost.ClickGuiButton("Cancel");
            Frames.Until(() => listener.Events.Count == 1);
            Assert.Equal("cancelled " + island.Identifier, listener.Events[0]);
            Assert.False(manager.PurchaseInProgress);

            // The buy step runs only when the product is not already among the purchased
            // non-consumables. The ownership assert after it holds either way.
            if (manager.GetPurchasedNonConsumables().All(p => p.Identifier != garden.Identifier))
            {
                manager.LaunchPurchaseFlow(garden);
                EngineHost.ClickGuiButton("Buy");
                Frames.Until(() => listener.Events.Count == 2);
                Assert.StartsWith("bought " + garden.Identifier + " ", listener.Events[1]);
                Assert.Null(GameObject.Find("FenleNix.PurchaseMenu"));
            }
            Assert.Contains(manager.GetPurchasedNonConsumables(), p => p.Identifier == garden.Identifier);

            listener.Events.Clear();
            // Buying an owned non-consumable fails synchronously: the single "failed" event is
            // there right after the call, without running any frames.
            manager.LaunchPurchaseFlow(garden);
            Assert.StartsWith("failed ", listener.Events.Single());
            Assert.Contains("already purchased", listener.Events.Single());

            listener.Events.Clear();
            // Restore reports each owned product and then the finish, in that order. Only garden
            // is expected, since the island purchase was cancelled.
            manager.RestorePurchases(listener);
            Frames.Until(() => listener.Events.Count == 2);
            Assert.Equal(new[] { "restored " + garden.Identifier, "restore finished" }, listener.Events);
        }

        [Fact]
        public void PushCallsSucceedOnlyWhenTheNetworkIsReachable()
        {
            var push = Sdk.GetPushManager();
            // Init with a null second argument, Subscribe and Unsubscribe are started together and
            // waited on as one set.
            var tasks = new[] { push.Init("sender", null), push.Subscribe("news"), push.Unsubscribe("news") };
            Frames.Until(() => tasks.All(t => t.Finished));
            Assert.All(tasks, t => Assert.True(t.Success, t.ErrorMessage));

            Frames.WhileServerDown(() =>
            {
                var offline = push.Subscribe("news");
                Frames.Until(() => offline.Finished);
                // Push calls made offline fail with the exact message "Network not available".
                Assert.Equal("Network not available", offline.ErrorMessage);
            });
        }

        [Fact]
        public void SdkUtilsCheckHostsAndOpenThePage()
        {
            Assert.True(SdkUtilsStandalone.IsNetworkAvailable());
            // Reachability depends on the full URL, not just the host: the same server counts as
            // reachable for the known app path and unreachable for an unknown app id.
            Assert.True(SdkUtilsStandalone.IsHostReachable(_serverUrl + "/api/apps/4/products"));
            Assert.False(SdkUtilsStandalone.IsHostReachable(_serverUrl + "/api/apps/none/products"));
            SdkUtilsStandalone.OpenFacebookPage("page");
            // The opened URL is read back from EngineHost.OpenedUrls, and the last entry must end
            // with the page name.
            Assert.EndsWith("/page", EngineHost.OpenedUrls.Last());
        }
    }
}
