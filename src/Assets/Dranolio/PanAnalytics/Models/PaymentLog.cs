/*
 * An analytics payment record: its constructor tags it LogTypes.Payment and stores the product
 * bought and its amount in Currency.
 */
namespace Assets.Dranolio.PanAnalytics.Models
{
    public class PaymentLog : AnalyticsLog
    {
        public PaymentLog(int on, string product, double amount, string currency)
            : base(on, LogTypes.Payment)
        {
            Product = product;
            Amount = amount;
            Currency = currency;
        }

        /// <summary>
        /// Leaves every field at its default, Type included, which is SessionStart, the enum's
        /// zero.
        /// </summary>
        public PaymentLog()
        {
        }

        public string Product;
        public double Amount;
        /// <summary>
        /// ISO 4217 alphabetic code of Amount.
        /// </summary>
        public string Currency;
    }
}
