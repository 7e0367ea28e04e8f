/*
 * Static entry point to the native Android SDK. SetAppId must run first. It creates the native
 * main class handle, forwards pause, resume and destroy events from MessageQueue, reads the socket
 * timeout and calls native onCreate, then sets the app id on the UI thread. The content, purchase
 * and push managers are created lazily from native objects and cached, and Timeout converts
 * between seconds here and milliseconds natively.
 */
using System;
using FenleNix.RemoteContent;
using FenleNix.Android.RemoteContent;
using UnityEngine;
using FenleNix.IAP;
using FenleNix.Android.IAP;
using FenleNix.Push;

namespace FenleNix.Android
{
    public class SdkAndroid {
        #region Fields
        
        static IContentManager _contentManager;
        static IInAppPurchaseManager _inAppManager;
        static IPushManager _pushManager;
        
        static AndroidJavaClass _sdkMain;

        #endregion
        
        #region Public
        
        public static float Timeout
        {
            get { return GetTimeout(); }
            set { SetTimeout(value); }
        }
        
        // Gets called at the start of the game, initialization goes here
        public static void SetAppId(String appId, String url)
        {
            // A second call only logs a warning and skips setup, but still falls through to set
            // the new app id below.
            if (_sdkMain != null)
            {
                Log.W("Sdk already initialized!");
            }
            else
            {
                if (UnityEngine.Application.platform == RuntimePlatform.Android)
                {
                    // Attaches the calling thread to the JVM; this is skipped on other platforms.
                    AndroidJNI.AttachCurrentThread();
                }

                // Pass events from MessageQueue to the wrapper class used by the native code
                MessageQueue.Instance.EventPause += OnPause;
                MessageQueue.Instance.EventResume += OnResume;
                MessageQueue.Instance.EventDestroy += OnDestroy;
                
                _sdkMain = new AndroidJavaClass("com.valrevik.SdkMain");
                // Caches the native socket timeout in milliseconds for the Timeout getter.
                _timeout = _sdkMain.CallStatic<int>("getSocketTimeout");

                /* Call onCreate on Android SDK */
                _sdkMain.CallStatic("onCreate", GetActivity());
            }

            // A null url selects the native overload that takes only the app id.
            if(url != null)
                RunOnUiThread(() => _sdkMain.CallStatic("setAppId", appId, url));
            else
                RunOnUiThread(() =>_sdkMain.CallStatic("setAppId", appId));
        }
        
        public static IContentManager GetContentManager() 
        {
            // Uses _sdkMain, so calling any manager getter before SetAppId throws.
            if(_contentManager == null)
                _contentManager = new ContentManagerAndroid(_sdkMain.CallStatic<AndroidJavaObject>("getContentManager"));
            return _contentManager;
        }


        public static IInAppPurchaseManager GetInAppPurchaseManager() 
        {
            if(_inAppManager == null)
                _inAppManager = new InAppPurchaseManagerAndroid(_sdkMain.CallStatic<AndroidJavaObject>("getInAppManager"));
            return _inAppManager;
        }

        public static IPushManager GetPushManager()
        {
            if(_pushManager == null)
                _pushManager = new Android.PushManager(_sdkMain.CallStatic<AndroidJavaObject>("getPushAgent"));
            return _pushManager;
        }
        #endregion
        
        #region Helpers
        
        /// <summary>
        /// Milliseconds, as returned by getSocketTimeout; -1 until SetAppId reads it.
        /// </summary>
        static int _timeout = -1;
        
        internal static void RunOnUiThread(Action action)
        {
            AndroidJavaObject activity = GetActivity();
            // Wraps the action in a Java Runnable handed to the current activity's runOnUiThread,
            // which Android runs on the UI thread.
            activity.Call("runOnUiThread", new AndroidJavaRunnable(action.Invoke));
        }
        
        static AndroidJavaObject GetActivity()
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            // Looked up fresh on each call, so the lifecycle forwarders always pass the activity
            // current at that moment.
            return unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        }
        static void OnPause() { _sdkMain.CallStatic("onPause", GetActivity()); }
        static void OnResume() { _sdkMain.CallStatic("onResume", GetActivity()); }
        static void OnDestroy() { _sdkMain.CallStatic("onDestroy", GetActivity()); }
        
        static float GetTimeout()
        {
            if (_sdkMain == null)
            {
                Log.E("Sdkis not initialized");
                return -1f;
            }
            // For example, a stored 2500 ms reads back as 2.5 seconds.
            return _timeout/1000f;
        }
        
        static void SetTimeout(float timeout)
        {
            if (_sdkMain == null)
                Log.E("Sdkis not initialized");
            else
            {
                // Converts seconds to milliseconds with truncation: 2.5 becomes 2500, while 0.0019
                // becomes 1.
                _timeout = (int) (timeout * 1000f);
                // The native setters take milliseconds, like getSocketTimeout.
                _sdkMain.CallStatic("setSocketTimeout", _timeout);
                // The same value sets both the socket and the connection timeouts.
                _sdkMain.CallStatic("setConnectionTimeout", _timeout);
            }
        }

        #endregion
    }
}
