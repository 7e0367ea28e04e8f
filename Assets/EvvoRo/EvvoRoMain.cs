/*
 * Lazily created singleton that opens the privacy policy or the user agreement in the web view.
 * With no network it opens the bundled local copy, and otherwise the remote page; both are
 * resolved through a fresh UrlBuilder on each call.
 */
using UnityEngine;

namespace EvvoRo {
    public class EvvoRoMain {
        private static EvvoRoMain _instance;

        private readonly IOpenUrl _webView = new DRARITECWebViewAdapter();

        private EvvoRoMain() {
        }

        public static EvvoRoMain Instance {
            get { return _instance ?? (_instance = new EvvoRoMain()); }
        }

        public void ShowPrivacyPolicy() {
            var url = string.Empty;
            var urlBuilder = new UrlBuilder();
            // Offline, the local page is resolved, which on Android first copies it to persistent
            // storage.
            if (Application.internetReachability == NetworkReachability.NotReachable) 
                url = urlBuilder.CreateLocalPrivacyPolicyUrl();
            else 
                url = urlBuilder.CreatePrivacyPolicyUrl();
         
            OpenUrl(url);
        }

        public void ShowUserAgreement() {
            var url = string.Empty;
            var urlBuilder = new UrlBuilder();
            if (Application.internetReachability == NetworkReachability.NotReachable) 
               url = urlBuilder.CreateLocalUserAgreementUrl();
            else 
                url = urlBuilder.CreateUserAgreementUrl();
         
            OpenUrl(url);
        }

        private void OpenUrl(string url) {
                Debug.Log("[EvvoRo] opening: " + url);
                _webView.OpenUrl(url);
        }
    }
}
