namespace Assets.Dranolio.PanLog
{
    /// <summary>
    /// The lowest level a PanLog writes, in rising order: Log writes everything, Error only errors.
    /// </summary>
    public enum DebugLevels
    {
        Log,
        Warning,
        Error
    }
}
