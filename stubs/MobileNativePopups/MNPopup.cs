// Stand-in for Mobile Native Popups' MNPopup: a message with buttons, shown by the platform's alert (the project's MNAndroidAlert,
// MNIOSAlert, or MNP_EditorTesting in the editor); the alert answers with the index of the pressed button.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public class MNPopup
{
    public delegate void MNPopupAction();

    readonly string title;
    readonly string message;
    readonly Dictionary<string, MNPopupAction> actions = new Dictionary<string, MNPopupAction>();

    // The library's Resources prefab that MNP_EditorTesting loads: the editor popup UI.
    static MNPopup()
    {
        Resources.HostAdd("MNP_EditorTestingUI", () =>
        {
            var ui = new GameObject("MNP_EditorTestingUI");
            ui.SetActive(false);
            ui.AddComponent<MNP_EditorUIController>();
            Object.DontDestroyOnLoad(ui);
            return ui;
        });
    }

    public MNPopup(string title, string message)
    {
        this.title = title;
        this.message = message;
    }

    public void AddAction(string title, MNPopupAction action)
    {
        actions[title] = action;
    }

    public void Show()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            var alertType = GameType(Application.platform == RuntimePlatform.Android ? "MNAndroidAlert" : "MNIOSAlert");
            dynamic alert = alertType.GetMethod("Create").Invoke(null, new object[] { title, message, actions.Keys });
            alert.OnComplete = new Action<string>(OnPopupCompleted);
            alert.Show();
        }
        else
        {
            dynamic editor = GameType("MNP_EditorTesting").GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null);
            editor.ShowPopup(title, message, actions, (MNPopupAction)null);
        }
    }

    // The alerts are the project's customised classes, compiled into the game's assembly with the library in Unity.
    static Type GameType(string name) => Type.GetType(name + ", Assembly-CSharp", true);

    void OnPopupCompleted(string buttonIndex)
    {
        var action = actions.Values.ElementAt(int.Parse(buttonIndex));
        if (action != null) action();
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
