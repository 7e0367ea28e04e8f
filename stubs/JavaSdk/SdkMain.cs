// Stands in for the SDK's Java library entry points: com.valrevik.SdkMain, com.valrevik.common.SdkUtils and CurrentContextStorage.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using UnityEngine;

namespace Stubs.JavaSdk
{
    [JavaClass("com.valrevik.SdkMain")]
    public static class SdkMain
    {
        /// <summary>The lifecycle calls received, in order ("onCreate", "onPause", "onResume", "onDestroy").</summary>
        public static readonly List<string> Lifecycle = new List<string>();

        static volatile int _socketTimeout = 30000, _connectionTimeout = 15000;
        static volatile string _appId, _url = "http://api-mobile.example";
        static ContentManager _contentManager;
        static InAppManager _inAppManager;
        static PushAgent _pushAgent;

        public static int getSocketTimeout() { return _socketTimeout; }
        public static void setSocketTimeout(int milliseconds) { _socketTimeout = milliseconds; }
        public static void setConnectionTimeout(int milliseconds) { _connectionTimeout = milliseconds; }

        public static void onCreate(Activity activity) { Record("onCreate"); }
        public static void onPause(Activity activity) { Record("onPause"); }
        public static void onResume(Activity activity) { Record("onResume"); }
        public static void onDestroy(Activity activity) { Record("onDestroy"); }

        public static void setAppId(string appId) { _appId = appId; }
        public static void setAppId(string appId, string url) { _appId = appId; _url = url.TrimEnd('/'); }

        public static ContentManager getContentManager() { lock (Lifecycle) return _contentManager ?? (_contentManager = new ContentManager()); }
        public static InAppManager getInAppManager() { lock (Lifecycle) return _inAppManager ?? (_inAppManager = new InAppManager()); }
        public static PushAgent getPushAgent() { lock (Lifecycle) return _pushAgent ?? (_pushAgent = new PushAgent()); }

        /// <summary>{url}/api/apps/{appId}/{resource} on the SDK's backend.</summary>
        internal static string ApiUrl(string resource) { return _url + "/api/apps/" + _appId + "/" + resource; }
        internal static TimeSpan RequestTimeout { get { return TimeSpan.FromMilliseconds(_connectionTimeout + _socketTimeout); } }

        static void Record(string call) { lock (Lifecycle) Lifecycle.Add(call); }
    }

    [JavaClass("com.valrevik.common.SdkUtils")]
    public static class SdkUtils
    {
        /// <summary>A probe request to a public host (through the HTTP proxy when one is set); true on a 2xx answer.</summary>
        public static bool isNetworkAvailable(Context context) { return Java.Answers("http://google.com"); }

        public static void openFacebookPage(string pageId) { Application.OpenURL("https://www.facebook.com/" + pageId); }
    }

    [JavaClass("com.valrevik.common.CurrentContextStorage")]
    public static class CurrentContextStorage
    {
        public static Context getAppContext() { return UnityPlayer.currentActivity; }
    }

    /// <summary>What the Java side's threads and HTTP do.</summary>
    static class Java
    {
        static readonly HttpClient Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        /// <summary>Runs work as a Java thread would; an uncaught exception is logged, as Android logs a crash.</summary>
        internal static void Run(Action work)
        {
            try { work(); }
            catch (Exception e) { Debug.LogError("Uncaught exception in Java thread " + Thread.CurrentThread.Name + ": " + e); }
        }

        /// <summary>Work on a worker thread, so listeners are never called inside the caller's call.</summary>
        internal static void Background(Action work) { new Thread(() => Run(work)) { IsBackground = true }.Start(); }

        internal static HttpResponseMessage Send(HttpMethod method, string url)
        {
            using (var cancel = new CancellationTokenSource(SdkMain.RequestTimeout))
                return Client.SendAsync(new HttpRequestMessage(method, url), HttpCompletionOption.ResponseHeadersRead, cancel.Token).GetAwaiter().GetResult();
        }

        internal static string GetString(string url)
        {
            using (var response = Send(HttpMethod.Get, url))
                return response.EnsureSuccessStatusCode().Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }

        internal static bool Answers(string url)
        {
            try { using (var response = Send(HttpMethod.Head, url)) return response.IsSuccessStatusCode; }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException) { return false; }
        }
    }
}
