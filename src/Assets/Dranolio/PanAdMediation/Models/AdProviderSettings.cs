namespace Assets.Dranolio.PanAdMediation.Models
{
    /// <summary>
    /// The place in the game that asks for an ad (Ins = interstitial, Rv = rewarded video).
    /// </summary>
    public enum AdProviderSettings
    {
        None,
        ZoneInsFreeRun,
        ZoneRvStore,
        ZoneRvZeroBananas,
        ZoneRvNotEnoughBananas
    }
}
