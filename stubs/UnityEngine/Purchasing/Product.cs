// Billing stand-in for the engine's in-app purchasing (UnityEngine.Purchasing): the products the
// store answers with. Plain holders of values.
namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public class ProductDefinition
    {
        public ProductDefinition(string _id)
        {
            id = _id;
        }

        public string id { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string _localizedPriceString)
        {
            localizedPriceString = _localizedPriceString;
        }

        public string localizedPriceString { get; }
    }

    public class Product
    {
        public Product(ProductDefinition _definition, ProductMetadata _metadata)
        {
            definition = _definition;
            metadata = _metadata;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        // No purchase is ever paid here, so no product has a receipt.
        public bool hasReceipt { get { return false; } }
    }

    public class ProductCollection
    {
        public ProductCollection(Product[] _all)
        {
            all = _all;
        }

        public Product[] all { get; }
    }
}
