/*
 * Switches the skeleton animation off while it is far from the camera along x.
 */
using UnityEngine;

public class SkeletenRendererOptimizer : MonoBehaviour {

    public Transform MainCamera;
    private SkeletonAnimation _skeletonAnimation;


    // Use this for initialization
    void Start () {
        _skeletonAnimation = GetComponent<SkeletonAnimation>();
    }
    
    // Update is called once per frame
    void Update () {
	    var distance = MainCamera.position.x - transform.position.x;

        // Enabled only from 10 units left to 30 units right of the camera; camera x 50 and object
        // x 35 gives 15, so it is off.
        if (distance > 10 || distance < -30) {
            _skeletonAnimation.enabled = false;
        } else {
            _skeletonAnimation.enabled = true;
        }
    }
}
