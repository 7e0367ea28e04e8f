/*
 * Simulates in-app purchases without a store. Init stores the listener and fetches the product
 * list from Config.InAppListUrl on a thread-pool thread, then finishes the init task through
 * MessageQueue. LaunchPurchaseFlow opens a PurchaseMenu, which reports back through
 * PurchaseCancelled or PurchaseSucceeded; both clear the in-progress flag and notify the listener.
 * Non-consumables bought in this session are kept only in memory, where they drive both the
 * duplicate check and RestorePurchases.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using FenleNix.IAP;

namespace FenleNix.Default.IAP
{
	public class InAppPurchaseManagerStub : IInAppPurchaseManager, IPurchaseMenuListener
	{
		/// <summary>
		/// Filled only by PurchaseSucceeded, and lost along with this object.
		/// </summary>
		readonly List<IProduct> _purchasedNonConsumables = new List<IProduct>();

		/// <summary>
		/// Replaced as a whole by RequestProducts on the worker thread, and empty until that
		/// succeeds.
		/// </summary>
		List<IProduct> _products = new List<IProduct>();

		IPurchaseListener _listener;

		BasicTask _initTask;

		public bool Inited { get; private set; }

		public bool PurchaseInProgress { get; private set; }

		#region IInAppPurchaseManager

		/// <summary>
		/// A null listener returns a failed task without starting the product fetch.
		/// </summary>
		public ITask Init(string publicKey, IPurchaseListener purchaseListener)
		{
			Log.D ("InAppPurchaseManager stub inited");
			_listener = purchaseListener;
			if (!CheckListenerSet()) 
			{
				return new Impl.FailedTask ("Purchase listener not set!");
			}

			// The task's action only queues RequestProducts; RequestProducts finishes the task
			// later by posting Finish through MessageQueue.
			_initTask = new BasicTask(() => ThreadPool.QueueUserWorkItem(RequestProducts));
			return _initTask.Start();
		}

		public IProduct[] GetPurchasedNonConsumables()
		{
			return _purchasedNonConsumables.ToArray();
		}

		public IProduct[] GetProducts()
		{
			return _products.ToArray();
		}

		public IProduct GetProductById(string productId)
		{
			// Returns null when no identifier matches, which includes every call made before
			// initialisation has succeeded.
			return _products.FirstOrDefault(p => p.Identifier == productId);
		}

		public void LaunchPurchaseFlow(IProduct product)
		{
			// Only one dialog can be open at a time; the menu callbacks clear this flag.
			if (PurchaseInProgress)
			{
				Log.E ("Purchase already started");
				return;
			}
			
			if (!CheckListenerSet()) 
			{
				return;
			}

			// Consumables can be bought again and again, but a non-consumable already owned is
			// rejected through OnPurchaseFailed and no menu is shown.
			if (!product.IsConsumable) 
			{
				if (IsPurchasedNonConsumable(product)) 
				{
					_listener.OnPurchaseFailed(product, "Product \"" + product.Title + "\" already purchased");
					return;
				}
			}

			PurchaseInProgress = true;
			ShowPurchaseDialog(product);
		}

		public void RestorePurchases(IRestorePurchaseListener listener) 
		{
			// The list is copied now, so purchases made before the posted action runs are not
			// reported.
			IProduct[] restored = GetPurchasedNonConsumables();
			MessageQueue.Instance.PostAction(() => {
				foreach (IProduct product in restored)
					listener.OnPurchaseRestored(product);
				listener.OnRestoreFinishedSuccessfully();
			});
		}

		#endregion

		void RequestProducts(object unused)
		{
			try 
			{
				// On failure _products keeps its previous value and Inited stays false; the
				// exception message becomes the task's failure reason.
				_products = QueryProductsList();
			}
			catch (Exception ex)
			{
				Log.E ("Exception: " + ex);
				MessageQueue.Instance.PostAction(() => _initTask.Finish(false, ex.Message));
				return;
			}
			
			Inited = true;
			MessageQueue.Instance.PostAction(() => _initTask.Finish(true, null));
		}

		void ShowPurchaseDialog(IProduct product)
		{
			PurchaseMenu.CreatePurchaseMenu(product, this);
		}

		bool IsPurchasedNonConsumable(IProduct product)
		{
			// Ownership is matched by Identifier, not by object reference.
			return _purchasedNonConsumables.FirstOrDefault(p => p.Identifier == product.Identifier) !=
				null;
		}

		List<IProduct> QueryProductsList ()
		{
			Log.D ("Queriying products from \"" + Config.InAppListUrl + "\"");

			var responce = HttpRequestHelper.HttpGet(Config.InAppListUrl);
			var list = ParseResponce(responce);
			return list;
		}

		bool CheckListenerSet()
		{
			if (_listener == null)
			{
				Log.E ("Purchase listener not set!");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Expects a JSON array of objects; any other shape throws a cast exception, which
		/// RequestProducts catches and turns into a failed init.
		/// </summary>
		List<IProduct> ParseResponce(string responce)
		{
			var list = new List<IProduct>();
			List<object> arr = (List<object>)FenleNix.fastJSON.JSON.Instance.Parse(responce);
			foreach (object obj in arr)
			{
				var json = (IDictionary<string, object>)obj;
				list.Add(Product.CreateFromJson(json));
			}

			return list;
		}

		#region IPurchaseMenuListener

		public void PurchaseCancelled(IProduct product)
		{
			PurchaseInProgress = false;
			_listener.OnPurchaseCancelled(product);
		}

		public void PurchaseSucceeded(IProduct product)
		{
			PurchaseInProgress = false;
			if (!product.IsConsumable) 
			{
				_purchasedNonConsumables.Add(product);
			}
			// The Purchase takes the product's fixed price and currency and gets a random test
			// order id.
			var purchase = Purchase.Create(product.Identifier, product.Price, product.Currency);
			_listener.OnPurchaseSucceeded(product, purchase);
		}

		#endregion
	}
}
