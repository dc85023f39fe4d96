/*
 * Shows the advertisement banana reward as "+N" each time the object is enabled, so a constant of
 * 25 reads "+25".
 */
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class Advertisement_RewardBananaCount : MonoBehaviour
{
    public Text TextBananaCount;

    void OnEnable()
    {
        TextBananaCount.text = string.Format("+{0}", Constants.AdvertisementRewardBananaCount.ToString());
    }
}
