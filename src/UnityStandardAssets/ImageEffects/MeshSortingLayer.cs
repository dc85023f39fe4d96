/*
 * Sets the attached Renderer's sortingOrder, not its sorting layer, to SortingLayer once in Start;
 * the GameObject needs a Renderer.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class MeshSortingLayer : MonoBehaviour
    {
        public int SortingLayer;

        private void Start()
        {
            transform.GetComponent<Renderer>().sortingOrder = SortingLayer;
        }
    }
}
