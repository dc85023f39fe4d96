/*
 * Popup for a newly unlocked costume. Initialize dresses the popup's skeleton in that costume,
 * loops its "normal" animation, and remembers the type for the try-it button.
 */
using Assets.Scripts.Controllers;
using Assets.Scripts.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Managers.Wardrobe
{
	public class Window_Popup_CostumeUnlocked : MonoBehaviour
	{
		public SkeletonAnimation SkeletonAnimation;
		public Text Description;
		private CostumeTypes _costumeType;

		public void Initialize(CostumeTypes costumeType)
		{
			QuadaLia.Instance.WardrobeController.ChangeCostume(SkeletonAnimation.skeleton, costumeType);
			SkeletonAnimation.state.SetAnimation(1, "normal", true);
			_costumeType = costumeType;
		}

		public void OnTryItNowButtonClicked()
		{
			UIController _uiController = QuadaLia.Instance.UiController;
			// After the popup closes, the callback clears the victory and game panels and opens
			// the wardrobe centred on that costume.
			_uiController.CloseCurrentQuadaLiaPopUp(delegate
			{
				_uiController.VictoryManager.HideNow();
				_uiController.CloseGamePanel();
				_uiController.ShowBackgroundBlocker(true);
				_uiController.WardrobeManager.Show(true, _costumeType);
			});
		}
	}
}
