using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Helpers;

namespace Assets {
    /// <summary>
    /// This class is added to the text object on the free banana button that shows in free run screen.
    /// </summary>
    public class FreeBananaCountScript : MonoBehaviour {

        // Use this for initialization
        public void Start () {
            //We get text component of this object and set it to constant free banana reward count.
            gameObject.GetComponent<Text>().text = "+" + Constants.FreeBananaReward;
        }

    }
}
