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
				// Unlike the other outcomes, success calls the listener directly on the calling
				// thread instead of on the next frame.
				var purchase = Purchase.FromJavaObject(javaArgs[1]);
				_listener.OnPurchaseSucceeded(product, purchase);
			}
			else 
			{
				Log.D("Unknown method called:" + methodName);
			}
						
			// All Java arguments are released, including the product's own Java object, so the C#
			// product keeps only its copied fields.
			foreach (var item in javaArgs)
			    item.Dispose();
			return null; // void method has no return value
		}
	}
}
