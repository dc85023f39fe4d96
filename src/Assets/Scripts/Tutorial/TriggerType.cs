/*
 * Kinds of condition that start a waiting tutorial step.
 */
namespace Assets.Scripts.Tutorial
{
    public enum TriggerType
    {
        Duration,
        DurationAndDistance,
        HorizontalDistance,
        HorizontalVerticalDistance,
        DistanceRect,
        Death
    }
}
