/*
 * Opens an Android text-input dialog and returns its text. Show makes sure one helper
 * MonoBehaviour exists, points the helper's static callback at OnReturnTextFromInputFieldCallback,
 * and calls the Java method showAlertWithTextField through MNProxyPool. Text arriving at the
 * helper's callback method then flows on to OnReturnTextFromInputField.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

class MNAndroidTextFieldHelperBridge: MonoBehaviour {
    public static Action<string> OnResultTextFromInputField;

    private void Awake()
    {
        // Keeps the helper alive across scene loads so the cached _helper stays usable.
        DontDestroyOnLoad(this);
    }

    public void OnResultTextFromInputFieldCallback(string text)
    {
        if (OnResultTextFromInputField != null)
            OnResultTextFromInputField(text);
    }
}

public class MNTextFieldAndroidNativeBridge
{
    private const string _className = "dtinativepopups.obbevio.draritec.dtimobilenativepopups.UnityBridgeClass";
    private const string _helperGameObjectName = "MNAndroidTextFieldHelperBridge";
    public static Action<string> OnReturnTextFromInputField;
    static MNAndroidTextFieldHelperBridge _helper;

    public static void Show(string title, string message, string buttonTitle, string placeHolder, bool securedText, int textLimit, bool autocapitalization)
    {

        // Unity's overloaded == also treats a destroyed helper as null, so a fresh one is made;
        // otherwise the existing one is reused.
        if (_helper == null)
        {
            _helper = new GameObject(_helperGameObjectName).AddComponent<MNAndroidTextFieldHelperBridge>();
            _helper.transform.hideFlags = HideFlags.HideInHierarchy;
        }
        // Reassigned on every Show, replacing any earlier handler.
        MNAndroidTextFieldHelperBridge.OnResultTextFromInputField = OnReturnTextFromInputFieldCallback;
        const string functionName = "showAlertWithTextField";
        AndroidJavaClass wrapperClass = new AndroidJavaClass(_className);
        MNProxyPool.CallStatic(_className, functionName, title, message, buttonTitle, placeHolder, securedText, textLimit, autocapitalization);
    }

    private static void OnReturnTextFromInputFieldCallback(string text)
    {
        if (OnReturnTextFromInputField != null)
            OnReturnTextFromInputField(text);
    }
}
