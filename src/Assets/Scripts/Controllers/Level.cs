namespace Assets.Scripts.Controllers
{
    /// <summary>
    /// Global level numbers the game reacts to.
    /// </summary>
    public static class Level
    {
        /// <summary>
        /// Reached by beating the third level, the last of the first tutorial steps; the victory
        /// there asks for push notifications.
        /// </summary>
        public const int WorldFour = 4;
    }
}
