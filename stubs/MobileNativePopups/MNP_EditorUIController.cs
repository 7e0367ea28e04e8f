// Stand-in for Mobile Native Popups' editor popup UI (MNP_EditorUIController) with the project's text-field additions: it holds what it shows, and the host presses its buttons.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MNP_EditorUIController : MonoBehaviour
{
    Dictionary<string, MNPopup.MNPopupAction> actions = new Dictionary<string, MNPopup.MNPopupAction>();
    MNPopup.MNPopupAction dismiss;

    public Action<string> OnReturnTextFromInputField;

    /// <summary>Host side: what the popup shows.</summary>
    public string Title { get; private set; }
    public string Message { get; private set; }
    public IEnumerable<string> Buttons { get { return actions.Keys; } }
    public bool IsShown { get; private set; }
    /// <summary>Host side: the text field's settings, InputButton null when the popup has no text field.</summary>
    public string InputButton { get; private set; }
    public int InputLimit { get; private set; }

    public void SetTitle(string title) { Title = title; }
    public void SetMessage(string message) { Message = message; }

    public void SetActions(Dictionary<string, MNPopup.MNPopupAction> actions, MNPopup.MNPopupAction dismiss)
    {
        this.actions = actions;
        this.dismiss = dismiss;
        InputButton = null;
    }

    public void SetInputField(string positiveButtonTitle, bool securedText, string placeholder, int textLimit)
    {
        actions = new Dictionary<string, MNPopup.MNPopupAction>();
        dismiss = null;
        InputButton = positiveButtonTitle;
        InputLimit = textLimit;
    }

    public void Show() { IsShown = true; }
    public void Hide() { IsShown = false; }

    /// <summary>Host side: presses the button with that caption (null: dismisses the popup); the popup hides.</summary>
    public void HostPress(string button)
    {
        Hide();
        var action = button == null ? dismiss : actions[button];
        if (action != null) action();
    }

    /// <summary>Host side: types the text (cut to the limit) and presses the text field's button.</summary>
    public void HostEnterText(string text)
    {
        Hide();
        if (text.Length > InputLimit) text = text.Substring(0, InputLimit);
        if (OnReturnTextFromInputField != null) OnReturnTextFromInputField(text);
    }
}
