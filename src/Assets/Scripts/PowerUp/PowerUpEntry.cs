using Assets.Scripts.Controllers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.PowerUp
{
    public class PowerUpEntry : MonoBehaviour
    {
        public PowerUpTypes Type;
        public Image Icon;
        /// <summary>
        /// Activates the type chosen in the inspector. Throws when there is no QuadaLia in the scene.
        /// </summary>
        void OnClick()
        {
            QuadaLia.Instance.PowerUpController.Activate(Type);
        }
    }
}
