/// <summary>
/// Kind of info for what episode to open after level menu scene load up.
/// </summary>
public enum EpisodeStartInfo : byte
{
    /// <summary>
    /// Members take the values 0 to 4 in this order (Free is OpenNow), so reordering changes them.
    /// </summary>
    OpenLastPlayedLevel,
    OpenFirstLevel,
    OpenMaxReachedLevel,
    OpenSelectedLevel,
    OpenNow,
    // The entrance scene's start: the saved current level opens, as with OpenNow.
    Free = OpenNow
}
