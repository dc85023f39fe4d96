using System;
using System.Collections.Generic;
using Billing;
using UnityEngine;

namespace Assets.Dranolio.PanInAppBilling.Models
{
    /// <summary>
    /// The game's side of the store's billing service: lists the game's products with their prices
    /// and buys them. A purchase ends in exactly one of PaymentSuccessful, PaymentCancelled or
    /// PaymentFailed.
    /// </summary>
    public class PaymentBase : MonoBehaviour
    {
        #region Events

        public event Action PaymentSystemInitialized;
        public event Action<PaymentCompletedEventArgs> PaymentSuccessful;
        public event Action<string> PaymentFailed;
        public event Action<string> PaymentCancelled;

        #endregion Events

        #region Properties

        private static PaymentBase _instance;

        public bool IsInitialized { get; set; }

        /// <summary>
        /// The listed products by product id (SKU).
        /// </summary>
        public Dictionary<string, ProductInfo> ProductList { get; set; }

        #endregion Properties

        #region MonoBehaviour Handlers

        /// <summary>
        /// The first payment system that wakes (a scene's or Initialize's) is the one Initialize returns.
        /// </summary>
        private void Awake()
        {
            ProductList = new Dictionary<string, ProductInfo>();
            if (_instance == null)
            {
                _instance = this;
            }
        }

        #endregion MonoBehaviour Handlers

        #region Public Methods

        /// <summary>
        /// Returns the payment system, creating it on a kept object when there is none.
        /// </summary>
        public static PaymentBase Initialize()
        {
            if (_instance == null)
            {
                var go = new GameObject("_PaymentBase");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<PaymentBase>();
            }
            return _instance;
        }

        /// <summary>
        /// Asks the store for the given products and raises PaymentSystemInitialized when they are listed.
        /// </summary>
        public void InitializePaymentScene(string[] itemSkus)
        {
            var productList = new Dictionary<string, ProductInfo>();
            foreach (var product in BillingService.GetProducts(itemSkus))
            {
                productList[product.ProductId] = new ProductInfo
                {
                    price = product.Price,
                    priceAmount = product.PriceAmount,
                    currencyCode = product.CurrencyCode
                };
            }

            ProductList = productList;
            IsInitialized = true;

            if (PaymentSystemInitialized != null)
            {
                PaymentSystemInitialized();
            }
        }

        public void PurchaseItem(string itemId)
        {
            var purchase = BillingService.Purchase(itemId);

            switch (purchase.Response)
            {
                case BillingResponse.Ok:
                    var product = ProductList[itemId];
                    if (PaymentSuccessful != null)
                    {
                        PaymentSuccessful(new PaymentCompletedEventArgs
                        {
                            ItemID = itemId,
                            Price = product.priceAmount,
                            Currency = product.currencyCode,
                            Receipt = purchase.Receipt,
                            Signature = purchase.Signature
                        });
                    }
                    break;

                case BillingResponse.UserCanceled:
                    if (PaymentCancelled != null)
                    {
                        PaymentCancelled(itemId);
                    }
                    break;

                default:
                    if (PaymentFailed != null)
                    {
                        PaymentFailed(itemId);
                    }
                    break;
            }
        }

        #endregion Public Methods
    }
}
