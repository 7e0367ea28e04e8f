// Stand-in for Mobile Native Popups' MNPopup: a message with buttons, shown through the Android dialog (MNAndroidNative), which the host answers with NativePopupsManager.HostAnswer.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MNPopup
{
    public delegate void MNPopupAction();

    readonly string title;
    readonly string message;
    readonly List<KeyValuePair<string, MNPopupAction>> actions = new List<KeyValuePair<string, MNPopupAction>>();

    public MNPopup(string title, string message)
    {
        this.title = title;
        this.message = message;
    }

    public void AddAction(string title, MNPopupAction action)
    {
        actions.Add(new KeyValuePair<string, MNPopupAction>(title, action));
    }

    /// <summary>The dialog answers to the GameObject "AndroidPopUp" with the index of the pressed button.</summary>
    public void Show()
    {
        new GameObject("AndroidPopUp").AddComponent<Answer>().popup = this;
        MNAndroidNative.showMessage(title, message, string.Join("|", actions.Select(a => a.Key)), MNP_PlatformSettings.Instance.AndroidDialogTheme);
    }

    sealed class Answer : MonoBehaviour
    {
        internal MNPopup popup;

        void onPopUpCallBack(string result)
        {
            Destroy(gameObject);
            var action = popup.actions[int.Parse(result)].Value;
            if (action != null) action();
        }
    }
}

public enum MNAndroidDialogTheme
{
    ThemeTraditional = 1,
    ThemeHoloDark = 2,
    ThemeHoloLight = 3,
    ThemeDeviceDefaultDark = 4,
    ThemeDeviceDefaultLight = 5,
}

public class MNP_PlatformSettings : ScriptableObject
{
    static MNP_PlatformSettings instance;

    public MNAndroidDialogTheme AndroidDialogTheme = MNAndroidDialogTheme.ThemeDeviceDefaultDark;

    public static MNP_PlatformSettings Instance
    {
        get
        {
            if (instance == null) instance = CreateInstance<MNP_PlatformSettings>();
            return instance;
        }
    }
}
