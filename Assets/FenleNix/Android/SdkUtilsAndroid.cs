/*
 * Static helpers that call into native utility classes for network checks and for opening a page
 * by id.
 */
using System;
using UnityEngine;

namespace FenleNix.Android
{
	public class SdkUtilsAndroid
	{
		public static Boolean IsNetworkAvailable()
		{
			AndroidJavaClass utils = new AndroidJavaClass("com.valrevik.common.SdkUtils");
			AndroidJavaClass contextProvider = new AndroidJavaClass("com.valrevik.common.CurrentContextStorage");
			// The application context comes from a native storage class, not from the current
			// activity.
			AndroidJavaObject context = contextProvider.CallStatic<AndroidJavaObject> ("getAppContext");
			return utils.CallStatic<Boolean>("isNetworkAvailable", context);
		}

		public static Boolean IsHostReachable(String hostname)
		{
			return IsNetworkAvailable ();
		}

		public static void OpenFacebookPage(String pageId)
		{
			AndroidJavaClass utils = new AndroidJavaClass("com.valrevik.common.SdkUtils");
			utils.CallStatic("openFacebookPage", pageId);
		}
	}
}
