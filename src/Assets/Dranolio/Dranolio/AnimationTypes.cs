namespace Assets.Dranolio.Dranolio
{
    /// <summary>
    /// What an animation does to its target's active state: Open activates it before the
    /// animation, Close deactivates it after; None leaves it as it is.
    /// </summary>
    public enum AnimationTypes
    {
        None,
        Open,
        Close
    }
}
