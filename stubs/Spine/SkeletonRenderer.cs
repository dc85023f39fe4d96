// Stand-in for Spine-Unity's SkeletonRenderer: the component holding a Spine.Skeleton (drawing nothing).
using UnityEngine;

public class SkeletonRenderer : MonoBehaviour
{
    public Spine.Skeleton skeleton = new Spine.Skeleton();

    public Spine.Skeleton Skeleton
    {
        get { return skeleton; }
    }
}
