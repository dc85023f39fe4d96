using Assets.Scripts.Controllers;
using UnityEngine;

namespace Assets.Scripts.PowerUp
{
    public class PowerUp_ExtraTime : MonoBehaviour
    {
        /// <summary>
        /// Always activates ExtraTime through QuadaLia.Instance, so a QuadaLia must be in the scene.
        /// </summary>
        void OnClick()
        {
            Debug.LogError("PowerUp_StopSwing");
            QuadaLia.Instance.PowerUpController.Activate(PowerUpTypes.ExtraTime);
        }
    }
}
