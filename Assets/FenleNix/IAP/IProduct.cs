using System.Collections.Generic;

namespace FenleNix.IAP
{
	/// <summary>
	/// Contains in-app product information
	/// </summary>
	public interface IProduct
	{
		/// <summary>
		/// Has meaning only for Google Play and Amazon Store products. 
		/// For iOS equal to ProductId
		/// </summary>
		string Identifier { get; }

		/// <summary>
		/// Short name for in-app product on target store (ex. Bronze Coin)
		/// </summary>
		string Title { get; }

		/// <summary>
		/// Full description of in-app product on store
		/// </summary>
		string Description { get; }

		/// <summary>
		/// Price in locale currency (ex. "$ 0.99")
		/// </summary>
		string LocalPrice { get; }

		/// <summary>
		/// Represents is this in-app purchase consumable or not.
		/// </summary>
		bool IsConsumable { get; }

		/// <summary>
		/// Currency code (ex. USD)
		/// </summary>
		string Currency { get; }

		/// <summary>
		/// Price in 'Currency'
		/// </summary>
		float Price { get; }

		/// <summary>
		/// If exists returns custom data, attached to in-app item through store properties
		/// </summary>
		IDictionary<string, string> Content { get; }
	}
}
