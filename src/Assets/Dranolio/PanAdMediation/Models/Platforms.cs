namespace Assets.Dranolio.PanAdMediation.Models
{
    /// <summary>
    /// The first key of the ad priority settings: the platform the game runs on.
    /// </summary>
    public enum Platforms
    {
        Android = 0,
        IOS = 1
    }
}
