// Stand-in for Unity Standard Assets' UnityStandardAssets.ImageEffects.Blur: an empty camera effect component (nothing is rendered).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Blur : MonoBehaviour
    {
    }
}
