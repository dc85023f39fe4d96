namespace Assets.Dranolio.PanAdMediation
{
    public enum AdFailReasons
    {
        /// <summary>No provider is set for this platform and ad type.</summary>
        NoProviderFound,
        /// <summary>None of the providers has an ad to show.</summary>
        NoAdsAvailable,
        NoInternetConnection,
        /// <summary>The last ad was shown less than the cool-down ago.</summary>
        CoolDownDidNotCompleted,
        /// <summary>The ad asked for before has not finished yet.</summary>
        AdIsNotCompleted
    }
}
