using UnityEngine;
using FenleNix.IAP;

namespace FenleNix.Android.IAP
{
	/// <summary>
	/// When using the Unity Android plugin you can not directly implement the interface
	/// that the Java code desires. Instead you have to inherit from a Java-proxy
	/// class that will forward all calls to your implementation.
	/// </summary>
	internal class PurchaseListenerProxy : AndroidJavaProxy
	{
		private readonly IPurchaseListener _listener;
		
		public PurchaseListenerProxy (IPurchaseListener listener) 
			: base ("com.valrevik.inapp.PurchaseListener")
		{
			_listener = listener;
		}
		

		// This will be the implementation of the interface com.valrevik.inapp.PurchaseListener
		public override AndroidJavaObject Invoke(string methodName, AndroidJavaObject[] javaArgs)
		{
			// Every callback is assumed to carry the product as its first argument, so an unknown
			// method with no arguments would fail here.
			var product = Product.FromJavaObject(javaArgs[0]);
			
			if (methodName == "onPurchaseCancelled")
			{
				((FenleNix.Android.IAP.InAppPurchaseManagerAndroid)SdkAndroid.GetInAppPurchaseManager()).PurchaseInProgress = false;
				MessageQueue.Instance.ScheduleNextFrame(() => _listener.OnPurchaseCancelled(product));
			}
			else if (methodName == "onPurchaseFailed")
			{
				((FenleNix.Android.IAP.InAppPurchaseManagerAndroid)SdkAndroid.GetInAppPurchaseManager()).PurchaseInProgress = false;
				// The error text is read now, before the Java arguments are disposed below.
				var errorMessage = javaArgs[1].Call<string>("toString");
				MessageQueue.Instance.ScheduleNextFrame(() => _listener.OnPurchaseFailed(product, errorMessage));
			}
			else if (methodName == "onPurchaseValidationFailed")
			{
				((FenleNix.Android.IAP.InAppPurchaseManagerAndroid)SdkAndroid.GetInAppPurchaseManager()).PurchaseInProgress = false;
				MessageQueue.Instance.ScheduleNextFrame(() => _listener.OnPurchaseValidationFailed(product));
			}
			else if (methodName == "onPurchaseSucceeded")
			{
				((FenleNix.Android.IAP.InAppPurchaseManagerAndroid)SdkAndroid.GetInAppPurchaseManager()).PurchaseInProgress = false;
				var purchase = Purchase.FromJavaObject(javaArgs[1]);
				MessageQueue.Instance.ScheduleNextFrame(() => _listener.OnPurchaseSucceeded(product, purchase));
			}
			else 
			{
				Log.D("Unknown method called:" + methodName);
			}
						
			// The other Java arguments are released; the product keeps its own Java object, so it
			// can be passed back to LaunchPurchaseFlow.
			for (int i = 1; i < javaArgs.Length; i++)
			    javaArgs[i].Dispose();
			return null; // void method has no return value
		}
	}
}
