/*
 * Tints the skeleton on this object, on Start when the flag is set or whenever ChangeColor is
 * called.
 */
using UnityEngine;

public class SkeletonColorChanger : MonoBehaviour {
    public Color32 color = Color.white;
    public bool ChangeColorOnStart = true;

	// Use this for initialization
	public void Start () {
        if (ChangeColorOnStart)
            ChangeColor(color);
	}

    public void ChangeColor(Color32 c) {
        var skeletonAnimation = GetComponent<SkeletonAnimation>();

        // Without a SkeletonAnimation here the call does nothing.
        if(skeletonAnimation != null)
            skeletonAnimation.skeleton.SetColor(c);
    }
}
