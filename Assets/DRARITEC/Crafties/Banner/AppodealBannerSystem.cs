/*
 * Routes an ad request through the Appodeal wrapper. It tries a video unless the purchase manager
 * reports everything unlocked, then tries an interstitial regardless of purchases. If neither
 * shows, it raises the same close handling the wrapper's BannerClosed event triggers, which sends
 * "OnBannerClosed" to the UI state machine. Init must run first so that event is subscribed.
 */
using AppodealAds.Unity.Api;
using DRARITEC.AppodealAds;
using DRARITEC.Crafties.InApp;
using NodeCanvas;
using NodeCanvas.Framework;
using NodeCanvas.StateMachines;
using UnityDI;
using UnityEngine;

namespace DRARITEC.Crafties.Banner
{
    internal class AppodealBannerSystem : IBannerSystem
    {
        [Dependency("UiFsm")] public FSMOwner UiFsm { protected get; set; }

        [Dependency] public InAppPurchaseManager InAppPurchaseManager { private get; set; }
        [Dependency] public AppodealWrapper Appodeal { private get; set; }

        public void Init()
        {
            Appodeal.AppKey = "YOUR_APPODEAL_APP_KEY";
            Appodeal.BannerClosed += OnBannerClosed;
        }

        public void ShowBannerIfPossible()
        {
            if (CanShowVideo())
            {
                if (Appodeal.ShowVideo())
                {
                    return;
                }
            }

            if (Appodeal.ShowInterstitial())
            {
                return;
            }

            // Reaching here means nothing was shown, so the UI state machine is told the banner
            // closed at once instead of waiting.
            OnBannerClosed();
        }

        public void OnAgeConfirmed()
        {
        }

        private bool CanShowVideo()
        {
            if (InAppPurchaseManager.IsEverythingUnlocked())
            {
                Debug.Log("Everything unlocked");
                return false;
            }

            return true;
        }

        private void OnBannerClosed()
        {
            Debug.Log("Banner closed. Current state: " + UiFsm.GetFullStatePath());
            UiFsm.SendEvent("OnBannerClosed");
        }
    }
}
