/*
 * Creates the simulated purchase record for a confirmed test buy. The order id is "TestOrder-"
 * followed by Random.value scaled up to Int32.MaxValue, so ids are random rather than sequential
 * and can repeat.
 */
using System;
using FenleNix.IAP;

namespace FenleNix.Default.IAP
{
	class Purchase : IPurchase
	{
		public string OrderId { get; private set; }

		public string ProductId { get; private set; }

		public float Price { get; private set; }

		public string Currency { get; private set; }

		public static Purchase Create (string productId, float price, string currency) 
		{
			var p = new Purchase ();
			p.OrderId = "TestOrder-" + (int)(UnityEngine.Random.value * Int32.MaxValue);
			p.ProductId = productId;
			p.Price = price;
			p.Currency = currency;
			return p;
		}
	}
}
