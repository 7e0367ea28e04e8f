using System;
using FenleNix;
using Stubs.Server;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The host's part of starting the program: the stand-in server, a fresh engine, the SDK.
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
            Server = Server ?? StandInServer.Start();
            EngineHost.Reset();
            Sdk.SetAppId(AppId, Server.BaseUrl);
            return Server;
        }

        /// <summary>Starts the server again after it was stopped.</summary>
        public static void RestartServer()
        {
            Server = StandInServer.Start();
        }
    }
}
