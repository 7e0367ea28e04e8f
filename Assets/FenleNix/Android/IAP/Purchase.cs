using UnityEngine;

using FenleNix.IAP;

namespace FenleNix.Android.IAP
{
	internal class Purchase : IPurchase
	{
		/// <summary>
		/// Orderid for the purchase.
		/// </summary>
		public string OrderId{ get; private set;}
		
		/// <summary>
		/// ProductId purchased
		/// </summary>
		public string ProductId{ get; private set;}

		
		/// <summary>
		/// Price for the purchased item.
		/// </summary>
		public float Price{ get; private set;}
		
		/// <summary>
		/// Currency for the purchased item.
		/// </summary>
		public string Currency{ get; private set;}
		
		
		
		/// <summary>
		/// Developer payload value passed in the initial Purchase request.
		/// </summary>
		public string DeveloperPayload{get; private set;}



		
		
		/// <summary>
		/// Product id, currency and price come from the nested product object, while order id and
		/// payload come from the purchase itself.
		/// </summary>
		public static IPurchase FromJavaObject (AndroidJavaObject obj)
		{
			// This nested Java reference is not disposed here.
			var product = obj.Call<AndroidJavaObject>("getProduct");

			var purchase = new Purchase
				{
					OrderId = obj.Call<string>("getOrderId"),
					ProductId = product.Call<string>("getProductId"),
					Currency = product.Call<string>("getCurrency"),
					Price = product.Call<float>("getPrice"),
					DeveloperPayload = obj.Call<string>("getDeveloperPayload")
				};
			
			return purchase;
		}

	}
}
