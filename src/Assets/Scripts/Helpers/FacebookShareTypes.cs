/*
 * Ways of sharing to Facebook: a wall post or an action.
 */
namespace Assets.Scripts.Helpers
{
    public enum FacebookShareTypes
    {
        ShareOnWall,
        ShareAction
    }
}
