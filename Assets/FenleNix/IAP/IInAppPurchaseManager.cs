namespace FenleNix.IAP
{
	/// <summary>
	/// Allow to retrieve list of in-app purchasable goods
	/// </summary>
	public interface IInAppPurchaseManager
	{
		/// <summary>
		/// True if service is properly configured and load data from store succeeded
		/// </summary>
		bool Inited { get; }

		/// <summary>
		/// Is true for period after purchase request has been sent before operation is cleared.
		/// Use this property to ignore next LaunchPurchaseFlow() calls.
		/// </summary>
		bool PurchaseInProgress { get; }

		
		/// <summary>
		/// Retrieves data from store and checks if everything is fine
		/// </summary>
		/// <param name="publicKey">Public key retrieved from the store</param>
		/// <param name="purchaseListener"></param>
		/// <returns>ITask which resolves on success</returns>
		ITask Init(string publicKey, IPurchaseListener purchaseListener);

		/// <summary>
		/// Get all retrieved in-app products from store
		/// </summary>
		/// <returns>In-app products</returns>
		IProduct[] GetProducts();

		/// <summary>
		/// Get single product by ID. NB: You should know the ID beforehand (hardcode it to plugin settings, for example).
		/// </summary>
		/// <param name="productId"></param>
		/// <returns></returns>
		IProduct GetProductById(string productId);

		/// <summary>
		/// Checks list of previously purchased items. 
		/// Can be used to decide if in-app item was previously purchased.
		/// </summary>
		/// <returns>Array of purchased non-consumable products</returns>
		IProduct[] GetPurchasedNonConsumables();

		/// <summary>
		/// Launch purchase flow in store for given product.
		/// Result will be returned to the IPurchaseListener registered through Init() call.
		/// NB: Check if Inited is true before call.
		/// </summary>
		/// <param name="product"></param>
		void LaunchPurchaseFlow(IProduct product);

		/// <summary>
		/// Restore purchases in case of re-installation or changing device. 
		/// </summary>
		/// <param name="listener"></param>
		void RestorePurchases(IRestorePurchaseListener listener);
	}
}
