/*
 * Builds products from the server's JSON objects. id, title and consumable are read
 * unconditionally, while description and content are optional. Currency comes from the current
 * culture's region, and the price is always 1.0, so LocalPrice under en-US reads "$1.00".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Linq;
using FenleNix.IAP;

namespace FenleNix.Default.IAP
{
	public class Product : IProduct
	{
		public string Identifier { get; private set; }
		
		public string Title { get; private set; }

		public string Description { get; private set; }

		public string LocalPrice 
		{ 
			get 
			{
				return Price.ToString("C");
			}
		}

		public bool IsConsumable { get; private set; }
		
		public string Currency 
		{
			get; private set;
		}
		
		public float Price 
		{
			get; private set;
		}

		public IDictionary<string, string> Content { get; private set; }

		public static Product CreateFromJson(IDictionary<string, object> json) 
		{
			Log.D ("Current culture: " + CultureInfo.CurrentCulture.LCID);
			var curCulture = CultureInfo.CurrentCulture.LCID;
			// RegionInfo cannot be built from the invariant culture's id, so en-US is used in its
			// place.
			if (curCulture == CultureInfo.InvariantCulture.LCID) 
			{
				curCulture = CultureInfo.CreateSpecificCulture ("en-US").LCID;
			}
			var ri = new RegionInfo (curCulture);
			var p = new Product
			{
				Identifier = json ["id"].ToString (),
				Title = json ["title"].ToString (),
				IsConsumable = json ["consumable"].ToString ().Equals("true", StringComparison.InvariantCultureIgnoreCase),
				Currency = ri.ISOCurrencySymbol,
				Price = (float)1.0,
				Content = ParseContent (json),
			};
			if (json.ContainsKey ("description")) 
			{
				p.Description = json ["description"].ToString ();
			}

			return p;
		}

		/// <summary>
		/// Returns null when "content" is missing or is not an object; otherwise each value is
		/// converted to text, so 5 becomes "5".
		/// </summary>
		static IDictionary<string, string> ParseContent (IDictionary<string, object> json)
		{
			if (!json.ContainsKey ("content")) 
			{
				return null;
			}
			var def = json ["content"];
			var content = def as IDictionary<string, object>;
			if (content == null) 
			{
				return null;
			}
			var retVal = new Dictionary<string, string> ();
			foreach (var kvp in content) 
			{
				retVal.Add(kvp.Key, kvp.Value.ToString());
			}
			return retVal;
		}

		public override string ToString()
		{
			var sb = new StringBuilder ();
			sb.Append ("Identifier:").AppendLine (Identifier)
			  .Append ("Title:").AppendLine (Title)
			  .Append ("Description:").AppendLine(Description)
			  .Append ("IsConsumable:").AppendLine (IsConsumable.ToString())
			  .Append ("LocalPrice:").AppendLine(LocalPrice)
			  .Append ("Content:").AppendLine(ContentToString());
			return sb.ToString();
		}

		string ContentToString()
		{
			// A null result makes ToString append an empty line after "Content:".
			if (Content == null) 
			{
				return null;
			}
			var sb = new StringBuilder();
			sb.Append("{ ");
			// Aggregate without a seed throws on an empty sequence, so empty content prints as "{
			// }"; content of a=1 and b=2 prints as "{ a:1, b:2 }".
			if (Content.Count > 0) 
			{
				sb.Append (Content.Select (p => p.Key + ":" + p.Value).Aggregate ((a, b) => a + ", " + b));
			}
			sb.Append(" }");
			return sb.ToString();
		}
	}
}
