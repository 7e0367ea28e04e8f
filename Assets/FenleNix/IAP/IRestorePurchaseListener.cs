namespace FenleNix.IAP
{
	/// <summary>
	/// Listens for restore operation results
	/// </summary>
	public interface IRestorePurchaseListener
	{
		/// <summary>
		/// Called for every purchased product
		/// </summary>
		/// <param name="product"></param>
		void OnPurchaseRestored(IProduct product);

		/// <summary>
		/// Called after operation succeeds
		/// </summary>
		void OnRestoreFinishedSuccessfully();

		/// <summary>
		/// Called if operation fails
		/// </summary>
		/// <param name="errorMessage"></param>
		void OnRestoreFailed(string errorMessage);
	}
}
