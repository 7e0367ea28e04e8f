/*
 * Declares callbacks reporting whether a product purchase was cancelled or succeeded.
 */
using FenleNix.IAP;

namespace FenleNix.Default.IAP {
    interface IPurchaseMenuListener {
        void PurchaseCancelled(IProduct product);
        void PurchaseSucceeded(IProduct product);
    }
}
