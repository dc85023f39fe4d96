// Stand-in for Unity Ads (UnityEngine.Advertisements): ready after Initialize; a shown ad finishes on the next frame.
using System;
using System.Collections.Generic;
using AdStandIns;
using UnityEngine.Hosting;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>When false, no ad is ready (as when the network has no fill).</summary>
        public static bool AdsAvailable;

        /// <summary>The placements of the ads shown, in order.</summary>
        public static readonly List<string> ShownPlacements = new List<string>();

        static Advertisement()
        {
            ResetState();
            Engine.Resetting += ResetState;
        }

        public static bool isSupported
        {
            get { return true; }
        }

        public static bool isInitialized { get; private set; }

        private static void ResetState()
        {
            AdsAvailable = true;
            ShownPlacements.Clear();
            isInitialized = false;
        }

        public static void Initialize(string appId, bool testMode = false)
        {
            isInitialized = true;
        }

        public static bool IsReady(string placementId = null)
        {
            return isInitialized && AdsAvailable;
        }

        /// <summary>Shows the ad; its result (Finished, or Failed when none was ready) comes on the next frame.</summary>
        public static void Show(string placementId = null, ShowOptions options = null)
        {
            var result = ShowResult.Failed;
            if (IsReady(placementId))
            {
                ShownPlacements.Add(placementId);
                result = ShowResult.Finished;
            }

            AdPlayback.Later(1, () =>
            {
                if (options != null && options.resultCallback != null)
                {
                    options.resultCallback(result);
                }
            });
        }
    }
}
