/*
 * Tests the Android side of the SDK facade, asserting what the Java-side stubs record: lifecycle
 * calls, socket timeout, purchases and push payloads. AndroidBoot sets the platform, starts a new
 * device with an empty store account and starts the SDK. Every asynchronous call returns a task
 * that the test polls with Frames.Until until Finished, then checks Success, Result or
 * ErrorMessage. Failures are produced by running the call inside Frames.WhileServerDown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Example;
using FenleNix;
using FenleNix.Android;
using FenleNix.IAP;
using FenleNix.Push;
using FenleNix.RemoteContent;
using Stubs.JavaSdk;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Boots once on the Android platform setting, so the facade picks SdkAndroid.</summary>
    public sealed class AndroidBoot : IDisposable
    {
        /// <summary>
        /// As a class fixture it is created once before the first test in SdkAndroidTests and
        /// disposed after the last, so all of them share one booted SDK and one account.
        /// </summary>
        public AndroidBoot()
        {
            // The platform is set before the SDK starts, because the facade chooses its Android
            // implementation from it.
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", "Android");
            Boot.NewDevice();
            InAppManager.ClearAccount();
            Boot.StartSdk();
        }

        public void Dispose()
        {
            InAppManager.ClearAccount();
            Environment.SetEnvironmentVariable("UNITY_PLATFORM", null);
            EngineHost.Reset();
        }
    }

    public class SdkAndroidTests : IClassFixture<AndroidBoot>
    {
        [Fact]
        public void SetAppIdForwardsLifecycleAndTimeout()
        {
            Assert.Equal(RuntimePlatform.Android, Application.platform);
            Assert.Equal(30f, Sdk.Timeout);
            Sdk.Timeout = 10f;
            // The facade's timeout is in seconds and the Java side's in milliseconds: 10 becomes
            // 10000.
            Assert.Equal(10000, SdkMain.getSocketTimeout());
            Assert.Equal(10f, Sdk.Timeout);

            // Under the app id "5" the content list request fails, and the real id and URL are set
            // again so the other tests in the shared fixture work.
            Sdk.SetAppId("5");
            var unknownApp = Sdk.GetContentManager().RequestContentList();
            Frames.Until(() => unknownApp.Finished);
            Assert.False(unknownApp.Success);
            Sdk.SetAppId(Boot.AppId, Boot.SdkUrl);

            // The earlier count is taken so that only the calls from this pause, resume and quit
            // are compared.
            var before = SdkMain.Lifecycle.Count;
            EngineHost.Pause();
            EngineHost.Resume();
            EngineHost.Quit();
            Assert.Contains("onCreate", SdkMain.Lifecycle);
            Assert.Equal(new[] { "onPause", "onResume", "onDestroy" }, SdkMain.Lifecycle.Skip(before));
            // Quitting ends the engine, so it is reset and the message queue created again before
            // the fixture's other tests run.
            EngineHost.Reset();
            MessageQueue.CreateMessageQueue();
        }

        [Fact]
        public void RemoteContentIsListedDownloadedCachedAndCleared()
        {
            var manager = Sdk.GetContentManager();
            var listTask = manager.RequestContentList();
            Frames.Until(() => listTask.Finished);
            Assert.True(listTask.Success, listTask.ErrorMessage);
            var items = listTask.Result.ToList();
            Assert.Equal(4, items.Count);
            // The cache is cleared first so the download comes from the server and the cache flag
            // afterwards proves it was written.
            manager.ClearCache();

            var image = items.First(c => c.Type == ContentType.Image);
            var texture = image.DownloadAsTexture();
            float progress = 0;
            int progressThread = 0;
            // The callback records the last reported progress and the thread it ran on; progress
            // must end at 1 and be reported on the test's own thread.
            texture.NotifyProgressChanged(t => { progress = t.Progress; progressThread = Thread.CurrentThread.ManagedThreadId; });
            Frames.Until(() => texture.Finished);
            Assert.True(texture.Success, texture.ErrorMessage);
            Assert.Equal(4, texture.Result.width);
            Assert.Equal(1f, progress);
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, progressThread);
            Assert.True(image.LatestInCache);

            var binary = items.First(c => c.Type == ContentType.Binary);
            var bytes = binary.DownloadAsBinary();
            Frames.Until(() => bytes.Finished);
            using (var reader = bytes.Result)
                Assert.Equal(binary.Size, reader.ReadBytes(1 << 20).Length);
            var text = items.First(c => c.Type == ContentType.Text).DownloadAsText();
            Frames.Until(() => text.Finished);
            using (var reader = text.Result)
                Assert.StartsWith("{", reader.ReadToEnd().Trim());
            // The same binary item is also loaded as an asset bundle.
            var bundle = binary.DownloadAsBundle();
            Frames.Until(() => bundle.Finished);
            Assert.NotNull(bundle.Result);

            var cached = image.ReadTextureFromCache();
            Frames.Until(() => cached.Finished);
            Assert.True(cached.Success, cached.ErrorMessage);

            manager.ClearCache();
            // After the cache is cleared, reading from it fails with "File not found" instead of
            // downloading.
            var missing = binary.ReadBinaryFromCache();
            Frames.Until(() => missing.Finished);
            Assert.Equal("File not found", missing.ErrorMessage);
            Frames.WhileServerDown(() =>
            {
                var failed = binary.DownloadAsBinary();
                // SpinUntil waits one second without advancing frames; the task must stay
                // unfinished, because completion is only delivered when frames run.
                Assert.False(SpinWait.SpinUntil(() => failed.Finished, 1000), "finished off the main thread");
                Frames.Until(() => failed.Finished);
                Assert.False(failed.Success);
                Assert.False(string.IsNullOrEmpty(failed.ErrorMessage));
            });
        }

        [Fact]
        public void ContentDatesAreUtcInAnyTimeZone()
        {
            Frames.InTimeZone("America/Los_Angeles", () =>
            {
                var list = Sdk.GetContentManager().RequestContentList();
                Frames.Until(() => list.Finished);
                // The icon's Updated value is the same UTC instant and kind even with Los Angeles
                // as the local zone.
                Assert.Equal(new DateTime(2016, 5, 1, 10, 0, 0, DateTimeKind.Utc), list.Result.First(c => c.Identifier == "icon").Updated);
            });
        }

        [Fact]
        public void PurchasesAreCancelledUnlessPaidAndOwnedOnesRestore()
        {
            var manager = Sdk.GetInAppPurchaseManager();
            var listener = new PurchaseListener();
            var init = manager.Init("key", listener);
            Frames.Until(() => init.Finished);
            Assert.True(init.Success, init.ErrorMessage);
            var full = manager.GetProductById("com.fenbemex.papermates.full_version");
            Assert.Equal("USD", full.Currency);
            // The invariant two-decimal price must equal the local price without its dollar sign.
            Assert.Equal(full.Price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture), full.LocalPrice.TrimStart('$'));
            Assert.NotEmpty(full.Content);

            // Without NextPurchasePaid the flow reports a cancellation and ends the purchase.
            manager.LaunchPurchaseFlow(full);
            Frames.Until(() => listener.Events.Count == 1);
            Assert.Equal("cancelled " + full.Identifier, listener.Events[0]);
            Assert.False(manager.PurchaseInProgress);

            InAppManager.NextPurchasePaid = true;
            manager.LaunchPurchaseFlow(full);
            Frames.Until(() => listener.Events.Count == 2);
            Assert.StartsWith("bought " + full.Identifier + " ", listener.Events[1]);
            // Once paid, the full version is listed among the owned non-consumables.
            Assert.Contains(manager.GetPurchasedNonConsumables(), p => p.Identifier == full.Identifier);

            manager.RestorePurchases(listener);
            Frames.Until(() => listener.Events.Last() == "restore finished");
            Assert.Contains("restored " + full.Identifier, listener.Events);
            // The listener records whether any callback ran off the main thread.
            Assert.False(listener.OffMainThread);
        }

        private class PushListener : IPushNotificationListener
        {
            /// <summary>
            /// Holds only the latest delivered message.
            /// </summary>
            public IDictionary<string, string> Message;
            public void OnNotificationReceived(IDictionary<string, string> message) { Message = message; }
        }

        [Fact]
        public void PushDeliversTheLaunchPayloadAndFailsOffline()
        {
            var push = Sdk.GetPushManager();
            var listener = new PushListener();
            // The payload is set before Init so it is delivered as the launch message; the finally
            // block clears it because the field is static.
            PushAgent.LaunchPayload = "{\"screen\":\"garden\",\"count\":2}";
            try
            {
                var init = push.Init("sender", listener);
                var subscribe = push.Subscribe("news");
                var unsubscribe = push.Unsubscribe("news");
                // All three tasks are waited for together before their results are checked.
                Frames.Until(() => init.Finished && subscribe.Finished && unsubscribe.Finished);
                Assert.All(new[] { init, subscribe, unsubscribe }, t => Assert.True(t.Success, t.ErrorMessage));
                Frames.Until(() => listener.Message != null);
                Assert.Equal("garden", listener.Message["screen"]);
                // Values are delivered as strings, so the number 2 becomes "2".
                Assert.Equal("2", listener.Message["count"]);
            }
            finally
            {
                PushAgent.LaunchPayload = null;
            }

            Frames.WhileServerDown(() =>
            {
                var offline = push.Subscribe("news");
                Frames.Until(() => offline.Finished);
                Assert.False(offline.Success);
                Assert.False(string.IsNullOrEmpty(offline.ErrorMessage));
            });
        }

        [Fact]
        public void SdkUtilsCheckTheNetworkAndOpenThePage()
        {
            Assert.True(SdkUtilsAndroid.IsNetworkAvailable());
            SdkUtilsAndroid.OpenFacebookPage("page");
            Assert.EndsWith("/page", EngineHost.OpenedUrls.Last());
            Frames.WhileServerDown(() =>
            {
                // While the server is down the host check fails, whatever host name is passed.
                Assert.False(SdkUtilsAndroid.IsHostReachable("ignored"));
            });
        }
    }
}
