// Stand-in for Unity Standard Assets' UnityStandardAssets.ImageEffects.Blur: a camera effect component keeping its settings (nothing is rendered).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Blur : MonoBehaviour
    {
        /// <summary>Blur passes, 0 to 10.</summary>
        public int iterations = 3;

        /// <summary>Spread of the blur per pass, 0 to 1.</summary>
        public float blurSpread = 0.6f;
    }
}
