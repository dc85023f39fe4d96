/*
 * Debug buttons that change saved progress or the banana count. All but the extra-banana button
 * quit the application right after writing.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Assets.Scripts.Managers.MainMenu
{
    public class DebugMenuManager : MonoBehaviour
    {
        public RectTransform DebugMenuTransform;
        public Button UnlockButton;
        public Button ResetButton;
        public Button ExtraBananaButton;
        public Button ZeroBananaButton;

        public void OnUnlockPressed()
        {
            QuadaLia.Instance.MaxAchievedLevel = 75;
            Application.Quit();
        }

        public void OnResetPressed()
        {
            ObscuredPrefs.DeleteAll();
            Application.Quit();
        }

        public void OnExtraBananaPressed()
        {
            // Unlike the other buttons, this one keeps the game running after adding the bananas.
            QuadaLia.Instance.CharacterController.CollectBanana(1000, false);
        }

        public void OnZeroBananaPressed()
        {
            ObscuredPrefs.SetInt("Banana", 0);
            Application.Quit();
        }
    }
}
