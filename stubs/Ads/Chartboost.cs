// Stand-in for the Chartboost SDK: rewarded videos cache on the next frame; a shown one completes, then is dismissed and closed.
using System;
using System.Collections.Generic;
using AdStandIns;
using UnityEngine.Hosting;

namespace ChartboostSDK
{
    public sealed class CBLocation
    {
        public static readonly CBLocation MainMenu = new CBLocation("Main Menu");

        private readonly string name;

        private CBLocation(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public class Chartboost
    {
        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Action<CBLocation> didCloseRewardedVideo;
        public static event Action<CBLocation> didDismissRewardedVideo;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;

        /// <summary>When false, no rewarded video can be cached (as when the network has no fill).</summary>
        public static bool RewardedVideosAvailable;

        /// <summary>The reward a completed rewarded video reports (set on the ad network's side).</summary>
        public static int RewardedVideoReward;

        /// <summary>The locations of the rewarded videos shown, in order.</summary>
        public static readonly List<CBLocation> ShownRewardedVideos = new List<CBLocation>();

        private static readonly HashSet<CBLocation> cachedRewardedVideos = new HashSet<CBLocation>();

        static Chartboost()
        {
            ResetState();
            Engine.Resetting += ResetState;
        }

        private static void ResetState()
        {
            didCacheRewardedVideo = null;
            didCloseRewardedVideo = null;
            didDismissRewardedVideo = null;
            didCompleteRewardedVideo = null;
            RewardedVideosAvailable = true;
            RewardedVideoReward = 1;
            ShownRewardedVideos.Clear();
            cachedRewardedVideos.Clear();
        }

        public static void cacheRewardedVideo(CBLocation location)
        {
            if (cachedRewardedVideos.Contains(location))
            {
                return;
            }

            AdPlayback.Later(1, () =>
            {
                if (!RewardedVideosAvailable || !cachedRewardedVideos.Add(location))
                {
                    return;
                }

                if (didCacheRewardedVideo != null)
                {
                    didCacheRewardedVideo(location);
                }
            });
        }

        public static bool hasRewardedVideo(CBLocation location)
        {
            return cachedRewardedVideos.Contains(location);
        }

        /// <summary>Plays a cached video: completed on the next frame, dismissed and closed on the one after.</summary>
        public static void showRewardedVideo(CBLocation location)
        {
            if (!cachedRewardedVideos.Remove(location))
            {
                return;
            }

            ShownRewardedVideos.Add(location);

            AdPlayback.Later(1, () =>
            {
                if (didCompleteRewardedVideo != null)
                {
                    didCompleteRewardedVideo(location, RewardedVideoReward);
                }
            });

            AdPlayback.Later(2, () =>
            {
                if (didDismissRewardedVideo != null)
                {
                    didDismissRewardedVideo(location);
                }

                if (didCloseRewardedVideo != null)
                {
                    didCloseRewardedVideo(location);
                }
            });
        }
    }
}
