/*
 * Kinds of object placed on the infinite-run map.
 */
namespace Assets.Scripts.InfiniteRun
{
    public enum InfiniteMapObjectType
    {
        Block,
        Background,
        Tunnel,
        Water,
        WaterAnim,
        Enterance
    }
}
