// Stand-in for the Appodeal Unity plug-in's static API (AppodealAds.Unity.Api): no network and no real ads; an initialised type is loaded, a show raises Shown on the next frame, then Finished (videos) and Closed after ShowFrames frames.
using System.Collections;
using AppodealAds.Unity.Common;
using Stubs.Plugins;
using UnityEngine;

namespace AppodealAds.Unity.Api
{
    public class Appodeal
    {
        public const int INTERSTITIAL = 1;
        public const int SKIPPABLE_VIDEO = 2;
        public const int NON_SKIPPABLE_VIDEO = 128;

        static int initialized, confirmed;
        static bool logging;
        static IInterstitialAdListener interstitialListener;
        static ISkippableVideoAdListener skippableListener;
        static INonSkippableVideoAdListener nonSkippableListener;

        /// <summary>How many frames an ad stays on screen before it closes.</summary>
        const int ShowFrames = 30;
        static int showingType;
        static PluginRunner showingOn;

        /// <summary>Host side: the ad type on screen, 0 when none.</summary>
        public static int HostShowing { get { return showingOn != null ? showingType : 0; } }

        public static void initialize(string appKey, int adTypes)
        {
            if (logging) Debug.Log("[Appodeal] initialize " + appKey + " types " + adTypes);
            initialized |= adTypes;
        }

        public static void confirm(int adTypes) { confirmed |= adTypes; }
        public static void setLogging(bool value) { logging = value; }
        public static void disableLocationPermissionCheck() { }
        public static void setInterstitialCallbacks(IInterstitialAdListener listener) { interstitialListener = listener; }
        public static void setSkippableVideoCallbacks(ISkippableVideoAdListener listener) { skippableListener = listener; }
        public static void setNonSkippableVideoCallbacks(INonSkippableVideoAdListener listener) { nonSkippableListener = listener; }

        /// <summary>True when one of the types is initialised (a skippable video also confirmed) </summary>
        public static bool isLoaded(int adTypes) { return Loaded(adTypes) != 0; }

        /// <summary>Shows the first loaded of interstitial, skippable video, non-skippable video among the types; false when none is loaded or an ad is on screen.</summary>
        public static bool show(int adTypes)
        {
            int type = Loaded(adTypes);
            if (type == 0 || HostShowing != 0) return false;
            if (logging) Debug.Log("[Appodeal] show " + type);
            showingType = type;
            showingOn = PluginRunner.Run(Play(type));
            return true;
        }

        static int Loaded(int adTypes)
        {
            int loaded = adTypes & initialized & (INTERSTITIAL | NON_SKIPPABLE_VIDEO | (confirmed & SKIPPABLE_VIDEO));
            return loaded & -loaded;
        }

        static IEnumerator Play(int type)
        {
            yield return null;
            if (type == INTERSTITIAL) interstitialListener?.onInterstitialShown();
            else if (type == SKIPPABLE_VIDEO) skippableListener?.onSkippableVideoShown();
            else nonSkippableListener?.onNonSkippableVideoShown();
            for (int i = 0; i < ShowFrames; i++) yield return null;
            showingOn = null;
            if (type == INTERSTITIAL) interstitialListener?.onInterstitialClosed();
            else if (type == SKIPPABLE_VIDEO) { skippableListener?.onSkippableVideoFinished(); skippableListener?.onSkippableVideoClosed(); }
            else { nonSkippableListener?.onNonSkippableVideoFinished(); nonSkippableListener?.onNonSkippableVideoClosed(); }
        }
    }
}
