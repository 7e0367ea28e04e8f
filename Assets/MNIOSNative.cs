using UnityEngine;
using System.Runtime.InteropServices;

public class MNIOSNative {
#if UNITY_IOS && !UNITY_EDITOR
	[DllImport ("__Internal")]
	private static extern void _showMessage(string title, string message, string[] actions, int size);

	[DllImport ("__Internal")]
	private static extern void _RedirectToAppStoreRatingPage(string rate_url);

    [DllImport("__Internal")]
    private static extern void _ShowPreloader();

    [DllImport("__Internal")]
    private static extern void _HidePreloader();

    [DllImport("__Internal")]
    private static extern void _dismissCurrentAlert();

    [DllImport("__Internal")]
    private static extern void _showAlertWithTextField(string title, string message, string buttonTitle, string placeHolder, bool securedText, int textLimit, bool autocapitalization);
#endif

    public static void showMessage(string title, string message, string actions){
#if UNITY_IOS && !UNITY_EDITOR
		_showMessage(title, message, actions.Split('|'), actions.Split('|').Length);
#endif
	}

	public static void RedirectToAppStoreRatingPage(string appleId){
#if UNITY_IOS && !UNITY_EDITOR
		_RedirectToAppStoreRatingPage (appleId);
#endif
	}

    public static void ShowPreloader()
    {
#if UNITY_IOS && !UNITY_EDITOR
		_ShowPreloader ();
#endif
    }

    public static void HidePreloader()
    {
#if UNITY_IOS && !UNITY_EDITOR
		_HidePreloader ();
#endif
    }

    public static void dismissCurrentAlert()
    {
#if UNITY_IOS && !UNITY_EDITOR
		_dismissCurrentAlert ();
#endif
    }

    public static void showAlertWithTextField(string title, string message, string buttonTitle, string placeHolder, bool securedText, int textLimit, bool autocapitalization)
    {
#if UNITY_IOS && !UNITY_EDITOR
		_showAlertWithTextField (title, message, buttonTitle, placeHolder, securedText, textLimit, autocapitalization);
#endif
    }
}
