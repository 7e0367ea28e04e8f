/*
 * A persistent Unity component that drives Appodeal interstitial and video ads. Start records
 * whether this is the first run, builds an AppodealConfig from saved values, starts its download
 * coroutine and creates interval timers. Only when ConfigLoaded fires does OnConfigLoaded set up
 * the SDK and set _inited, so nothing is shown until a config download succeeds in the current
 * session. Callers use ShowInterstitial and ShowVideo, which pass through the CanShow gates. SDK
 * callbacks then reset the video timer and, on close, clear the visibility flags and raise
 * BannerClosed.
 */
using System;
using System.Collections;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace DRARITEC.AppodealAds
{
    public class AppodealWrapper : MonoBehaviour, IInterstitialAdListener, 
        INonSkippableVideoAdListener, ISkippableVideoAdListener
    {
        /// <summary>
        /// Start writes this key, so finding it means Start ran in an earlier session.
        /// </summary>
        private const string FirstRunKey = "appodeal.first_run";

        public string AppKey;

        private AppodealConfig _config;
        private AppodealTimer _interstitialTimer;
        private AppodealTimer _videoTimer;
        private bool _inited;

        /// <summary>
        /// _videoActuallyStarted is set by the show callbacks and read by AntiHangTimer. The two
        /// visible flags stop ads from overlapping, and only OnBannerClosed clears them.
        /// </summary>
        private bool _videoActuallyStarted;
        private bool _interstitialVisible;
        private bool _videoVisible;

        public event Action BannerClosed;

        private bool FirstRun { get; set; }

        public void Awake()
        {
        }

        public void Start()
        {
            DontDestroyOnLoad(gameObject);

            // FirstRun is read before the key is written, so it is true only in the session where
            // the key did not yet exist.
            FirstRun = !PlayerPrefs.HasKey(FirstRunKey);
            PlayerPrefs.SetInt(FirstRunKey, 1);
            PlayerPrefs.Save();

            _config = new AppodealConfig();
            // StartCoroutine runs UpdateConfig up to its first yield, and no ConfigLoaded call
            // comes before that yield. Subscribing on the next lines therefore still catches the
            // event.
            StartCoroutine(_config.UpdateConfig());

            // ShowVideo reads _videoTimer before any other check, so these timers, built from the
            // cached config, must exist until OnConfigLoaded replaces them.
            _interstitialTimer = new AppodealTimer(_config.InterstitialInterval);
            _videoTimer = new AppodealTimer(_config.VideoInterval);

            _config.ConfigLoaded += OnConfigLoaded;
        }

        void IInterstitialAdListener.onInterstitialLoaded()
        {
            Debug.Log("Interstitial loaded");
        }

        void IInterstitialAdListener.onInterstitialFailedToLoad()
        {
            Debug.Log("Interstitial failed to load");
        }

        void IInterstitialAdListener.onInterstitialShown()
        {
            Debug.Log("Interstitial shown");
            _videoActuallyStarted = true;
        }

        void IInterstitialAdListener.onInterstitialClosed()
        {
            Debug.Log("Interstitial closed");
            OnBannerClosed();
        }

        void IInterstitialAdListener.onInterstitialClicked()
        {
            Debug.Log("Interstitial clicked");
        }

        void INonSkippableVideoAdListener.onNonSkippableVideoLoaded()
        {
            Debug.Log("Non-skippable video loaded");
        }

        void INonSkippableVideoAdListener.onNonSkippableVideoFailedToLoad()
        {
            Debug.Log("Non-skippable video failed to load");
        }

        void INonSkippableVideoAdListener.onNonSkippableVideoShown()
        {
            Debug.Log("Non-skippable video shown");
            _videoActuallyStarted = true;
            // The video interval counts from when a video actually appears. The interstitial
            // timer, by contrast, is reset when its show call is accepted.
            _videoTimer.Reset();
            GoogleAnalyticsV3.getInstance().LogEvent("Appodeal", "VIDEO_SNOWN", "Video", 1);
        }

        void INonSkippableVideoAdListener.onNonSkippableVideoFinished()
        {
            Debug.Log("Non-skippable video finished");
        }

        void INonSkippableVideoAdListener.onNonSkippableVideoClosed()
        {
            Debug.Log("Non-skippable video closed");
            OnBannerClosed();
        }

        void ISkippableVideoAdListener.onSkippableVideoLoaded()
        {
            Debug.Log("Skippable video loaded");
        }

        void ISkippableVideoAdListener.onSkippableVideoFailedToLoad()
        {
            Debug.Log("Skippable video failed to load");
        }

        void ISkippableVideoAdListener.onSkippableVideoShown()
        {
            Debug.Log("Skippable video shown");
            _videoActuallyStarted = true;
            _videoTimer.Reset();
            GoogleAnalyticsV3.getInstance().LogEvent("Appodeal", "VIDEO_SNOWN", "Video", 1);
        }

        void ISkippableVideoAdListener.onSkippableVideoFinished()
        {
            Debug.Log("Skippable video finished");
        }

        void ISkippableVideoAdListener.onSkippableVideoClosed()
        {
            Debug.Log("Skippable video closed");
            OnBannerClosed();
        }

        public bool ShowInterstitial()
        {
            if(!CanShowInterstitial()) return false;
            {
                // The flag and the timer change only if the SDK accepts the show call. After a
                // refusal, the interstitial can be retried at once.
                if (!Appodeal.show(Appodeal.INTERSTITIAL)) return false;
                _interstitialVisible = true;
                _interstitialTimer.Reset();
                return true;
            }
        }

        public bool ShowVideo()
        {
            GoogleAnalyticsV3.getInstance().LogEvent("Appodeal", "USER_ARRIVED", "Video", 1);
            // This event depends only on the timer, so it is logged even when a later check
            // refuses the video.
            if (_videoTimer.TimeToShow())
            {
                GoogleAnalyticsV3.getInstance().LogEvent("Appodeal", "TIME_TO_SNOW", "Video", 1);
            }
            if(!CanShowVideo()) return false;
            GoogleAnalyticsV3.getInstance().LogEvent("Appodeal", "CAN_SNOW", "Video", 1);
            // Cleared only once the checks pass, so that a show callback setting it belongs to
            // this attempt and a refused call leaves a running attempt's flag alone.
            _videoActuallyStarted = false;
            if (!Appodeal.show(Appodeal.SKIPPABLE_VIDEO | Appodeal.NON_SKIPPABLE_VIDEO)) return false;
            _videoVisible = true;
            // If no show callback arrives within four seconds, AntiHangTimer treats the ad as
            // closed, so _videoVisible does not stay set and block later ads.
            StartCoroutine(AntiHangTimer());
            return true;
        }

        private void OnConfigLoaded()
        {
            Appodeal.setLogging(true);
            Appodeal.disableLocationPermissionCheck();
            // When both types are disabled, the SDK is not initialized, yet _inited still becomes
            // true. The config checks in the CanShow methods then refuse every ad.
            var needToShow = _config.ShowInterstitial || _config.ShowVideo;
            if (needToShow)
            {
                // The new timers count from now using the downloaded intervals, so the first ad
                // waits a full interval after the config arrives.
                _interstitialTimer = new AppodealTimer(_config.InterstitialInterval);
                _videoTimer = new AppodealTimer(_config.VideoInterval);

                Appodeal.setInterstitialCallbacks(this);
                Appodeal.setSkippableVideoCallbacks(this);
                Appodeal.setNonSkippableVideoCallbacks(this);
                Appodeal.confirm(Appodeal.SKIPPABLE_VIDEO);

                // Builds a bitmask of the enabled types. For example, interstitials on and videos
                // off gives INTERSTITIAL alone, and both on gives all three flags.
                var adTypes = (_config.ShowInterstitial ? Appodeal.INTERSTITIAL : 0);
                if (_config.ShowVideo)
                {
                    adTypes |= Appodeal.SKIPPABLE_VIDEO | Appodeal.NON_SKIPPABLE_VIDEO;
                }

                Appodeal.initialize(AppKey, adTypes);
            }

            _inited = true;
        }

        IEnumerator AntiHangTimer()
        {
            yield return new WaitForSeconds(4);
            // A show callback within the four seconds sets this flag and prevents the forced
            // close.
            if (!_videoActuallyStarted)
            {
                Debug.Log("Ad not started after 4 seconds");
                OnBannerClosed();
            }
        }

        private void OnBannerClosed()
        {
            // Both flags are cleared whichever ad closed, so both gates reopen.
            _interstitialVisible = false;
            _videoVisible = false;

            if (BannerClosed != null)
            {
                BannerClosed();
            }
        }

        /// <summary>
        /// Checks run in order and the first failure is logged. An interstitial is refused while a
        /// video is visible, and CanShowVideo mirrors this and refuses a second video as well.
        /// </summary>
        private bool CanShowInterstitial()
        {
            if (!_inited)
            {
                Debug.Log("Skip interstitial: Not inited");
                return false;
            }

            if (_videoVisible)
            {
                Debug.Log("Skip interstitial: Video is playing");
                return false;
            }

            // On the first run, ads are allowed only if the downloaded or saved config permits it.
            if (FirstRun && !_config.ShowFirstTime)
            {
                Debug.Log("Skip interstitial: first time!");
                return false;
            }

            if (!_interstitialTimer.TimeToShow())
            {
                Debug.Log("Skip interstitial: show time not exceeded");
                return false;
            }

            if (!_config.ShowInterstitial)
            {
                Debug.Log("Skip interstitial: Interstitials are disabled");
                return false;
            }

            if(!Appodeal.isLoaded(Appodeal.INTERSTITIAL))
            {
                Debug.Log("Skip interstitial: Interstitial not loaded");
                return false;
            }

            return true;
        }

        private bool CanShowVideo()
        {
            if (!_inited)
            {
                Debug.Log("Skip video: Not inited");
                return false;
            }

            // Beyond the checks CanShowInterstitial makes, this refuses a video while an
            // interstitial is visible. The SDK load check again comes last.
            if (_interstitialVisible)
            {
                Debug.Log("Skip video: Interstitial is shown");
                return false;
            }

            if (_videoVisible)
            {
                Debug.Log("Skip video: Video is playing");
                return false;
            }

            if (FirstRun && !_config.ShowFirstTime)
            {
                Debug.Log("Skip video: first time!");
                return false;
            }

            if (!_videoTimer.TimeToShow())
            {
                Debug.Log("Skip video: show time not exceeded");
                return false;
            }

            if (!_config.ShowVideo)
            {
                Debug.Log("Skip video: Videos are disabled");
                return false;
            }

            if (!Appodeal.isLoaded(Appodeal.SKIPPABLE_VIDEO | Appodeal.NON_SKIPPABLE_VIDEO))
            {
                Debug.Log("Skip video: Video not loaded");
                return false;
            }

            return true;
        }
    }
}
