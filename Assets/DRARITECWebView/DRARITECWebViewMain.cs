/*
 * Instance lazily builds one host GameObject. OpenWebPage reuses a single UniWebView on that host
 * until the close callback destroys the view and clears the field, so the next call adds a fresh
 * view.
 */
using UnityEngine;

namespace DRARITECWebView
{
    /// <summary>
    /// Full-screen in-app web view with a toolbar, created on first use and kept across scene
    /// loads. Closing the page removes the view.
    /// </summary>
    public class DRARITECWebViewMain : MonoBehaviour
    {
        private static DRARITECWebViewMain _instance;
        private UniWebView _webView;

        public static DRARITECWebViewMain Instance
        {
            get
            {
                // Unity's == treats a destroyed object as null, so a host that was destroyed is
                // created again.
                if (_instance == null)
                {
                    _instance = new GameObject("DRARITECWebView").AddComponent<DRARITECWebViewMain>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        public void OpenWebPage(string url)
        {
            if (_webView == null)
            {
                _webView = gameObject.AddComponent<UniWebView>();
                _webView.toolBarShow = true;
                _webView.OnWebViewShouldClose += OnWebViewShouldClose;
            }

            _webView.Load(url);
            _webView.Show();
        }

        /// <summary>
        /// The handler is removed and _webView is cleared before returning true, which lets the
        /// view close; a later OpenWebPage then adds a new component instead of reaching the
        /// destroyed one.
        /// </summary>
        private bool OnWebViewShouldClose(UniWebView webView)
        {
            webView.OnWebViewShouldClose -= OnWebViewShouldClose;
            Destroy(webView);
            _webView = null;
            return true;
        }
    }
}
