// Stand-in for Spine-Unity's SkeletonAnimator: a skeleton posed by a Mecanim Animator (nothing is posed here).
public class SkeletonAnimator : SkeletonRenderer
{
}
