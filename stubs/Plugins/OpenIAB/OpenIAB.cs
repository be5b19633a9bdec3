// Stand-in for OpenIAB (namespace OnePF): a purchase fails as cancelled unless
// a test has added its SKU to PaidSkus, and the outcome is raised at once.
using System;
using System.Collections.Generic;

namespace OnePF
{
    public class Purchase
    {
        public string Sku;
    }

    public static class OpenIABEventManager
    {
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<int, string> purchaseFailedEvent;

        internal static void Purchased(string sku, bool paid)
        {
            if (paid && purchaseSucceededEvent != null)
                purchaseSucceededEvent(new Purchase { Sku = sku });
            else if (!paid && purchaseFailedEvent != null)
                purchaseFailedEvent(1, "User canceled");
        }
    }

    public static class OpenIAB
    {
        /// <summary>SKUs a purchase of which is paid; set by a test.</summary>
        public static readonly List<string> PaidSkus = new List<string>();

        public static void queryInventory()
        {
        }

        public static void purchaseProduct(string sku)
        {
            OpenIABEventManager.Purchased(sku, PaidSkus.Contains(sku));
        }
    }
}
