/*
 * Fills the power-up pop-up with the given title and description, and shows the one icon that
 * matches the power-up type. It then shows either the price with a "use" label or, when the
 * controller reports a trial, a price of zero with a "try" label. Price and trial state both come
 * from the power-up controller on the QuadaLia singleton. Closing asks the UI controller to close
 * this pop-up and reopens the game panel in its completion callback.
 */
using Assets.Scripts.Controllers;
using UnityEngine;
using i18n = Loc;
using UnityEngine.UI;

namespace Assets.Scripts.PowerUp
{
	public class PowerUp_PopUp : MonoBehaviour
	{
		public Text PowerUpName;
		public Text PowerUpText;
		public Text PowerUpPrice;
		public Text BuyText;
		
		public Image StopFireImage;
		public Image StopSwingImage;
		public Image HeadStartImage;
		public Image ExtraTimeImage;
		public Image JawStopperImage;
		public Image NoBatsImage;

		public void SetPowerUpPop(string powerUpName, string powerUpText, PowerUpTypes powerUpType)
		{
			PowerUpName.text = powerUpName;
			PowerUpText.text = powerUpText;

			var powerUpPrice = QuadaLia.Instance.PowerUpController.GetPowerUpPrice(powerUpType);

			// Every icon is hidden first so the icon of a type shown earlier does not stay
			// visible, and a type with no case below leaves all icons hidden.
			StopFireImage.gameObject.SetActive(false);
			StopSwingImage.gameObject.SetActive(false);
			HeadStartImage.gameObject.SetActive(false);
			ExtraTimeImage.gameObject.SetActive(false);
			JawStopperImage.gameObject.SetActive(false);
			NoBatsImage.gameObject.SetActive(false);

			switch (powerUpType)
			{
				case PowerUpTypes.StopFire:
					StopFireImage.gameObject.SetActive(true);
					break;
				case PowerUpTypes.StopSwing:
					StopSwingImage.gameObject.SetActive(true);
					break;
				case PowerUpTypes.TutanBird:
					HeadStartImage.gameObject.SetActive(true);
					break;
				case PowerUpTypes.ExtraTime:
					ExtraTimeImage.gameObject.SetActive(true);
					break;
				case PowerUpTypes.JawStopper:
					JawStopperImage.gameObject.SetActive(true);
					break;
				case PowerUpTypes.NoBats:
					NoBatsImage.gameObject.SetActive(true);
					break;
			}

			var trial = QuadaLia.Instance.PowerUpController.CheckForTrial(powerUpType);

			if (trial)
			{
				PowerUpPrice.text = "0";
				BuyText.text = i18n.PowerUp_Try;
			}
			else
			{
				PowerUpPrice.text = powerUpPrice.ToString();
				BuyText.text = i18n.PowerUp_Use;
			}
		}

		public void ClosePowerUpPopUp()
		{
			QuadaLia.Instance.UiController.CloseQuadaLiaPopUp(QuadaLiaInformationPopUpTypes.PowerUp, () =>
			{
				QuadaLia.Instance.UiController.OpenGamePanel();
			});
		}
	}
}
