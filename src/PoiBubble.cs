using UnityEngine;

public class PoiBubble : MonoBehaviour {
	private int deltaTime;
	private float lastTime;

	private SkeletonAnimation _skeletonAnimation;
    // Use this for initialization
    void Start () {
		// Integer Range excludes the max, so the interval is 3 to 9 seconds, fixed per instance.
		deltaTime = Random.Range(3,10);
		_skeletonAnimation = GetComponent<SkeletonAnimation>();
		lastTime = Time.time + deltaTime;
    }

    // Update is called once per frame
    void Update () {
		if(Time.time>lastTime){
			// Plays once on track 0. The next play comes after the same interval.
			_skeletonAnimation.state.SetAnimation(0,"animation",false);
			lastTime = Time.time + deltaTime;
		}
	}
}
