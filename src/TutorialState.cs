/// <summary>
/// State of a tutorial entry. Waiting entries watch their trigger; Running ones get their update
/// action each frame until an action sets Success or Failed.
/// </summary>
public enum TutorialState
{
    Waiting,
    Running,
    Success,
    Failed
}
