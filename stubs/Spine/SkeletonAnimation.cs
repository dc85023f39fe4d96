// Stand-in for Spine-Unity's SkeletonAnimation: a skeleton whose AnimationState advances every frame (Time.deltaTime × timeScale) while enabled.
using UnityEngine;

public class SkeletonAnimation : SkeletonRenderer
{
    /// <summary>The track state; exists from construction, so handlers can be added before Awake.</summary>
    public Spine.AnimationState state = new Spine.AnimationState();

    public bool loop;

    public float timeScale = 1f;

    [SerializeField]
    private string _animationName;

    private void Awake()
    {
        if (!string.IsNullOrEmpty(_animationName) && state.GetCurrent(0) == null)
        {
            state.SetAnimation(0, _animationName, loop);
        }
    }

    private void Update()
    {
        state.Update(Time.deltaTime * timeScale);
    }
}
