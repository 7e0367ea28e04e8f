/*
 * Shows a help web page in a native UniWebView behind a fader. Show saves the vSync count, starts
 * fader 2 and loads the page; on success the game runs at 1 frame per second with vSync off while
 * the view is up, and on failure the view closes once the fader is in. OnWebViewShouldClose undoes
 * both settings, hides the fader and sends OnClosePressed to the UI state machine.
 */
using System.Collections;
using DRARITEC.Unity.Extensions;
using DRARITEC.Unity.Platform;
using NodeCanvas.StateMachines;
using UnityDI;
using UnityEngine;

namespace DRARITEC.Crafties.UI
{
    public class WebViewPopup: WindowPopup
    {
        private const string Address = "http://manual.example/help/";

        private int _vSync;
        private Coroutine _faderShowing;

        [Dependency("UiFsm")]
        public FSMOwner UiFsm { private get; set; }

        public override void Show()
        {
            _vSync = QualitySettings.vSyncCount;

            // The coroutine handle is kept so CloseWhenFaded can wait for the fade-in to finish.
            _faderShowing = StartCoroutine(UiController.ShowFader(2, isSwitchScene:false));

            GameObject webViewGameObject = GameObject.Find("WebView");
            if (webViewGameObject == null)
            {
                webViewGameObject = new GameObject("WebView");
            }
            // Each Show adds a new UniWebView component, on an existing WebView object when there
            // is one.
            var webView = webViewGameObject.AddComponent <UniWebView>();
            webView.OnLoadComplete += OnLoadComplete;
            webView.OnWebViewShouldClose += OnWebViewShouldClose;
            webView.url = Address;
            webView.Load();
        }

        private void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
        {
            if (success)
            {
                // Unity honors targetFrameRate only when vSyncCount is 0, so vSync goes off first.
                QualitySettings.vSyncCount = 0;
                Application.targetFrameRate = 1;
                webView.Show(fade: false);
                webView.toolBarShow = true;
            }
            else
            {
                webView.toolBarShow = false;
                Debug.Log("Something wrong in webview loading: " + errorMessage);
                StartCoroutine(CloseWhenFaded(webView));
            }
        }

        /// <summary>
        /// A page that failed to load has nothing to show, so once the fader is up the view closes
        /// as its close button would close it.
        /// </summary>
        private IEnumerator CloseWhenFaded(UniWebView webView)
        {
            yield return _faderShowing;
            OnWebViewShouldClose(webView);
            Destroy(webView);
        }

        private bool OnWebViewShouldClose(UniWebView webView)
        {
            UiController.HideFader();
            QualitySettings.vSyncCount = _vSync;

            var settings = Device.Instance.Settings;
            Application.targetFrameRate = settings.TargetFPS;

            webView.toolBarShow = false;
            UiFsm.SendEvent("OnClosePressed");

            // Returning true lets the web view close.
            return true;
        }

        private void ShowUrlInBrowser()
        {
            Application.OpenURL(Address);
        }
    }
}
