// Stand-in for the app store's in-app billing service (Google Play billing): product details, purchases, signed receipts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnityEngine.Hosting;

namespace Billing
{
    /// <summary>Answer codes of a purchase, as the store's billing service gives them.</summary>
    public enum BillingResponse
    {
        Ok,
        UserCanceled,
        ItemUnavailable
    }

    /// <summary>Details of one product as the store lists it.</summary>
    public class BillingProduct
    {
        public string ProductId;
        /// <summary>Price formatted for display, e.g. "$0.99".</summary>
        public string Price;
        public decimal PriceAmount;
        public string CurrencyCode;
    }

    /// <summary>The store's answer to a purchase; Receipt and Signature are set only when paid.</summary>
    public class BillingPurchase
    {
        public BillingResponse Response;
        public string ProductId;
        /// <summary>JSON: {"orderId":..,"productId":..,"purchaseTime":..,"purchaseState":0,"purchaseToken":..}.</summary>
        public string Receipt;
        /// <summary>Base64 of HMAC-SHA256 over the UTF-8 receipt, keyed with the UTF-8 signing key.</summary>
        public string Signature;
    }

    /// <summary>
    /// The store: it lists any asked product with a price and answers every purchase as not paid
    /// (the buyer backs out of the payment sheet), unless a test has called PayNextPurchase.
    /// A product it has never listed cannot be bought.
    /// </summary>
    public static class BillingService
    {
        private static readonly decimal[] PriceTiers = { 0.99m, 1.99m, 4.99m, 9.99m, 19.99m, 49.99m, 99.99m };

        /// <summary>Prices, fixed the first time a product is asked for (tiers in order of first asking).</summary>
        private static readonly Dictionary<string, decimal> Catalog = new Dictionary<string, decimal>();

        private static bool _payNextPurchase;

        static BillingService()
        {
            Engine.Resetting += () => _payNextPurchase = false;
        }

        /// <summary>The key shared with the receipt validation server: env BILLING_SIGNING_KEY, else "local-billing-stand-in".</summary>
        public static string SigningKey
        {
            get
            {
                var key = Environment.GetEnvironmentVariable("BILLING_SIGNING_KEY");
                return string.IsNullOrEmpty(key) ? "local-billing-stand-in" : key;
            }
        }

        /// <summary>Test-only: the next purchase of a listed product is paid.</summary>
        public static void PayNextPurchase()
        {
            _payNextPurchase = true;
        }

        public static List<BillingProduct> GetProducts(string[] productIds)
        {
            var products = new List<BillingProduct>();
            foreach (var productId in productIds)
            {
                decimal amount;
                if (!Catalog.TryGetValue(productId, out amount))
                {
                    amount = PriceTiers[Math.Min(Catalog.Count, PriceTiers.Length - 1)];
                    Catalog.Add(productId, amount);
                }
                products.Add(new BillingProduct
                {
                    ProductId = productId,
                    Price = "$" + amount.ToString("0.00", CultureInfo.InvariantCulture),
                    PriceAmount = amount,
                    CurrencyCode = "USD"
                });
            }
            return products;
        }

        public static BillingPurchase Purchase(string productId)
        {
            var purchase = new BillingPurchase { ProductId = productId };

            if (productId == null || !Catalog.ContainsKey(productId))
            {
                purchase.Response = BillingResponse.ItemUnavailable;
                return purchase;
            }

            if (!_payNextPurchase)
            {
                purchase.Response = BillingResponse.UserCanceled;
                return purchase;
            }
            _payNextPurchase = false;

            purchase.Response = BillingResponse.Ok;
            purchase.Receipt = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "orderId", "GPA." + Guid.NewGuid().ToString("N").Substring(0, 20) },
                { "productId", productId },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseState", 0 },
                { "purchaseToken", Guid.NewGuid().ToString("N") }
            });
            purchase.Signature = Sign(purchase.Receipt);
            return purchase;
        }

        private static string Sign(string receipt)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(SigningKey)))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(receipt)));
            }
        }
    }
}
