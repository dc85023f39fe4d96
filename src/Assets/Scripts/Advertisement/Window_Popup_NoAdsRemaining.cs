/*
 * Shows a countdown on the popup's retry button, then closes the popup and asks for a rewarded
 * video again at the same ad location. SetNoAdsRemainingPopUp starts this and stores the location
 * that Retry later reuses.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Dranolio.PanAdMediation.Models;
using Assets.Scripts.Controllers;

namespace Assets.Scripts.Advertisement
{
	public class Window_Popup_NoAdsRemaining : MonoBehaviour {

		public Text TryAgainButtonText;
		private int _remainingTimeToRetry;
		private AdProviderSettings _location;

		public void SetNoAdsRemainingPopUp(AdProviderSettings location = AdProviderSettings.None, int secondsToRetry = 3)
		{
			_location = location;
			_remainingTimeToRetry = secondsToRetry;
			TryAgainButtonText.text = string.Format(Loc.TRYING_AGAIN_IN_SECONDS, _remainingTimeToRetry);

			StartCoroutine(Timer());
		}

		public System.Collections.IEnumerator Timer()
		{
			// Counts down to zero inclusive and waits one second after each value. With 3 seconds
			// the text reads 3, 2, 1, 0, and Retry runs after four waits.
			while (_remainingTimeToRetry >= 0)
			{
				TryAgainButtonText.text = string.Format(Loc.TRYING_AGAIN_IN_SECONDS, _remainingTimeToRetry);
				_remainingTimeToRetry --;
				yield return new WaitForSeconds(1f);
			}

            Retry();
		}

		public void Retry()
		{
            QuadaLia.Instance.UiController.CloseQuadaLiaPopUp(QuadaLiaInformationPopUpTypes.NoAdsRemainingPopup, () =>
			{
                QuadaLia.Instance.AdController.ShowAdvertisement(AdTypes.RewardedVideo, _location);
			});
		}

		public void CloseNoAdsRemainingPopUp()
		{
            QuadaLia.Instance.UiController.CloseQuadaLiaPopUp(QuadaLiaInformationPopUpTypes.NoAdsRemainingPopup, null);
		}
	}
}
