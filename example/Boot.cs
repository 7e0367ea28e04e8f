using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DRARITEC.Crafties;
using FenleNix;
using Stubs.Server;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The host's part of starting the program: the stand-in server, a fresh engine, the boot scene.
    /// The tests boot through this too.
    /// </summary>
    public static class Boot
    {
        public const string AppId = "4";

        public static StandInServer Server { get; private set; }

        public static StandInServer Start()
        {
            // Unity runs with the project folder as working directory; here that is the output folder.
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            // Unity's runtime has BinaryFormatter (cloud save); .NET runs it only with this switch.
            AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);
            Server = Server ?? StandInServer.Start();
            NewProcess();
            EngineHost.Reset();
            return Server;
        }

        /// <summary>
        /// The SDK's backend host as the SDK names it; the proxy setting routes it to the stand-in server.
        /// </summary>
        public const string SdkUrl = "http://api-mobile.example";

        /// <summary>Start, then the SDK alone, as the game's own start would set it up.</summary>
        public static StandInServer StartSdk()
        {
            Start();
            Sdk.SetAppId(AppId, SdkUrl);
            return Server;
        }

        /// <summary>
        /// Start, then the boot scene, then frames until GameMain.Start has run to its end (its last
        /// step, the statistics' init, sends the login).
        /// </summary>
        public static void StartGame()
        {
            Start();
            EngineHost.RegisterScene(BootScene.Name, BootScene.Build);
            EngineHost.LoadScene(BootScene.Name);
            var ga = GameObject.Find("GAv3").GetComponent<GoogleAnalyticsV3>();
            for (int frame = 0; !ga.Hits.Any(h => h.Contains("/LOGIN/")); frame++)
            {
                if (frame == 10)
                    throw new InvalidOperationException("GameMain.Start did not run to its end");
                EngineHost.RunFrame();
            }
        }

        /// <summary>
        /// A start is a new process: the static state of the game and of the SDK's and plug-ins' native sides
        /// starts anew, as a new process makes it. The first start records the value each static field starts
        /// with; later starts put them back and empty the collections that started empty. The store's account
        /// is not the process's: its purchases stay in their file (InAppManager.ClearAccount).
        /// </summary>
        static void NewProcess()
        {
            if (_initialStatics == null)
            {
                var types = typeof(GameMain).Assembly.GetTypes().Concat(typeof(EngineHost).Assembly.GetTypes()
                    .Where(t => t.Namespace != null && t.Namespace.StartsWith("Stubs.") && !t.Namespace.StartsWith("Stubs.Server")));
                // Closed generic bases (a singleton base per type) hold statics too.
                types = types.Concat(types.Select(t => t.BaseType).Where(b => b != null && b.IsConstructedGenericType && !b.ContainsGenericParameters));
                // The message queue is left: the old process's worker threads still post to it.
                _initialStatics = types.Where(t => !t.IsGenericTypeDefinition && !t.Name.Contains("<") && t != typeof(MessageQueue)).Distinct()
                    .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => !f.IsLiteral).ToDictionary(f => f, f => f.GetValue(null));
                _emptyCollections = _initialStatics.Values.OfType<ICollection>().Where(c => c.Count == 0).ToList();
                return;
            }
            foreach (var pair in _initialStatics)
                if (!pair.Key.IsInitOnly)
                    pair.Key.SetValue(null, pair.Value);
            foreach (var collection in _emptyCollections)
            {
                var clear = collection.GetType().GetMethod("Clear", Type.EmptyTypes);
                if (clear != null)
                    clear.Invoke(collection, null);
            }
        }

        static Dictionary<FieldInfo, object> _initialStatics;
        static List<ICollection> _emptyCollections;

        /// <summary>A new device: empty persistent data (PlayerPrefs), used from the next start on, on the same store account.
        /// Each test starts on one.</summary>
        public static void NewDevice()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "UnityStandIn", "Devices", Guid.NewGuid().ToString("N")));
        }

        /// <summary>Starts the server again after it was stopped.</summary>
        public static void RestartServer()
        {
            Server = StandInServer.Start();
        }
    }
}
