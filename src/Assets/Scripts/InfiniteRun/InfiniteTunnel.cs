/*
 * Tunnel piece that the map generator colours per episode, with one set of lights on the entrance
 * side, another on the exit side, and a prize banana it can show.
 */
using UnityEngine;

namespace Assets.Scripts.InfiniteRun
{
    public class InfiniteTunnel : MonoBehaviour
    {
        [SerializeField] 
        private SpriteRenderer[] tunnelEntranceLights;

        [SerializeField] 
        private SpriteRenderer[] tunnelExitLights;

        [SerializeField] private GameObject prizeBanana;

        public void ChangeTunnelEntranceColor(Color episodeColor)
        {
            for (var i = 0; i < this.tunnelEntranceLights.Length; ++i)
            {
                this.tunnelEntranceLights[i].color = episodeColor;
            }
        }

        public void ChangeTunnelExitColor(Color episodeColor)
        {
            for (var i = 0; i < this.tunnelExitLights.Length; ++i)
            {
                this.tunnelExitLights[i].color = episodeColor;
            }
        }

        /// <summary>
        /// Activates the object and also enables its renderer, so the banana shows even if either
        /// one was turned off.
        /// </summary>
        public void ShowBanana()
        {
            this.prizeBanana.SetActive(true);
            this.prizeBanana.GetComponent<SpriteRenderer>().enabled = true;
        }
    }
}
