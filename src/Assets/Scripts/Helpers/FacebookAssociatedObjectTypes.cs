namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// The member name, lower-cased, is the Open Graph object property sent with an action.
    /// </summary>
    public enum FacebookAssociatedObjectTypes
    {
        Level,
        Episode
    }
}
