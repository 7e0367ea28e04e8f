/*
 * Stands in for native popups with a Unity UI. As a singleton kept across scene loads, it loads
 * the MNP_EditorTestingUI prefab from Resources and keeps its MNP_EditorUIController. It fills in
 * the title, message and buttons or a text field before showing the UI, and typed text returns
 * through OnReturnText to OnReturnTextFromInputField.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MNP_EditorTesting : MNP_Singleton<MNP_EditorTesting> {

	private MNP_EditorUIController UiController;
    public Action<string> OnReturnTextFromInputField;
    
	//--------------------------------------
	// INITIALIZE
	//--------------------------------------
	
	private void Awake () {
		DontDestroyOnLoad(gameObject);
		
		// UiController is only set here, so both Show methods depend on Awake having run.
		GameObject PopupUI = (GameObject) Instantiate(Resources.Load("MNP_EditorTestingUI"));
		PopupUI.transform.SetParent(transform);
		
		UiController = PopupUI.GetComponent<MNP_EditorUIController>();
		// The UI starts hidden until a Show method fills it in and reveals it.
		UiController.Hide();
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	
	public void ShowPopup(string title, string message, Dictionary<string, MNPopup.MNPopupAction> actions, MNPopup.MNPopupAction dismiss) {
		UiController.SetTitle(title);
		UiController.SetMessage(message);
		UiController.SetActions(actions, dismiss);
		
		UiController.Show();
	    
	}

    public void ShowTextFieldPopup(string title, string message, string positiveButtonTittle, bool securedText, string placeholder, int textLimit)
    {
        UiController.SetTitle(title);
        UiController.SetMessage(message);
        UiController.SetInputField(positiveButtonTittle, securedText, placeholder, textLimit);
        UiController.OnReturnTextFromInputField = OnReturnText;
        UiController.Show();
    }

    private void OnReturnText(string text)
    {
        if (OnReturnTextFromInputField != null)
        {
            OnReturnTextFromInputField(text);
        }
    }
}
