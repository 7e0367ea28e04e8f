using DRARITEC.Crafties.UI;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The web page parts of the boot scene: the online help popup's prefab, which the UI state
    /// machine shows with UIController.ShowPopup, kept under an inactive holder as assets are kept
    /// out of the scene. (The promo code main object is a plain scene object of BootScene.)
    /// </summary>
    public static class PromoScene
    {
        public static GameObject HelpPopup { get; private set; }

        public static void Build()
        {
            var prefabs = new GameObject("WebPagePrefabs");
            prefabs.SetActive(false);
            Object.DontDestroyOnLoad(prefabs);
            HelpPopup = new GameObject("WebViewPopup", typeof(WebViewPopup));
            HelpPopup.transform.SetParent(prefabs.transform, false);
        }
    }
}
