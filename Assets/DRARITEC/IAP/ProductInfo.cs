namespace DRARITEC.IAP
{
    /// <summary>
    /// A product the game sells: its store id and its type.
    /// </summary>
    public class ProductInfo
    {
        public string Id { get; private set; }
        public ProductType ProductType { get; private set; }

        public ProductInfo(string id, ProductType productType)
        {
            Id = id;
            ProductType = productType;
        }
    }
}
