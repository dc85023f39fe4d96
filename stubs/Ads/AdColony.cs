// Stand-in for the AdColony SDK: configured zones have a V4VC video ready; a shown video starts, finishes and rewards on later frames.
using System.Collections.Generic;
using System.Linq;
using AdStandIns;
using UnityEngine.Hosting;

public class AdColony
{
    public delegate void VideoStartedDelegate();

    public delegate void VideoFinishedDelegate(bool ad_was_shown);

    public delegate void V4VCResultDelegate(bool success, string name, int amount);

    public static VideoStartedDelegate OnVideoStarted;
    public static VideoFinishedDelegate OnVideoFinished;
    public static V4VCResultDelegate OnV4VCResult;

    /// <summary>When false, no video is available in any zone (as when the network has no fill).</summary>
    public static bool VideosAvailable;

    /// <summary>The virtual currency name and amount a V4VC zone rewards (set per zone on the ad network's side).</summary>
    public static string V4VCRewardName;
    public static int V4VCRewardAmount;

    /// <summary>The zones of the videos shown, in order.</summary>
    public static readonly List<string> ShownZones = new List<string>();

    private static string[] zones;

    static AdColony()
    {
        ResetState();
        Engine.Resetting += ResetState;
    }

    private static void ResetState()
    {
        OnVideoStarted = null;
        OnVideoFinished = null;
        OnV4VCResult = null;
        VideosAvailable = true;
        V4VCRewardName = "Banana";
        V4VCRewardAmount = 1;
        ShownZones.Clear();
        zones = null;
    }

    public static void Configure(string app_version, string app_id, params string[] zone_ids)
    {
        zones = zone_ids ?? new string[0];
    }

    public static bool IsV4VCAvailable(string zone_id)
    {
        return zones != null && zones.Contains(zone_id) && VideosAvailable;
    }

    /// <summary>Shows the offer dialog first; the player accepts it and the video plays.</summary>
    public static bool OfferV4VC(bool popup_result, string zone_id)
    {
        return ShowV4VC(popup_result, zone_id);
    }

    public static bool ShowV4VC(bool popup_result, string zone_id)
    {
        if (!IsV4VCAvailable(zone_id))
        {
            return false;
        }

        ShownZones.Add(zone_id);

        AdPlayback.Later(1, () =>
        {
            if (OnVideoStarted != null)
            {
                OnVideoStarted();
            }
        });

        AdPlayback.Later(2, () =>
        {
            if (OnVideoFinished != null)
            {
                OnVideoFinished(true);
            }

            if (OnV4VCResult != null)
            {
                OnV4VCResult(true, V4VCRewardName, V4VCRewardAmount);
            }
        });

        return true;
    }
}
