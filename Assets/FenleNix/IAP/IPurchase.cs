namespace FenleNix.IAP
{
	/// <summary>
	/// Contains successful purchase information
	/// </summary>
	public interface IPurchase
	{
		/// <summary>
		/// Order identifier returned by the store for this purchase.
		/// </summary>
		string OrderId { get; }

		string ProductId { get; }

		/// <summary>
		/// Price in 'Currency'
		/// </summary>
		float Price { get; }

		/// <summary>
		/// Currency code (ex. USD)
		/// </summary>
		string Currency { get; }
	}
}
