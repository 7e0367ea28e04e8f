/*
 * Static wrappers that show or hide a native Android preloader, styled with the dialog theme from
 * MNP_PlatformSettings.
 */
using UnityEngine;

public class MNP  {

    //--------------------------------------
    //  PUBLIC METHODS
    //--------------------------------------

    public static void ShowPreloader(string title, string message)
    {
        MNAndroidNative.ShowPreloader(title, message, MNP_PlatformSettings.Instance.AndroidDialogTheme);
    }

    public static void HidePreloader()
    {
        MNAndroidNative.HidePreloader();
    }
}
