namespace Assets.Dranolio.Tools
{
    /// <summary>
    /// Placeholder: the game names this type only in a using alias and calls nothing on it.
    /// </summary>
    internal static class Logger
    {
    }
}
