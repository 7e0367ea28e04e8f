/*
 * Holds the ad settings: whether interstitials and videos are enabled, how long to wait between
 * them, and whether ads may appear on the first run. The constructor restores the last saved
 * values from PlayerPrefs, so a usable, possibly all-disabled, state exists before any network
 * access. UpdateConfig is a coroutine that the caller must start. It tries the URL templates in
 * turn, and on the first response that parses it applies and saves the values and raises
 * ConfigLoaded. If every attempt fails, the restored values stay and the event is not raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace DRARITEC.AppodealAds
{
    public class AppodealConfig
    {
        private const string InterstitialIntervalKey = "appodeal.interstitial_interval";
        private const string VideoIntervalKey = "appodeal.video_interval";
        private const string ShowFirstTimeKey = "appodeal.show_first_time";
        private const string FileName = "appodeal_config_v2.json";
        private const string Root = "http://cdn.studio.example";

        /// <summary>
        /// Root fills {0}, the lowercased product name {1}, the bundle identifier {2}, FileName {3}
        /// and GetPlatform() {4}. The templates run from most to least specific: the first gives
        /// Root/&lt;bundle id&gt;/android/appodeal_config_v2.json and the last
        /// Root/appodeal_config_v2.json.
        /// </summary>
        private readonly string[] Templates = new string[]
            {
                "{0}/{2}/{4}/{3}",
                "{0}/{2}/{3}",
                "{0}/{1}/{3}",
                "{0}/{3}"
            };

        public TimeSpan InterstitialInterval { get; private set; }
        public TimeSpan VideoInterval { get; private set; }

        public bool ShowInterstitial { get; private set; }
        public bool ShowVideo { get; private set; }
        public bool ShowFirstTime { get; private set; }

        public event Action ConfigLoaded;

        public AppodealConfig()
        {
            ShowInterstitial = false;
            ShowVideo = false;
            ShowFirstTime = false;

            LoadConfig();
        }

        public IEnumerator UpdateConfig()
        {
            // While the device reports no network, this polls every 60 seconds and makes no
            // request, for as long as it takes.
            while (Application.internetReachability == NetworkReachability.NotReachable)
            {
                yield return new WaitForSeconds(60);
            }

            for (var i = 0; i < Templates.Length; i++)
            {
                var url = string.Format(Templates[i], Root, Application.productName.ToLower(), Application.bundleIdentifier, FileName, GetPlatform());

                Debug.Log("Getting banner config from url: " + url);
                var wwwJson = new WWW(url);

                yield return wwwJson;

                if (!string.IsNullOrEmpty(wwwJson.error))
                {
                    Debug.LogWarning("Can't get banner config: " + wwwJson.error);
                    continue;
                }
                
                Debug.Log("Config downloaded: " + wwwJson.text);

                var showFirstTime = false;

                int showVideoInterval;
                int showInterstitialInterval;
                try
                {
                    var json = JsonConvert.DeserializeObject<Dictionary<string, object>>(wwwJson.text);
                    // A missing key or a non-integer value throws, and the catch then moves on to
                    // the next template. Only show_first is optional. A JSON true prints as
                    // "True", so lowercasing lets it match.
                    showVideoInterval = int.Parse(json["show_video_interval"].ToString());
                    showInterstitialInterval = int.Parse(json["show_interstitial_interval"].ToString());
                    showFirstTime = json.ContainsKey("show_first") && json["show_first"].ToString().ToLower() == "true";
                }
                catch (Exception ex)
                {
                    Debug.LogWarning("Can't parse config: " + ex);
                    continue;
                }

                Debug.Log("Video interval: " + showVideoInterval + " minutes");
                Debug.Log("Interstitial interval: " + showInterstitialInterval + " minutes");
                Debug.Log("Show first time: " + showFirstTime);

                SetProperties(showInterstitialInterval, showVideoInterval);
                ShowFirstTime = showFirstTime;

                SaveConfig();

                if (ConfigLoaded != null)
                {
                    ConfigLoaded();
                }

                // The loop stops at the first config that parses, so ConfigLoaded is raised at
                // most once for each run of this coroutine.
                break;
            }
        }

        private void SetProperties(int showInterstitialInterval, int showVideoInterval)
        {
            // A negative interval disables that ad type and stores a 365-day placeholder. For
            // example, -1 gives disabled with 365 days, 0 gives enabled with no wait, and 5 gives
            // a five-minute wait.
            ShowInterstitial = showInterstitialInterval >= 0;
            if (ShowInterstitial)
            {
                InterstitialInterval = TimeSpan.FromMinutes(showInterstitialInterval);
            }
            else
            {
                InterstitialInterval = TimeSpan.FromDays(365);
            }

            ShowVideo = showVideoInterval >= 0;
            if (ShowVideo)
            {
                VideoInterval = TimeSpan.FromMinutes(showVideoInterval);
            }
            else
            {
                VideoInterval = TimeSpan.FromDays(365);
            }
        }

        private void LoadConfig()
        {
            // The -1 defaults mean that, with nothing saved yet, both ad types start disabled.
            var showInterstitialInterval = PlayerPrefs.GetInt(InterstitialIntervalKey, -1);
            var showVideoInterval = PlayerPrefs.GetInt(VideoIntervalKey, -1);

            SetProperties(showInterstitialInterval, showVideoInterval);
            ShowFirstTime = PlayerPrefs.GetInt(ShowFirstTimeKey, 0) == 1;
        }

        private void SaveConfig()
        {
            // A disabled type is stored as -1 rather than its placeholder, so LoadConfig maps it
            // back to disabled. Enabled intervals came from whole minutes, so the int cast
            // restores them exactly.
            if (ShowInterstitial)
            {
                PlayerPrefs.SetInt(InterstitialIntervalKey, (int)InterstitialInterval.TotalMinutes);
            }
            else
            {
                PlayerPrefs.SetInt(InterstitialIntervalKey, -1);
            }

            if (ShowVideo)
            {
                PlayerPrefs.SetInt(VideoIntervalKey, (int)VideoInterval.TotalMinutes);
            }
            else
            {
                PlayerPrefs.SetInt(VideoIntervalKey, -1);
            }

            PlayerPrefs.SetInt(ShowFirstTimeKey, ShowFirstTime ? 1 : 0);
            PlayerPrefs.Save();
        }

        private static string GetPlatform()
        {
            return "android";
        }
    }
}
