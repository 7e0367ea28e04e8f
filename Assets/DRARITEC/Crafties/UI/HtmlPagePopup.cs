using UnityEngine;

namespace DRARITEC.Crafties.UI
{
    /// <summary>
    /// Button component that opens an HTML page, such as the manual bundled in StreamingAssets,
    /// in the in-app web view.
    /// </summary>
    public class HtmlPagePopup : MonoBehaviour
    {
        public string Url { private get; set; }

        public void ShowPage()
        {
            DRARITECWebView.DRARITECWebViewMain.Instance.OpenWebPage(Url);
        }
    }
}
