/// <summary>
/// A claimed promo code as the promo server returns it: its id, where it came from, and the
/// bananas it gives.
/// </summary>
public class PromoCodeData
{
    public string ID { get; set; }
    public string SourceType { get; set; }
    public int Amount { get; set; }
}
