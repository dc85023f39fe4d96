namespace Assets.Dranolio.PanAdMediation.Models
{
    /// <summary>
    /// The ad networks the mediation can show through.
    /// </summary>
    public enum Providers
    {
        UnityAds = 0,
        AdColony = 1,
        Chartboost = 2
    }
}
