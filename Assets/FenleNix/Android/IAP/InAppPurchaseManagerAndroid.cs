/*
 * Android implementation of the in-app purchase manager, which forwards each operation to a native
 * manager object. Init starts an AsyncTask that calls native init on the UI thread with proxies
 * for purchase events and task completion, and Inited turns true only once that task succeeds.
 * Product lists are read synchronously from native arrays and wrapped by Product.FromJavaObject,
 * and the full product list is cached. LaunchPurchaseFlow refuses to start while
 * PurchaseInProgress is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FenleNix.IAP;

namespace FenleNix.Android.IAP
{
	class InAppPurchaseManagerAndroid : IInAppPurchaseManager
	{
		readonly AndroidJavaObject _manager;
		ITask _initTask;
		IProduct[] _products;

		public bool Inited { get { return _initTask != null && _initTask.Success; } }

		public bool PurchaseInProgress { get; internal set; }

		public InAppPurchaseManagerAndroid(AndroidJavaObject manager)
		{
			Log.D("InAppPurchaseManagerAndroid created");
			_manager = manager;
		}

        public ITask Init(String publicKey, IPurchaseListener purchaseListener)
		{
			Log.D ("InAppPurchaseManagerAndroid calling init");
			AsyncTask initTask = new AsyncTask();
			// The proxy completes initTask when native init reports back, so the task stays open
			// until then.
			initTask.Action = () => SdkAndroid.RunOnUiThread(() => _manager.Call("init", publicKey, new PurchaseListenerProxy(purchaseListener), new AsyncTaskListenerProxy(initTask)));
			_initTask = initTask;
			return initTask.Start();
		}

		public IProduct[] GetProducts()
		{
			// Products are cached after the first non-empty fetch; later native updates are not
			// seen.
			if (_products == null || _products.Length == 0) {
				using (AndroidJavaObject products = _manager.Call<AndroidJavaObject> ("getProducts")) {
						_products = ProductsFromJavaObjects (products);
				}
			}
			return _products;
		}

		public IProduct[] GetPurchasedNonConsumables()
		{
			using (AndroidJavaObject products = _manager.Call<AndroidJavaObject> ("getPurchasedNonConsumables")) {
					return ProductsFromJavaObjects (products);
			}
		}

        public IProduct GetProductById (String productId) {
			return GetProducts().FirstOrDefault((IProduct p) => p.Identifier == productId);
        }

		public void LaunchPurchaseFlow(IProduct product)
		{
			if (PurchaseInProgress) {
				Log.E ("Purchase already started");
				return;
			}
			Log.D ("InAppPurchaseManagerAndroid calling launchPurchaseFlow");
			PurchaseInProgress = true;
			// The cast requires a Product obtained from this manager, since its Java object is
			// what the native flow takes.
			SdkAndroid.RunOnUiThread (() => _manager.Call ("launchPurchaseFlow", ((Product)product).AndroidJavaObject, ""));
		}

		public void RestorePurchases(IRestorePurchaseListener listener) 
		{
			IProduct[] restored;
			try {
				// Fetched synchronously; a failure here is reported through OnRestoreFailed
				// instead of propagating.
				restored = GetPurchasedNonConsumables ();
			} catch (Exception e) {
				MessageQueue.Instance.PostAction (() => listener.OnRestoreFailed (e.Message));
				return;
			}
			// On success every restored product is reported, in native order, before the finished
			// callback, all in one queued action.
			MessageQueue.Instance.PostAction (() => {
				foreach (IProduct product in restored)
					listener.OnPurchaseRestored (product);
				listener.OnRestoreFinishedSuccessfully ();
			});
		}

		public static IProduct[] ProductsFromJavaObjects(AndroidJavaObject obj)
		{
			// A null or zero-pointer result means Java returned null; this returns an empty array
			// instead of converting.
			if (obj == null || obj.GetRawObject () == IntPtr.Zero) {
				Log.D ("No products received");
				return new IProduct[] {};
			}
			// Each element becomes one Product, so the result keeps the native order and length.
			AndroidJavaObject[] array = AndroidJNIHelper.ConvertFromJNIArray<AndroidJavaObject[]>(obj.GetRawObject());
			Log.D ("Received: " + array.Length + " products");
			List<IProduct> result = new List<IProduct>(array.Length);
			foreach (AndroidJavaObject p in array) {
				result.Add (Product.FromJavaObject (p));
			}
			return result.ToArray();
		}
	}
}
