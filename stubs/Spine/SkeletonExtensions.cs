// Stand-in for Spine-Unity's SkeletonExtensions: SetColor tints a Spine.Skeleton.
using UnityEngine;

public static class SkeletonExtensions
{
    public static void SetColor(this Spine.Skeleton skeleton, Color color)
    {
        skeleton.r = color.r;
        skeleton.g = color.g;
        skeleton.b = color.b;
        skeleton.a = color.a;
    }

    public static void SetColor(this Spine.Skeleton skeleton, Color32 color)
    {
        skeleton.r = color.r / 255f;
        skeleton.g = color.g / 255f;
        skeleton.b = color.b / 255f;
        skeleton.a = color.a / 255f;
    }
}
