/*
 * Callbacks through which a purchase outcome reaches the listener given to Init: cancelled,
 * failed, validation failed or succeeded.
 */
namespace FenleNix.IAP
{
	/// <summary>
	/// Listens for purchase response
	/// </summary>
	public interface IPurchaseListener
	{
		void OnPurchaseCancelled(IProduct product);
		void OnPurchaseFailed(IProduct product, string errorMessage);
		void OnPurchaseValidationFailed(IProduct product);
		void OnPurchaseSucceeded(IProduct product, IPurchase purchase);
	}
}
