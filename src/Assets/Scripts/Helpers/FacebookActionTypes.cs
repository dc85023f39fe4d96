namespace Assets.Scripts.Helpers
{
    /// <summary>
    /// The member name is the Open Graph action that SocialController posts.
    /// </summary>
    public enum FacebookActionTypes
    {
        Finish
    }
}
