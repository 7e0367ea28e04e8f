/*
 * Two kinds of store product that ProductInfo and IProduct carry.
 */
namespace DRARITEC.IAP
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }
}
