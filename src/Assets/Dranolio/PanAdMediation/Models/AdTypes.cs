/*
 * Names the two kinds of ad that a mediation request asks for.
 */
namespace Assets.Dranolio.PanAdMediation.Models
{
    public enum AdTypes
    {
        Interstitial = 0,
        /// <summary>
        /// Only this value makes TryNextProvider call ShowRewardedVideoAd; Interstitial gets
        /// ShowInterstitialAd.
        /// </summary>
        RewardedVideo = 1
    }
}
