/*
 * Wraps a native iOS alert in a temporary GameObject. Create stores the title, message and button
 * labels, and Show passes them to MNIOSNative. The callback reports the pressed button's result
 * once and then destroys the object.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class MNIOSAlert : MonoBehaviour {
    private IEnumerable<string> actions;
    private string title = string.Empty;
    private string message = string.Empty;
    public System.Action<string> OnComplete = delegate { };

    public static MNIOSAlert Create(string title, string message, IEnumerable<string> actions)
    {
        GameObject obj = new GameObject("IOSPopUp");
        MNIOSAlert api = obj.AddComponent<MNIOSAlert>();
        api.title = title;
        api.message = message;
        api.actions = actions;
        return api;
    }

    public void Show()
    {
        // Labels are joined with "|" and no trailing separator, so OK and Cancel become
        // "OK|Cancel", which MNIOSNative.showMessage splits back apart.
        StringBuilder actionsString = new StringBuilder();
        IEnumerator<string> iterator = actions.GetEnumerator();
        if (iterator.MoveNext())
            actionsString.Append(iterator.Current);
        while (iterator.MoveNext())
        {
            actionsString.Append("|");
            actionsString.Append(iterator.Current);
        }
        
        MNIOSNative.showMessage(title, message, actionsString.ToString());        
    }

    public void onPopUpCallBack(string result)
    {
        OnComplete(result);
        Destroy(gameObject);
    }
}
