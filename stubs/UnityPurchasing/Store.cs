// Stand-in for Unity IAP (UnityEngine.Purchasing): products priced in US dollars; it takes no payment: every purchase fails and no subscription is active, unless a test turns on TestStore's switches.
using System;
using System.Globalization;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, Subscription }

    public class Product
    {
        public readonly string id;
        public readonly ProductType type;
        public readonly string localizedPriceString;
        internal bool purchased;

        internal Product(string id, ProductType type, decimal price)
        {
            this.id = id;
            this.type = type;
            localizedPriceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>A subscription has a receipt while it is active.</summary>
        public bool hasReceipt => type == ProductType.Subscription && (purchased || TestStore.subscriptionActive);
    }

    public static class Store
    {
        /// <summary>The product as the store lists it, with the price it is sold at.</summary>
        public static Product DefineProduct(string id, ProductType type, decimal price) => new Product(id, type, price);

        /// <summary>Answers at once: true only while TestStore.approvePurchases is on.</summary>
        public static void Purchase(Product product, Action<bool> onResult)
        {
            bool paid = TestStore.approvePurchases;
            product.purchased |= paid;
            onResult(paid);
        }
    }

    /// <summary>Switches for tests only; EngineLoop.Reset turns them off.</summary>
    public static class TestStore
    {
        public static bool approvePurchases;
        public static bool subscriptionActive;

        static TestStore()
        {
            EngineLoop.Resetting += () => approvePurchases = subscriptionActive = false;
        }
    }
}
