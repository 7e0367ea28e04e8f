using System;
using UnityEngine;

public class MNPopupIOSDelegate : MonoBehaviour
{
    /// <summary>
    /// This is static, so there is one listener at a time, and each assignment replaces the last.
    /// </summary>
    public static Action<string> OnReturnResultFromInputField;

    private void Awake()
    {
        // Kept across scene loads so the dialog result still has a receiver.
        DontDestroyOnLoad(this);
    }

    // ReSharper disable once InconsistentNaming
    public void ReturnTextFrom_ISN_UIAlertWithText(string resultText)
    {
        // The text itself is not logged: the field may be a secured (password) one.
        Debug.Log("[MNPopupIOSDelegate] text field result returned");
        if (OnReturnResultFromInputField != null)
            OnReturnResultFromInputField(resultText);
    }
}
