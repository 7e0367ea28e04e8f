/*
 * Shows a native Android message dialog. Create puts the component on a new "AndroidPopUp"
 * GameObject and stores the title, message and button labels. Show passes them to MNAndroidNative,
 * and onPopUpCallBack hands the result to OnComplete and then destroys the object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class MNAndroidAlert : MonoBehaviour
{
    private IEnumerable<string> actions;
    private string title = string.Empty;
    private string message = string.Empty;
    private static Action<string> pp;

    public Action<string> OnComplete = (a) => { };

    public static MNAndroidAlert Create(string title, string message, IEnumerable<string> actions)
    {
        MNAndroidAlert creator = new GameObject("AndroidPopUp").AddComponent<MNAndroidAlert>();
        creator.title = title;
        creator.message = message;
        creator.actions = actions;
        return creator;
    }

    public void Show()
    {
        // Labels are joined with "|" and no trailing separator, e.g. OK and Cancel give
        // "OK|Cancel"; actions must have been set by Create first.
        StringBuilder Actions = new StringBuilder();
        var iter = actions.GetEnumerator();

        if (iter.MoveNext())
            Actions.Append(iter.Current);

        while (iter.MoveNext())
        {
            Actions.Append("|");
            Actions.Append(iter.Current);
        }

        MNAndroidNative.showMessage(title, message, Actions.ToString(), MNP_PlatformSettings.Instance.AndroidDialogTheme);
    }

    public void onPopUpCallBack(string result)
    {
        OnComplete(result);
        Destroy(gameObject);
    }
}
