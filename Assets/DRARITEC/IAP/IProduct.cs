namespace DRARITEC.IAP
{
    /// <summary>
    /// A store product as the game sees it.
    /// </summary>
    public interface IProduct
    {
        string Id { get; }

        /// <summary>
        /// The price as the store shows it, with its currency, e.g. "$0.99".
        /// </summary>
        string LocalizedPrice { get; }

        float Price { get; }

        string Currency { get; }

        bool IsPurchased { get; }

        ProductType ProductType { get; }
    }
}
