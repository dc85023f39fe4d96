namespace Assets.Dranolio.PanInAppBilling.Models
{
    /// <summary>
    /// A product as the store lists it; price is the display string in the buyer's currency.
    /// </summary>
    public class ProductInfo
    {
        public string price;
        public decimal priceAmount;
        public string currencyCode;
    }
}
