// Stands in for Unity's Java player class: UnityPlayer.currentActivity, whose runOnUiThread runs on the activity's own UI thread.
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Stubs.JavaSdk
{
    [JavaClass("com.unity3d.player.UnityPlayer")]
    public static class UnityPlayer
    {
        public static readonly Activity currentActivity = new Activity();
    }

    public class Context { }

    public sealed class Activity : Context
    {
        readonly BlockingCollection<AndroidJavaRunnable> _queue = new BlockingCollection<AndroidJavaRunnable>();

        public Activity()
        {
            new Thread(() => { foreach (var runnable in _queue.GetConsumingEnumerable()) Java.Run(() => runnable()); })
                { IsBackground = true, Name = "UI thread" }.Start();
        }

        public void runOnUiThread(AndroidJavaRunnable action) { _queue.Add(action); }
    }
}
