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

        public ConfigurationBuilder AddProduct(string _id, ProductType _type)
        {
            Products.Add(new ProductDefinition(_id, _type));
            return this;
        }
    }
}
