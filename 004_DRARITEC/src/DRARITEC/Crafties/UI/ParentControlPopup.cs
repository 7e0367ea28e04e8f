using System;

namespace DRARITEC.Crafties.UI
{
    /// <summary>
    /// Age check shown before a purchase or a link leaves the game. It closes itself once the
    /// age is confirmed and then raises AgeConfirmed.
    /// </summary>
    public class ParentControlPopup : WindowPopup
    {
        public event Action<ParentControlPopup> AgeConfirmed;

        /// <summary>
        /// Called when the check is answered correctly.
        /// </summary>
        public void ConfirmAge()
        {
            UiController.HideCurrentPopup();
            if (AgeConfirmed != null)
            {
                AgeConfirmed(this);
            }
        }
    }
}
