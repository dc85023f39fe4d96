// Stand-in for the Adjust SDK's AdjustConfig, AdjustEvent and AdjustAttribution: plain holders of what the app sets.
using System;

namespace com.adjust.sdk
{
    public class AdjustConfig
    {
        public readonly string appToken;

        /// <summary>The game's com.adjust.sdk.AdjustEnvironment value; that enum lives in the game's own assembly,
        /// which references this one, so it is held as an Enum here.</summary>
        public readonly Enum environment;
        public Action<AdjustAttribution> attributionChangedDelegate;
        public string sceneName;

        public AdjustConfig(string appToken, Enum environment)
        {
            this.appToken = appToken;
            this.environment = environment;
        }

        public void setAttributionChangedDelegate(Action<AdjustAttribution> attributionChangedDelegate, string sceneName = "Adjust")
        {
            this.attributionChangedDelegate = attributionChangedDelegate;
            this.sceneName = sceneName;
        }
    }

    public class AdjustEvent
    {
        public readonly string eventToken;
        public double? revenue;
        public string currency;

        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }

        public void setRevenue(double amount, string currency)
        {
            revenue = amount;
            this.currency = currency;
        }
    }

    public class AdjustAttribution
    {
        public string trackerName { get; set; }
        public string campaign { get; set; }
        public string adgroup { get; set; }
        public string creative { get; set; }
    }
}
