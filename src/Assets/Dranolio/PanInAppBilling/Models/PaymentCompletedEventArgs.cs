using System;

namespace Assets.Dranolio.PanInAppBilling.Models
{
    /// <summary>
    /// A paid purchase: the product, its price, and the store's receipt with its signature for
    /// server-side validation.
    /// </summary>
    public class PaymentCompletedEventArgs : EventArgs
    {
        public string ItemID { get; set; }
        public decimal Price { get; set; }
        public string Currency { get; set; }
        public string Receipt { get; set; }
        public string Signature { get; set; }
    }
}
