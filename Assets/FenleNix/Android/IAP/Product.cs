using System;
using System.Text;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace FenleNix.Android.IAP
{
	/// <summary>
	/// Represents an product that can be bought in the in-app store.
	/// </summary>
	internal class Product : FenleNix.IAP.IProduct, IDisposable
	{
		public string Identifier { get; private set; } 
		
		/// <summary>
		///Localized title of the product. 
		/// </summary>
		public string Title { get; private set; }

		/// <summary>
		/// A localized description of the product.
		/// </summary>
		public string Description { get; private set; }
		
		/// <summary>
		/// Gets the localized price of the product.
		/// </summary>
		public string LocalPrice { get; private set; }
		
		/// <summary>
		/// Gets a value indicating whether this instance is consumable.
		/// </summary>
		public bool IsConsumable { get; private set; }
		
		/// <summary>
		/// The currency for this product.
		/// </summary>
		public string Currency { get; private set;}

		/// <summary>
		/// The price for this product.
		/// </summary>
		public float Price { get; private set;}
		
		/// <summary>
		/// The custom content attributed to this product. This is returned as
		/// a dictionary of key-value pairs, each prefixed by "customcontent_" in the original data.
		/// Android only.
		/// </summary>
		public IDictionary<string, string> Content { get; private set; }

		public AndroidJavaObject AndroidJavaObject { get; private set;}

		/// <summary>
		/// Releases the Java reference held by this product; the other fields are plain copies and
		/// stay usable afterwards.
		/// </summary>
		public void Dispose() {AndroidJavaObject.Dispose();}
	
		public override string ToString()
		{
			var info = new StringBuilder();
			info.Append("Identifier:").AppendLine(Identifier);
			info.Append("Title:").AppendLine(Title);
			info.Append("Description:").AppendLine(Description);
			info.Append("LocalPrice:").AppendLine(LocalPrice);
			info.Append("IsConsumable:").AppendLine(IsConsumable.ToString());
			info.Append("Currency:").AppendLine(Currency);
			info.Append("Price:").AppendLine(Price.ToString());
			info.Append("Content: ").AppendLine(ContentToString());
			return info.ToString();
		}
		
		public static FenleNix.IAP.IProduct FromJavaObject (AndroidJavaObject obj)
		{
			// The Java object is kept alongside the copied fields, so the caller owns it and must
			// dispose the product to free it.
			var product = new Product { 
								AndroidJavaObject = obj,
				                Identifier = obj.Call<string>("getProductId"),
				                Title = obj.Call<string>("getTitle"),
				                Description = obj.Call<string>("getDescription"),
				                LocalPrice = obj.Call<string>("getLocalPrice"),
				                IsConsumable = obj.Call<bool>("isConsumable"),
				                Currency = obj.Call<string>("getCurrency"),
				                Price = obj.Call<float>("getPrice")};

			product.Content = ContentFromJavaObject(obj.Call<AndroidJavaObject>("getContent")); 
			return product;
		}
		
		
		
		private static IDictionary<string,string> ContentFromJavaObject(AndroidJavaObject json)
		{
			// A missing content object gives a null dictionary rather than an empty one, so
			// callers must check Content for null.
			if (json == null) return null;
			
			var dictionary = new Dictionary<string, string>();
			var set = json.Call<AndroidJavaObject>("keySet");
			var array = set.Call<AndroidJavaObject>("toArray");
			// The key set is copied to a Java array so the keys can be walked from C# without a
			// Java iterator.
			var keysArray = AndroidJNIHelper.ConvertFromJNIArray<AndroidJavaObject[]>(array.GetRawObject());
			foreach(var keyObj in keysArray) {
				var valObj = json.Call<AndroidJavaObject>("get", keyObj);
				// Keys and values are both taken through Java toString, so non-string values
				// arrive as their text form; Dictionary.Add throws if two keys render to the same
				// text.
				dictionary.Add(keyObj.Call<string>("toString"), valObj.Call<string>("toString"));
			}
			return dictionary;
		}	
		
		private string ContentToString()
		{
			// Null content is passed through as null, which prints as an empty line after
			// "Content: ".
			if (Content == null) return null;
			
			var sb = new StringBuilder();
			sb.Append("{ ");
			// Aggregate throws on an empty sequence, so it only runs when there is at least one
			// pair; an empty map prints "{  }".
			if (Content.Count > 0) sb.Append(Content.Select((p) => p.Key + ":" + p.Value).Aggregate((a, b) => a + ", " + b));
			sb.Append(" }");
			return sb.ToString();
		}

	}

}
