namespace Assets.Dranolio.PanAdMediation.Models
{
    /// <summary>
    /// One ad network known to the mediation: its id and the IAdvertisement that talks to it.
    /// </summary>
    public class AdProvider
    {
        public Providers Provider { get; set; }
        public IAdvertisement Advertisement { get; set; }

        public AdProvider(Providers provider, IAdvertisement advertisement)
        {
            Provider = provider;
            Advertisement = advertisement;
        }
    }
}
