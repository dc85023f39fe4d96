// Stand-in for the Adjust SDK's Adjust class: start with a config (the install's attribution is reported), tracked events recorded.
using System.Collections.Generic;
using UnityEngine.Hosting;

namespace com.adjust.sdk
{
    public class Adjust
    {
        /// <summary>The attribution reported to the config's delegate when Adjust starts (an organic install unless a test says otherwise).</summary>
        public static AdjustAttribution InstallAttribution;

        /// <summary>The config Adjust was started with (null before start).</summary>
        public static AdjustConfig StartedConfig { get; private set; }

        /// <summary>Events tracked after start, in order.</summary>
        public static readonly List<AdjustEvent> TrackedEvents = new List<AdjustEvent>();

        static Adjust()
        {
            ResetState();
            Engine.Resetting += ResetState;
        }

        private static void ResetState()
        {
            InstallAttribution = new AdjustAttribution { trackerName = "Organic" };
            StartedConfig = null;
            TrackedEvents.Clear();
        }

        public static void start(AdjustConfig adjustConfig)
        {
            if (StartedConfig != null)
            {
                return;
            }

            StartedConfig = adjustConfig;
            if (adjustConfig.attributionChangedDelegate != null && InstallAttribution != null)
            {
                adjustConfig.attributionChangedDelegate(InstallAttribution);
            }
        }

        /// <summary>Records the event; events tracked before start are dropped.</summary>
        public static void trackEvent(AdjustEvent adjustEvent)
        {
            if (StartedConfig != null)
            {
                TrackedEvents.Add(adjustEvent);
            }
        }
    }
}
