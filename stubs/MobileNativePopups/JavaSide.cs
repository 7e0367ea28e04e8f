// Stands in for the popups' Java side: the stock com.stansassets.mnp.NativePopupsManager and the project's custom text-field UnityBridgeClass; the dialogs are answered by the host, and the answers go back by UnitySendMessage.
using System;
using UnityEngine;

namespace Stubs.MobileNativePopups
{
    /// <summary>A dialog on screen, as the host sees it.</summary>
    public sealed class NativeDialog
    {
        public string Title, Message;
        public string[] Buttons;
        public int TextLimit;
    }

    [JavaClass("com.stansassets.mnp.NativePopupsManager")]
    public static class NativePopupsManager
    {
        /// <summary>Host side: the message dialog on screen, null when none.</summary>
        public static NativeDialog Dialog { get; private set; }
        /// <summary>Host side: whether the preloader (progress dialog) is on screen.</summary>
        public static bool PreloaderShown { get; private set; }

        public static void ShowMessage(string title, string message, string actions, int theme)
        {
            Debug.Log("[NativePopups] " + title + ": " + message + " [" + actions + "]");
            Dialog = new NativeDialog { Title = title, Message = message, Buttons = actions.Split('|') };
        }

        public static void ShowPreloader(string title, string message, int theme) { PreloaderShown = true; }
        public static void HidePreloader() { PreloaderShown = false; }

        /// <summary>Host side: presses the button with that caption; the dialog closes and answers "AndroidPopUp" with the button's index.</summary>
        public static void HostAnswer(string button)
        {
            int index = Array.IndexOf(Dialog.Buttons, button);
            if (index < 0) throw new ArgumentException("No button \"" + button + "\" in the dialog", "button");
            Dialog = null;
            UnitySendMessage.Send("AndroidPopUp", "onPopUpCallBack", index.ToString());
        }
    }

    [JavaClass("dtinativepopups.obbevio.draritec.dtimobilenativepopups.UnityBridgeClass")]
    public static class UnityBridgeClass
    {
        /// <summary>Host side: the text-field dialog on screen, null when none.</summary>
        public static NativeDialog TextField { get; private set; }

        public static void showAlertWithTextField(string title, string message, string buttonTitle, string placeHolder, bool securedText, int textLimit, bool autocapitalization)
        {
            Debug.Log("[NativePopups] " + title + ": " + message + " [text field, " + buttonTitle + "]");
            TextField = new NativeDialog
            {
                Title = title, Message = message, Buttons = new[] { buttonTitle }, TextLimit = textLimit
            };
        }

        /// <summary>Host side: types the text (cut to the limit) and presses the button; the text goes to "MNAndroidTextFieldHelperBridge".</summary>
        public static void HostEnterText(string text)
        {
            if (text.Length > TextField.TextLimit) text = text.Substring(0, TextField.TextLimit);
            TextField = null;
            UnitySendMessage.Send("MNAndroidTextFieldHelperBridge", "OnResultTextFromInputFieldCallback", text);
        }
    }

    static class UnitySendMessage
    {
        internal static void Send(string gameObject, string method, string message)
        {
            var target = GameObject.Find(gameObject);
            if (target == null) Debug.LogError("UnitySendMessage: no GameObject " + gameObject);
            else target.SendMessage(method, message);
        }
    }
}
