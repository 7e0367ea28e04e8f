using UnityEngine;

namespace DRARITEC.Crafties.UI
{
    /// <summary>
    /// Message box with a title, a text and one of several buttons. Any button, like the back
    /// button, closes it.
    /// </summary>
    public class MessagePopup : WindowPopup
    {
        public enum MessagePopupButtonEnum
        {
            OkButton,
            CloseButton,
            RotateButton,
            SettingsButton
        }

        [SerializeField]
        private UILabel _titleLabel;

        [SerializeField]
        private UILabel _messageLabel;

        /// <summary>
        /// One button object per MessagePopupButtonEnum value, in the enum's order.
        /// </summary>
        [SerializeField]
        private GameObject[] _buttons;

        public void SetTitle(string title)
        {
            _titleLabel.text = title;
        }

        public void SetMessage(string message)
        {
            _messageLabel.text = message;
        }

        /// <summary>
        /// Shows only the button of the given kind.
        /// </summary>
        public void SetButton(MessagePopupButtonEnum button)
        {
            for (var i = 0; i < _buttons.Length; i++)
            {
                NGUITools.SetActive(_buttons[i], i == (int)button);
            }
        }
    }
}
