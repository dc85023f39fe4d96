using System;
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.Controllers;
using Assets.Scripts.Tutorial;
using UnityEngine;
using UnityEngine.UI;
using CharacterController = Assets.Scripts.Controllers.CharacterController;

/// <summary>
/// The tutorial canvas: the hint fingers and texts that TutorialActions shows, and the engine
/// that runs the tutorial entries. While a level is played, each frame checks the trigger of every
/// waiting entry of the current episode and level. A triggered entry runs its start action, then
/// its update action every frame until an action sets Success or Failed, then its finish action.
/// The trigger gets the character's distance from its start position, the seconds played since
/// the character (re)started and the fails on the level. An entry with OpenPanel opens the tutorial
/// panel while it starts. When the character restarts, a running entry ends as failed and failed
/// entries wait again; a level start sets every entry waiting. A step ended by a restart does not
/// kill the character again (TutorialActions.DoNotCallDie), and a death still pending from a failed
/// step is cancelled.
/// </summary>
public class TutorialUI : MonoBehaviour
{
    private const float TextFadeTime = 0.3f;

    public SkeletonAnimation Tut1Parmak;
    public SkeletonAnimation NewTut1Parmak;
    public SkeletonAnimation Tut5Parmak;

    public RectTransform Tut3BananaParmak;
    public RectTransform Tut4TimeParmak;
    public RectTransform Tut7Parmak;

    public Transform Tut2;
    public Transform Tut5;

    public Text Text1;
    public Text NewTutText1;
    public Text NewTutText2;
    public Text Tut3BananaText;
    public Text Tut4TimeText;
    public Text Tut7Text;
    public Text TutText5;
    public Text TutText5Second;

    public Image Background;

    /// <summary>
    /// The tutorial steps, checked in this order: each one's level, trigger, game speed and the
    /// TutorialActions methods it runs. Distances are from the start position.
    /// </summary>
    public List<TutorialEntry> Entries = new List<TutorialEntry>
    {
        // Level 1: a moment after the start, in slow motion, hold to throw the rope and release.
        new TutorialEntry
        {
            Episode = EpisodeTypes.River, Level = 1, TimeScale = 0.3f,
            Trigger = new Trigger { Type = TriggerType.Duration, Amount1 = 0.5f },
            StartAction = "Tutorial11Start", UpdateAction = "Tutorial11Update", FinishAction = "Tutorial11Finish"
        },
        // Level 1: falling after a jump (10 right of the start and 2 below it), press again.
        new TutorialEntry
        {
            Episode = EpisodeTypes.River, Level = 1, TimeScale = 0.3f,
            Trigger = new Trigger { Type = TriggerType.HorizontalVerticalDistance, Amount1 = 10f, Amount2 = -2f },
            StartAction = "Tutorial12Start", FinishAction = "Tutorial12Finish"
        },
        // Level 2: swing through the tutorial bananas T1 and T2, then release.
        new TutorialEntry
        {
            Episode = EpisodeTypes.River, Level = 2, OpenPanel = true,
            Trigger = new Trigger { Type = TriggerType.Duration, Amount1 = 0f },
            StartAction = "NewTut11Start", UpdateAction = "NewTut11Update", FinishAction = "NewTut11Finish"
        },
        // Level 3: the banana bar, until the first rope.
        new TutorialEntry
        {
            Episode = EpisodeTypes.River, Level = 3,
            Trigger = new Trigger { Type = TriggerType.Duration, Amount1 = 0f },
            StartAction = "Tutorial3BananaStart"
        },
        // Level 4: the time bar, until the first rope.
        new TutorialEntry
        {
            Episode = EpisodeTypes.River, Level = 4,
            Trigger = new Trigger { Type = TriggerType.Duration, Amount1 = 0f },
            StartAction = "Tutorial4TimeStart"
        },
        // Level 5: swing through the tutorial bananas TU and TB, then release.
        new TutorialEntry
        {
            Episode = EpisodeTypes.River, Level = 5, OpenPanel = true,
            Trigger = new Trigger { Type = TriggerType.Duration, Amount1 = 0f },
            StartAction = "NewTut51Start", UpdateAction = "NewTut51Update", FinishAction = "NewTut51Finish"
        },
        // Any level: after three fails, point at a power-up that helps.
        new TutorialEntry
        {
            Trigger = new Trigger { Type = TriggerType.Death, Amount1 = 3f },
            StartAction = "TutorialCheckForEveryLevel"
        }
    };

    private readonly HashSet<TutorialEntry> _started = new HashSet<TutorialEntry>();
    private float _elapsed;
    private bool _timeScaleSet;
    private TutorialEntry _panelEntry;

    private void OnEnable()
    {
        CharacterController.CharacterRestarted += CharacterRestarted;
        LevelController.LevelStarted += LevelStarted;
    }

    private void OnDisable()
    {
        CharacterController.CharacterRestarted -= CharacterRestarted;
        LevelController.LevelStarted -= LevelStarted;
    }

    private void Update()
    {
        // The first touch closes the tutorial panel; the step goes on in play.
        if (_panelEntry != null && QuadaLia.Instance.InputController.TouchStarted)
            ClosePanel();

        var timeScale = 1f;
        if (IsPlaying())
        {
            _elapsed += Time.deltaTime;
            var quadalia = QuadaLia.Instance;
            var level = quadalia.LevelController;
            var character = quadalia.CharacterController;
            var distance = character.transform.position - character.InitialStartPosition;

            foreach (var entry in Entries)
            {
                if ((entry.Episode != EpisodeTypes.None && entry.Episode != level.Episode) ||
                    (entry.Level != 0 && entry.Level != level.CurrentLevel))
                    continue;

                if (entry.State == TutorialState.Waiting)
                {
                    if (entry.Trigger != null && entry.Trigger.Check(distance.x, distance.y, _elapsed, level.FailCount))
                        Begin(entry);
                }
                else if (entry.State == TutorialState.Running && entry.OnUpdate != null)
                {
                    entry.OnUpdate(entry);
                }

                if (entry.State == TutorialState.Running)
                    timeScale = Mathf.Min(timeScale, entry.TimeScale);
            }
        }

        // Steps that an action or an input handler has decided since the last frame finish here.
        foreach (var entry in Entries)
            End(entry);

        // Time runs at the slowest running step's scale, and back at 1 once no step runs.
        if (timeScale != 1f)
        {
            Time.timeScale = timeScale;
            _timeScaleSet = true;
        }
        else if (_timeScaleSet)
        {
            Time.timeScale = 1f;
            _timeScaleSet = false;
        }
    }

    private static bool IsPlaying()
    {
        var quadalia = QuadaLia.Instance;
        if (quadalia == null || quadalia.LevelController == null || quadalia.CharacterController == null)
            return false;
        var panel = quadalia.UiController.CurrentPanel;
        return (panel == Panels.Play || panel == Panels.Tutorial) &&
               quadalia.CharacterController.CurrentState == CharacterController.States.Playing;
    }

    private void Begin(TutorialEntry entry)
    {
        var actions = GetComponent<TutorialActions>();
        if (entry.OnStart == null) entry.OnStart = Method<Action<TutorialEntry>>(actions, entry.StartAction);
        if (entry.OnUpdate == null) entry.OnUpdate = Method<Action<TutorialEntry>>(actions, entry.UpdateAction);
        if (entry.OnFinish == null) entry.OnFinish = Method<Action<bool>>(actions, entry.FinishAction);

        entry.SetState(TutorialState.Running);
        _started.Add(entry);
        if (entry.OnStart != null)
            entry.OnStart(entry);

        if (entry.OpenPanel && entry.State == TutorialState.Running && _panelEntry == null)
        {
            _panelEntry = entry;
            QuadaLia.Instance.UiController.OpenTutorialPanel();
        }
    }

    private void ClosePanel()
    {
        _panelEntry = null;
        QuadaLia.Instance.UiController.CloseTutorialPanel();
    }

    /// <summary>
    /// Runs the finish action once a started entry has left Running; an entry set back to Waiting
    /// ends without it.
    /// </summary>
    private void End(TutorialEntry entry)
    {
        if (entry.State == TutorialState.Running || !_started.Remove(entry))
            return;
        if (entry == _panelEntry)
            ClosePanel();
        if (entry.State != TutorialState.Waiting && entry.OnFinish != null)
            entry.OnFinish(entry.State == TutorialState.Success);
    }

    private static T Method<T>(object target, string name) where T : Delegate
    {
        return string.IsNullOrEmpty(name) ? null : (T)Delegate.CreateDelegate(typeof(T), target, name);
    }

    private void CharacterRestarted()
    {
        StopSteps(false);
    }

    private void LevelStarted(EpisodeTypes episode, int level)
    {
        StopSteps(true);
    }

    /// <summary>A running step ends as failed; failed steps (on a level start, all steps) wait again.</summary>
    private void StopSteps(bool all)
    {
        _elapsed = 0f;
        TutorialActions.DoNotCallDie = true;
        TutorialActions.StopCallingDie();
        foreach (var entry in Entries)
        {
            if (entry.State == TutorialState.Running)
                entry.SetState(TutorialState.Failed);
            End(entry);
            if (all || entry.State == TutorialState.Failed)
                entry.SetState(TutorialState.Waiting);
        }
    }

    public void ShowBackground()
    {
        Background.gameObject.SetActive(true);
    }

    public void HideBackground()
    {
        Background.gameObject.SetActive(false);
    }

    public void ShowTutorialText(Text text, string message)
    {
        text.text = message;
        ShowText(text);
    }

    public void ShowTutorialText(Text text, float positionY)
    {
        SetPositionY(text, positionY);
        ShowText(text);
    }

    public void ShowTutorialText(Text text, string message, float positionY)
    {
        text.text = message;
        SetPositionY(text, positionY);
        ShowText(text);
    }

    /// <summary>
    /// Animated, the text fades out over the duration before it is hidden; otherwise it is hidden
    /// at once. onComplete runs once it is hidden.
    /// </summary>
    public void HideTutorialText(Text text, bool animated, float duration, Action onComplete = null)
    {
        LeanTween.cancel(text.gameObject);
        if (!animated)
        {
            text.gameObject.SetActive(false);
            if (onComplete != null) onComplete();
            return;
        }

        LeanTween.textAlpha(text.rectTransform, 0f, duration).setOnComplete(() =>
        {
            text.gameObject.SetActive(false);
            if (onComplete != null) onComplete();
        });
    }

    /// <summary>
    /// A fade-out still running on the text is dropped, so it cannot hide the text again.
    /// </summary>
    private static void ShowText(Text text)
    {
        LeanTween.cancel(text.gameObject);
        text.gameObject.SetActive(true);
        text.enabled = true;
        LeanTween.textAlpha(text.rectTransform, 1f, TextFadeTime).setFrom(0f);
    }

    private static void SetPositionY(Text text, float positionY)
    {
        var position = text.rectTransform.localPosition;
        position.y = positionY;
        text.rectTransform.localPosition = position;
    }
}
