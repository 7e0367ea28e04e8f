using UnityDI;

namespace DRARITEC.Crafties.UI
{
    /// <summary>
    /// Popup that knows the UIController, so it can close itself from the back button.
    /// </summary>
    public class WindowPopup : Popup
    {
        [Dependency]
        public UIController UiController { protected get; set; }

        public override void OnBackPressed()
        {
            UiController.HideCurrentPopup();
        }
    }
}
