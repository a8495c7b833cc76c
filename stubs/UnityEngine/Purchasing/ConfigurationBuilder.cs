// Billing stand-in for the engine's in-app purchasing (UnityEngine.Purchasing): the product
// configuration the game hands to UnityPurchasing.Initialize.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule _module)
        {
            return new ConfigurationBuilder();
        }

        internal List<ProductDefinition> Products { get; } = new List<ProductDefinition>();

        // The type only matters for restoring paid purchases, and none is ever paid here.
        public ConfigurationBuilder AddProduct(string _id, ProductType _type)
        {
            Products.Add(new ProductDefinition(_id));
            return this;
        }
    }
}
