/*
 * Keeps Appodeal video ads alive across scenes and reports when an ad is shown and when it closes.
 * Awake registers this object for both skippable and non-skippable video callbacks, then
 * initializes Appodeal for both video types. TryToShowAd clears a started flag and raises Shown
 * when Appodeal accepts the show call. It then starts a five-second timer. Either video's Shown
 * callback sets the flag, and either Closed callback raises Closed. If no video reports being
 * shown before the timer ends, the timer raises Closed itself so listeners still get an end
 * signal.
 */
using System;
using System.Collections;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace QuaroLor
{
    public class AppodealAdapter : MonoBehaviour, INonSkippableVideoAdListener, ISkippableVideoAdListener, IExternalAdvertisingNetwork
    {
        private const int SkippableVideoAdType = Appodeal.SKIPPABLE_VIDEO;
        /// <summary>
        /// Bitwise OR of both video flags, so each call using it names both video kinds at once.
        /// </summary>
        private const int VideoAdTypes = Appodeal.SKIPPABLE_VIDEO | Appodeal.NON_SKIPPABLE_VIDEO;

        [SerializeField] private string _freeAppKey;
        [SerializeField] private string _paidAppKey;

        /// <summary>
        /// Written by both Shown callbacks and read by AntiHangTimer, which gives the flag a
        /// meaning for one show attempt only.
        /// </summary>
        private bool _videoActuallyStarted;
        
        public event Action Shown;
        public event Action Closed;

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
        }

        void INonSkippableVideoAdListener.onNonSkippableVideoFinished()
        {
            Debug.Log("Non-skippable video finished");
        }

        void INonSkippableVideoAdListener.onNonSkippableVideoClosed()
        {
            Debug.Log("Non-skippable video closed");
            NotifyClosed();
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
        }

        void ISkippableVideoAdListener.onSkippableVideoFinished()
        {
            Debug.Log("Skippable video finished");
        }

        void ISkippableVideoAdListener.onSkippableVideoClosed()
        {
            Debug.Log("Skippable video closed");
            NotifyClosed();
        }

        public void Awake()
        {
            // The adapter holds the callback registrations, so it must outlive scene changes.
            DontDestroyOnLoad(gameObject);

            Appodeal.setLogging(true);
            Appodeal.disableLocationPermissionCheck();
            Appodeal.setSkippableVideoCallbacks(this);
            Appodeal.setNonSkippableVideoCallbacks(this);
            Appodeal.confirm(SkippableVideoAdType);

            Appodeal.initialize(_freeAppKey, VideoAdTypes);
        }

        public void Init()
        {
        }

        public bool TryToShowAd()
        {
            // Cleared before anything else so a true value left by an earlier ad cannot suppress
            // this attempt's timeout.
            _videoActuallyStarted = false;
            
            if (CanShowVideo())
            {
                if (Appodeal.show(VideoAdTypes))
                {
                    Shown?.Invoke();
                    
                    // Started only after a successful show call, so a failed attempt never
                    // produces a Closed event.
                    StartCoroutine(AntiHangTimer());
                    return true;
                }
            }

            return false;
        }

        public bool CanShowAnything()
        {
            return CanShowVideo();
        }

        private bool CanShowVideo()
        {
            if (Appodeal.isLoaded(VideoAdTypes))
            {
                return true;
            }
            
            Debug.Log("[Appodeal] Skip video: Video not loaded");
            
            return false;
        }

        private void NotifyClosed()
        {
            Closed?.Invoke();
        }

        private IEnumerator AntiHangTimer()
        {
            yield return new WaitForSeconds(5);

            // For example, if Appodeal accepted the show at time zero but no Shown callback
            // arrived by 5 seconds, the flag is still false and Closed fires here. If a callback
            // did arrive, the video's own Closed callback raises the event instead.
            if (!_videoActuallyStarted)
            {
                Debug.Log("Ad not started after 5 seconds");
                NotifyClosed();
            }
        }
    }
}
