using System;
using System.Diagnostics;
using System.Threading;
using Example;
using UnityEngine;
using Xunit;

// The engine stand-in and the SDK keep static state, as Unity does: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Runs the player loop, as the host does, until a condition holds.</summary>
    static class Frames
    {
        public static void Until(Func<bool> done, int seconds = 60)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "Timed out waiting for the condition");
                EngineHost.RunFrame();
                Thread.Sleep(1);
            }
        }

        /// <summary>Runs the steps with the process's local time zone set to <paramref name="zone"/>.</summary>
        public static void InTimeZone(string zone, Action steps)
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
            try
            {
                steps();
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", null);
                TimeZoneInfo.ClearCachedData();
            }
        }

        /// <summary>Runs the steps with the stand-in server (and so every host it stands in for) unreachable.</summary>
        public static void WhileServerDown(Action steps)
        {
            Boot.Server.Stop();
            try
            {
                steps();
            }
            finally
            {
                Boot.RestartServer();
            }
        }
    }
}
