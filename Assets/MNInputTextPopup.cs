/*
 * Asks the user for a line of text. The constructor fixes the title, message and button label, and
 * the public fields tune the input. Show registers this popup's handler on
 * MNTextFieldAndroidNativeBridge before opening the Android text field, so the typed text reaches
 * OnPositiveButtonPressed.
 */
using System;
using UnityEngine;

public class MNInputTextPopup
{
    private readonly string _title;
    private readonly string _message;
    private readonly string _positiveButtonTittle;

    /// <summary>
    /// Default maximum input length passed to the bridge.
    /// </summary>
    public int TextLimit = 100;
    public string TextInputPlaceHolder = String.Empty;
    public bool Autocapitalization;
    public bool SecuredText;

    public Action<string> OnPositiveButtonPressed;

    private static GameObject _helperBridge;

    public MNInputTextPopup(string title, string message, string positiveButtonTittle)
    {
        this._title = title;
        this._message = message;
        this._positiveButtonTittle = positiveButtonTittle;
    }

    public void Show()
    {
        // The bridge holds a single static callback, so only the most recently shown popup
        // receives the result.
        MNTextFieldAndroidNativeBridge.OnReturnTextFromInputField = OnReturnTextFromInputField_Android;
        MNTextFieldAndroidNativeBridge.Show(_title, _message, _positiveButtonTittle, TextInputPlaceHolder, SecuredText, TextLimit, Autocapitalization);
    }
    private void OnReturnTextFromInputField_Android(string resultText)
    {
        if (OnPositiveButtonPressed != null)
            OnPositiveButtonPressed(resultText);
    }

    private void OnReturnResultFromInputField_Editor(string resultText)
    {
        if (OnPositiveButtonPressed != null)
            OnPositiveButtonPressed(resultText);
    }

    private void OnReturnResultFromInputField(string resultText)
    {
        if (OnPositiveButtonPressed != null)
            OnPositiveButtonPressed(resultText);
    }
}
