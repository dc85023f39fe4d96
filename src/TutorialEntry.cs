using System;
using Assets.Scripts.Controllers;
using Assets.Scripts.Tutorial;

/// <summary>
/// One tutorial step: where it applies, the trigger that starts it, the game speed while it runs
/// and the TutorialActions methods it runs. StartAction and UpdateAction name methods taking the
/// entry, FinishAction a method taking whether the step succeeded; an empty name runs nothing.
/// </summary>
[Serializable]
public class TutorialEntry
{
    /// <summary>
    /// The episode and level the step belongs to; None and 0 mean any.
    /// </summary>
    public EpisodeTypes Episode;
    public int Level;

    public Trigger Trigger;

    /// <summary>
    /// Time.timeScale while the step runs.
    /// </summary>
    public float TimeScale = 1f;

    /// <summary>
    /// The step opens the tutorial panel when it starts: the character stands still and touches go
    /// to the step's input handler alone. The panel closes at the first touch, or when the step ends.
    /// </summary>
    public bool OpenPanel;

    public string StartAction;
    public string UpdateAction;
    public string FinishAction;

    [NonSerialized] public Action<TutorialEntry> OnStart;
    [NonSerialized] public Action<TutorialEntry> OnUpdate;
    [NonSerialized] public Action<bool> OnFinish;

    public TutorialState State { get; private set; }

    public void SetState(TutorialState state)
    {
        State = state;
    }
}
