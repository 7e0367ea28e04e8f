/*
 * Implements IOpenUrl by forwarding each URL to the web view singleton captured when the adapter
 * is built.
 */
using System;

namespace EvvoRo {
    internal class DRARITECWebViewAdapter : IOpenUrl {
        
        private readonly DRARITECWebView.DRARITECWebViewMain _webView;

        public DRARITECWebViewAdapter() {
            _webView = DRARITECWebView.DRARITECWebViewMain.Instance;
        }

        public void OpenUrl(String url) {
            _webView.OpenWebPage(url);
        }
    }
}
