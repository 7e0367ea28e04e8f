// Stand-in for Unity's Application: settings read from environment variables (UNITY_*), OpenURL recorded, Quit requested.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static partial class Application
    {
        static Application() { LoadSettings(); }

        public static bool isPlaying => true;
        public static RuntimePlatform platform { get; private set; }
        public static string persistentDataPath { get; private set; }
        public static string temporaryCachePath { get; private set; }
        public static string streamingAssetsPath => AppContext.BaseDirectory + "StreamingAssets";
        public static NetworkReachability internetReachability { get; private set; }
        public static SystemLanguage systemLanguage { get; private set; }
        public static string bundleIdentifier { get; private set; }
        public static string identifier => bundleIdentifier;
        public static string productName { get; private set; }
        public static string companyName { get; private set; }
        public static string version { get; private set; }
        public static int targetFrameRate { get; set; } = -1;
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// The URL is only logged and recorded for the host, whereas Unity hands it to the system
        /// to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
            lock (EngineHost.OpenedUrls) EngineHost.OpenedUrls.Add(url);
        }

        /// <summary>
        /// This only raises a flag for the host, whereas Unity's Quit shuts the running player
        /// down.
        /// </summary>
        public static void Quit() => EngineHost.QuitRequested = true;

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        static string Env(string name, string fallback) { var v = Environment.GetEnvironmentVariable(name); return string.IsNullOrEmpty(v) ? fallback : v; }
        static T Env<T>(string name, T fallback) where T : struct => Enum.TryParse(Env(name, ""), true, out T v) ? v : fallback;
        static string Dir(string path) { Directory.CreateDirectory(path); return path; }

        internal static void LoadSettings()
        {
            var root = Path.Combine(Path.GetTempPath(), "UnityStandIn");
            platform = Env("UNITY_PLATFORM", RuntimePlatform.LinuxEditor);
            persistentDataPath = Dir(Env("UNITY_PERSISTENT_DATA_PATH", Path.Combine(root, "PersistentData")));
            temporaryCachePath = Dir(Env("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(root, "Cache")));
            internetReachability = Env("UNITY_INTERNET_REACHABILITY", NetworkReachability.ReachableViaLocalAreaNetwork);
            systemLanguage = Env("UNITY_SYSTEM_LANGUAGE", SystemLanguage.English);
            bundleIdentifier = Env("UNITY_BUNDLE_IDENTIFIER", "com.company.product");
            productName = Env("UNITY_PRODUCT_NAME", "Product");
            companyName = Env("UNITY_COMPANY_NAME", "Company");
            version = Env("UNITY_VERSION", "1.0");
        }
    }
}
