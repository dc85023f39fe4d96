/*
 * Runs a chain of in-game tutorial steps. Each step is a Start, Update and Finish method that
 * takes a TutorialEntry and reports its result through SetState. Interactive steps register a
 * custom input handler with the InputController, which passes pointer events to the
 * CharacterController and decides success or failure. forHold keeps the running entry so the
 * handler and the Update method can report to it. Hint steps run a ping-pong LeanTween on a
 * pointer graphic and remove themselves when the game starts, the level changes or an episode
 * starts. Every step relies on the fields that Start caches.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts;
using Assets.Scripts.Controllers;
using Assets.Scripts.Audio;
using CharacterController = Assets.Scripts.Controllers.CharacterController;


/// <summary>
/// Expects a TutorialUI on the same GameObject, because Start reads it with GetComponent and every
/// step then goes through it.
/// </summary>
public sealed class TutorialActions : MonoBehaviour
{
    /// <summary>
    /// Taken from QuadaLia in Start and read only in PowerUpTutorialStart to check whether a
    /// power-up passes CheckForTrial.
    /// </summary>
    private PowerUpController _powerUpController;
    private Assets.Dranolio.PanLog.PanLog          _log = new Assets.Dranolio.PanLog.PanLog("TutorialActions", Assets.Dranolio.PanLog.DebugLevels.Log);

    //Cache
    private MeshRenderer _tut1ParmakMeshRenderer;
    /// <summary>
    /// Renderer of ui.NewTut1Parmak, not of a Tut2 object; NewTut11Start and Tut2Enabled switch it
    /// on and off.
    /// </summary>
    private MeshRenderer _tut2ParmakMeshRenderer;

    /// <summary>
    /// Image components of the hint pointers, switched by the hint steps and by their panel
    /// handlers.
    /// </summary>
    private Image _tut3ParmakImage;
    private Image _tut4ParmakImage;
    private MeshRenderer _tut5ParmakMeshRenderer;
    private Image _tut7ParmakImage;

    /// <summary>
    /// Sibling TutorialUI that holds every text, pointer and background these steps show or hide.
    /// </summary>
    private TutorialUI ui;

    /// <summary>
    /// Entry of the interactive step now running. Input handlers and Update methods call SetState
    /// on it, and the Finish methods set it to null. UiController_CurrentPanelChangedT1 treats null
    /// as finished and ignores panel changes.
    /// </summary>
    private TutorialEntry forHold;
    /// <summary>
    /// Last pointer position seen by whichever handler is registered. Drag passes pos - prev1, so a
    /// move from (100,200) to (110,195) calls Drag((10,-5)).
    /// </summary>
    private Vector2 prev1;
    /// <summary>
    /// Position of the latest pointer-down, or of a touch recorded while input was blocked.
    /// </summary>
    private Vector2 start1;

    /// <summary>
    /// Caches the UI component, the power-up controller and the pointer renderers and images used
    /// by every step.
    /// </summary>
    void Start()
    {
        ui = GetComponent<TutorialUI>();
        QuadaLia quadalia = QuadaLia.Instance;
        _powerUpController           = quadalia.PowerUpController;
        _tut1ParmakMeshRenderer      = ui.Tut1Parmak.GetComponent<MeshRenderer>();
        _tut2ParmakMeshRenderer      = ui.NewTut1Parmak.GetComponent<MeshRenderer>();
        _tut3ParmakImage             = ui.Tut3BananaParmak.GetComponent<Image>();
        _tut4ParmakImage             = ui.Tut4TimeParmak.GetComponent<Image>();
        _tut5ParmakMeshRenderer      = ui.Tut5Parmak.GetComponent<MeshRenderer>();
        _tut7ParmakImage             = ui.Tut7Parmak.GetComponent<Image>();
    }

    #region State Group1


    #region Tutorial 11
    /// <summary>
    /// Handler for step 11. The first pointer-up releases the character and marks the held entry
    /// Success, so one press and release finishes the step.
    /// </summary>
    void Tutorial11Input(InputController.InputEventType type, Vector2 pos, int pid)
    {
        switch (type)
        {
            case InputController.InputEventType.PointerUp:
                QuadaLia.Instance.CharacterController.Release();
                forHold.SetState(TutorialState.Success);
                break;
            case InputController.InputEventType.Drag:
                QuadaLia.Instance.CharacterController.Drag(pos - prev1);
                break;
            case InputController.InputEventType.PointerDown:
                start1 = pos;
                QuadaLia.Instance.CharacterController.Pressed();
                break;
        }
        // Updated after every event type, including PointerDown, so the first Drag delta is
        // measured from the press point.
        prev1 = pos;
    }

    /// <summary>
    /// Sets the pause-button lock and hides the play canvas again on each call, so other code
    /// cannot bring them back while the step runs.
    /// </summary>
    public void Tutorial11Update(TutorialEntry entry)
    {
        QuadaLia.Instance.InputController.CanPressPauseButton = false;
        QuadaLia.Instance.UiController.PlayCanvas.enabled = false;
    }

    /// <summary>
    /// Skipped with an immediate Success when MaxAchievedLevel is above 1; then nothing is shown
    /// and no handler is registered. With MaxAchievedLevel 1 the step shows.
    /// </summary>
    public void Tutorial11Start(TutorialEntry entry)
    {
        QuadaLia quadalia = QuadaLia.Instance;
        if( quadalia.MaxAchievedLevel > 1)
        {
            entry.SetState(TutorialState.Success);
            return;
        }
        ui.ShowTutorialText(ui.Text1, Loc.Tutorial_1_1);
        // Animation speed is the inverse of the entry's time scale; an entry TimeScale of 0.5
        // gives a timeScale of 2.
        ui.Tut1Parmak.timeScale = 1.0f / entry.TimeScale;

        ui.Tut1Parmak.enabled = true;
        ui.Tut1Parmak.state.SetAnimation(0, "ilerleme2", true);
        _tut1ParmakMeshRenderer.enabled = true;

        ui.Text1.enabled = true;

        quadalia.InputController.CanPressPauseButton = false;
        quadalia.UiController.PlayCanvas.enabled = false;

        quadalia.InputController.RegisterCustomInputHandler(Tutorial11Input);

        // Removed again in Tutorial11Finish, so the panel handler stays live only while step 11 is
        // active.
        quadalia.UiController.CurrentPanelChanged += UiController_CurrentPanelChangedT1;

        forHold = entry;
    }

    /// <summary>
    /// Undoes Tutorial11Start: clears the held entry, unsubscribes from panel changes, hides the
    /// pointer and text, and gives input back to the default handler. The argument is not read.
    /// </summary>
    public void Tutorial11Finish(bool r)
    {
        forHold = null;
        QuadaLia.Instance.UiController.CurrentPanelChanged -= UiController_CurrentPanelChangedT1;
        ui.Tut1Parmak.enabled = false;
        ui.Text1.enabled = false;
        _tut1ParmakMeshRenderer.enabled = false;
        QuadaLia.Instance.InputController.UnregisterCustomInputHandler();
    }
    #endregion


    #region Tutorial 12
    /// <summary>
    /// Handler for step 12. PointerDown also marks Success, so the first touch finishes the step
    /// even before release.
    /// </summary>
    void Tutorial12Input(InputController.InputEventType type, Vector2 pos, int pid)
    {
        switch (type)
        {
            case InputController.InputEventType.PointerUp:
                QuadaLia.Instance.CharacterController.Release();
                forHold.SetState(TutorialState.Success);
                break;

            case InputController.InputEventType.Drag:
                QuadaLia.Instance.CharacterController.Drag(pos - prev1);
                break;

            case InputController.InputEventType.PointerDown:
                start1 = pos;
                QuadaLia.Instance.CharacterController.Pressed();
                forHold.SetState(TutorialState.Success);
                break;
        }
         
        prev1 = pos;
    }


    /// <summary>
    /// True from Tutorial12Start until Tutorial12Finish. The delayed callbacks in Finish check it
    /// so that a restart within the delay keeps the visuals and the entry state.
    /// </summary>
    private bool tutorial12Started;

    public void Tutorial12Start(TutorialEntry entry)
    {
        tutorial12Started = true;
        forHold = entry;
        QuadaLia quadalia = QuadaLia.Instance;

        // forHold is set before this check. A touch already in progress when the step starts
        // counts as Success, as does a MaxAchievedLevel above 1.
        if ( quadalia.MaxAchievedLevel > 1 || quadalia.InputController.TouchStarted)
        { 
            entry.SetState(TutorialState.Success);
            return;
        }
        ui.ShowBackground();

        ui.Tut1Parmak.enabled       = true;
        ui.NewTut1Parmak.enabled    = true;
        _tut1ParmakMeshRenderer.enabled = true;

        ui.ShowTutorialText(ui.Text1, Loc.Tutorial_5_3);
        ui.Tut1Parmak.timeScale = 1.0f / entry.TimeScale;
        // AddAnimation queues the loop 0.1s after the current track entry; Tutorial11Start uses
        // SetAnimation instead, which replaces it.
        ui.Tut1Parmak.state.AddAnimation(0, "ilerleme2", true, 0.1f);
        quadalia.InputController.RegisterCustomInputHandler(Tutorial12Input);
        quadalia.InputController.CanPressPauseButton = false;
        quadalia.UiController.PlayCanvas.enabled = false;
    }

    /// <summary>
    /// Returns at once in the same case that Start skipped with no UI shown. The held entry is
    /// copied to temp before forHold is cleared, so the one-second callback can still reach it.
    /// </summary>
    public void Tutorial12Finish(bool r)
    {
        QuadaLia quadalia = QuadaLia.Instance;
        if (quadalia.MaxAchievedLevel > 1)
            return;
        TutorialEntry temp = forHold;
        forHold = null;
        ui.HideBackground();
        quadalia.InputController.UnregisterCustomInputHandler();
        tutorial12Started = false;
        ui.Tut1Parmak.enabled = false;
        // The text fades over 0.2s. The callback hides the pointer and text only if the step was
        // not restarted during the fade.
        ui.HideTutorialText(ui.Text1, true, 0.2f, () =>
        {
            if (!tutorial12Started)
            {
                _tut1ParmakMeshRenderer.enabled = false;
                ui.Tut1Parmak.enabled = false;
                ui.Text1.enabled = false;
            }
        });
        // Puts the finished entry back into Waiting after 1s, but only if no step has taken
        // forHold since then. Example: Finish at t=0 and Start again at t=0.5 sets
        // tutorial12Started, so the callback at t=1 does nothing.
        quadalia.DoAfterGivenTime(1.0f, () =>
        {
            if (!tutorial12Started && forHold == null && temp != null)
            {
                temp.SetState(TutorialState.Waiting);
            }
        });
    }
    #endregion

    /// <summary>
    /// Keeps the step-11 pointer and text visible only while the Play or Tutorial panel is current;
    /// opening any other panel hides them until the player comes back.
    /// </summary>
    void UiController_CurrentPanelChangedT1(Panels fresh, Panels old)
    {
        if (forHold == null)
            return;
        var active = fresh == Panels.Play || fresh == Panels.Tutorial;
        _tut1ParmakMeshRenderer.enabled = active;
        ui.Tut1Parmak.enabled = active;
        ui.Text1.enabled = active;
    }
    #endregion

    #region State Group2

    #region Tutorial 21

    /// <summary>
    /// Handler for step 21. While the character's input is blocked, events are only recorded:
    /// PointerUp clears pressedWhileLocked, and any other event stores the position and sets it.
    /// After the unblock, the first Drag with that flag set counts as the press instead of a drag.
    /// NewTut11Update also turns a press held through the lock into a press once the block lifts.
    /// </summary>
    void NewTut11Input(InputController.InputEventType type, Vector2 pos, int pid)
    {
        if (QuadaLia.Instance.CharacterController.IsInputBlocked)
        {
            if (type == InputController.InputEventType.PointerUp)
                pressedWhileLocked = false;
            else
            {
                start1 = pos;
                pressedWhileLocked = true;
                prev1 = pos;
            }

            return;
        }

        switch (type)
        {
            // State 1 and its timestamp start the 0.25s minimum that NewTut11Update waits before
            // it shows the second text.
            case InputController.InputEventType.PointerDown:
                start1 = pos;
                QuadaLia.Instance.CharacterController.Pressed();
                tut1State = 1;
                tut1StateStartTime = Time.unscaledTime;
                break;

            case InputController.InputEventType.Drag:
                if (pressedWhileLocked)
                {
                    pressedWhileLocked = false;
                    QuadaLia.Instance.CharacterController.Pressed();
                    tut1State = 1;
                    tut1StateStartTime = Time.unscaledTime;
                }
                else
                    QuadaLia.Instance.CharacterController.Drag(pos - prev1);
                break;

            // A release is ignored if the press was never registered (state 0) or is still waiting
            // on the lock. In state 3 it succeeds at once. Otherwise the release time is stored
            // and Update judges the result 0.2s later.
            case InputController.InputEventType.PointerUp:
                if (pressedWhileLocked || tut1State == 0)
                    return;
                QuadaLia.Instance.CharacterController.Release();
                if (tut1State == 3)
                    forHold.SetState(TutorialState.Success);
                else
                {
                    inputReleaseTime = Time.unscaledTime;
                    InputReleased = true;
                }
                break;
        }

        prev1 = pos;
    }

    /// <summary>
    /// Switches both step-21 texts and the step-21 pointer with its renderer together.
    /// </summary>
    public void Tut2Enabled(bool b)
    {
        ui.NewTutText1.enabled = b;
        ui.NewTutText2.enabled = b;
        ui.NewTut1Parmak.enabled = b;
        _tut2ParmakMeshRenderer.enabled = b;
    }

    /// <summary>
    /// Resets every per-attempt flag. Setting restarted to true stops a hide callback left by the
    /// previous Finish from turning the visuals off again.
    /// </summary>
    public void NewTut11Start(TutorialEntry entry)
    {
        pressedWhileLocked  = false;
        Tutorial1Success    = false;
        tut1State           = 0;
        DoNotCallDie        = false;
        restarted           = true;
        InputReleased       = false;

        // Cancels a death that an earlier failed attempt scheduled 0.1s after its Finish.
        StopCallingDie();

        var level = QuadaLia.Instance.LevelController;



        // Players past level 2 skip the step, and both tutorial bananas are disabled; otherwise
        // both are enabled for the attempt.
        if (QuadaLia.Instance.MaxAchievedLevel > 2)
        {
            entry.SetState(TutorialState.Success);
            level.CurrentLevelData.EnableBananas(new[] { false, false });
            return;
        }

        level.CurrentLevelData.EnableBananas(new[] { true, true });

        ui.NewTut1Parmak.enabled = true;
        _tut2ParmakMeshRenderer.enabled = true;
        // The position is reset on each start because the third stage of NewTut11Update tweens the
        // pointer's x to 100.
        ui.NewTut1Parmak.transform.localPosition = new Vector3(165, -60);
            
        ui.ShowTutorialText(ui.NewTutText1, Loc.Tutorial_2_1);

        // Hides the second text if a previous attempt left it showing.
        if (ui.NewTutText2.gameObject.activeSelf)
            ui.HideTutorialText(ui.NewTutText2, true, 0.3f);
        
        ui.NewTut1Parmak.state.SetAnimation(0, "ilerleme4", true);

        QuadaLia.Instance.InputController.CanPressPauseButton = false;
        QuadaLia.Instance.UiController.PlayCanvas.enabled = false;

        // Static flags that TutorialBananaTaken sets when the bananas named Banana-T1 and
        // Banana-T2 are picked up.
        tutBanana1Taken = false;
        tutBanana2Taken = false;

        QuadaLia.Instance.InputController.RegisterCustomInputHandler(NewTut11Input);
        QuadaLia.Instance.UiController.CurrentPanelChanged += UiController_CurrentPanelChangedNT1;

        forHold = entry;
    }

    /// <summary>
    /// Stage machine: 0 waits for a press, 1 is pressed, 2 shows the second text, 3 means both
    /// bananas are taken. At most one branch runs per call. Example: press at t=0 and release at
    /// t=0.1. At t=0.26 the call moves to state 2 and skips the release check; at t=0.31 the
    /// release check finds 0.21 &gt; 0.2 with no bananas and marks Failed.
    /// </summary>
    public void NewTut11Update(TutorialEntry entry)
    {
        // Touch during locked state: no swing yet, open on unlock
        if (tut1State == 0 && !QuadaLia.Instance.CharacterController.IsInputBlocked && pressedWhileLocked)
        {
            pressedWhileLocked = false;
            QuadaLia.Instance.CharacterController.Pressed();
            tut1State = 1;
            tut1StateStartTime = Time.unscaledTime;
            return;
        }
        // Min display time elapsed: switch text and animation
        else if (tut1State == 1 && Time.unscaledTime - tut1StateStartTime > 0.25f)
        {
            tut1State++;
            ui.HideTutorialText(ui.NewTutText1, true, 0.3f);
            ui.ShowTutorialText(ui.NewTutText2, Loc.Tutorial_2_2);
            ui.NewTut1Parmak.state.SetAnimation(0, "ilerleme3", true);
        }
        //Second Step
        else if (tut1State == 2 && tutBanana2Taken && tutBanana1Taken)
        {
            tut1State++;
            ui.HideTutorialText(ui.NewTutText2, true, 0.3f);
            ui.ShowTutorialText(ui.NewTutText1, Loc.Tutorial_1_2);
            // Slides the pointer to local x 100 over 0.1s; NewTut11Start moves it back to 165.
            LeanTween.moveLocalX(ui.NewTut1Parmak.gameObject, 100, 0.1f);
            ui.NewTut1Parmak.state.SetAnimation(0, "ilerleme2", true);
        }
        // Wait 0.2s after release before declaring failure (swing judgment takes priority)
        else if (InputReleased && Time.unscaledTime - inputReleaseTime > 0.2f)
        {
            // If both bananas arrive within the 0.2s grace after release, the entry still
            // succeeds.
            if (tutBanana2Taken && tutBanana1Taken)
                forHold.SetState(TutorialState.Success);
            else
                forHold.SetState(TutorialState.Failed);
        }
    }

    /// <summary>
    /// Matches pickups by object name; names it does not know are ignored. T1 and T2 only set flags
    /// for step 21. TU and TB also add a banana to the character and mark level bananas 5 and 6
    /// taken, which NewTut51Start reads back.
    /// </summary>
    public static void TutorialBananaTaken(string name)
    {
        if (name == "Banana-T2")
            tutBanana2Taken = true;
        else if (name == "Banana-T1")
            tutBanana1Taken = true;
        else if (name == "Banana-TU")
        {
            tutBananaUTaken = true;
            QuadaLia.Instance.CharacterController.CollectBanana(1, true);
            QuadaLia.Instance.LevelController.TakeBanana(5);
        }
        else if (name == "Banana-TB")
        {
            tutBananaBTaken = true;
            QuadaLia.Instance.CharacterController.CollectBanana(1, true);
            QuadaLia.Instance.LevelController.TakeBanana(6);
        }
    }

    /// <summary>
    /// Stage of step 21, 0 to 3, advanced by NewTut11Input and NewTut11Update.
    /// </summary>
    int tut1State;
    /// <summary>
    /// Static so that the static TutorialBananaTaken can set them.
    /// </summary>
    static bool tutBanana1Taken;
    static bool tutBanana2Taken;

    /// <summary>
    /// Shared by both step handlers; true while a touch made during the input block is waiting to
    /// count as a press.
    /// </summary>
    bool pressedWhileLocked;

    /// <summary>
    /// Set after a failure and while another panel is open, so a repeated failure does not schedule
    /// a second death. Both step Start methods clear it.
    /// </summary>
    public static bool DoNotCallDie;//0.1s after input tutorial fail
    /// <summary>
    /// Set on a release before the last stage; Update then judges success or failure after the
    /// grace period.
    /// </summary>
    bool InputReleased;
    bool Tutorial1Success;
    /// <summary>
    /// True from a step's Start until its Finish; the hide callbacks in the Finish methods check it
    /// before hiding the pointer.
    /// </summary>
    bool restarted;
    /// <summary>
    /// Stored so StopCallingDie can cancel a pending death from NewTut11Finish or NewTut51Finish.
    /// </summary>
    public static Coroutine DieCoroutine;

    /// <summary>
    /// Clears DieCoroutine before killing the character with DeathReason.Tutorial, so
    /// StopCallingDie will not stop a coroutine that has already run.
    /// </summary>
    private void Die()
    {
        DieCoroutine = null;
        QuadaLia.Instance.CharacterController.Die(DeathReason.Tutorial);
    }

    /// <summary>
    /// Does nothing while no death is pending.
    /// </summary>
    public static void StopCallingDie()
    {
        if (DieCoroutine != null)
            QuadaLia.Instance.StopCoroutine(DieCoroutine);
    }

    /// <summary>
    /// On success, marks level bananas 0 and 1 taken, saves the banana data and gives back the
    /// pause button and play canvas. On failure, a death is scheduled 0.1s later only if it is not
    /// suppressed and the character holds at least one banana, and then further deaths are
    /// suppressed. Example: the first failure with BananaCount 2 schedules Die; the next failure
    /// schedules none.
    /// </summary>
    public void NewTut11Finish(bool success)
    {
        var level = QuadaLia.Instance.LevelController;
        Tutorial1Success = success;
        if (success)
        {
            level.TakeBanana(0);
            level.TakeBanana(1);
            level.SetBananaData();
            QuadaLia.Instance.InputController.CanPressPauseButton = true;
            QuadaLia.Instance.UiController.PlayCanvas.enabled = true;
        }
        else
        {
            if (!DoNotCallDie && QuadaLia.Instance.CharacterController.BananaCount > 0)
                DieCoroutine = QuadaLia.Instance.DoAfterGivenTime(0.1f, Die);
            DoNotCallDie = true;
            level.ReleaseBanana(0);
            level.ReleaseBanana(1);
            level.SetBananaData();
        }
            
        // Cleared so the fade callback can hide the visuals, unless NewTut11Start runs again
        // within the 0.1s fade.
        restarted = false;
        forHold = null;

        QuadaLia.Instance.InputController.UnregisterCustomInputHandler();
        QuadaLia.Instance.UiController.CurrentPanelChanged -= UiController_CurrentPanelChangedNT1;
        
        ui.HideTutorialText(ui.NewTutText2, true, 0.1f);
        ui.HideTutorialText(ui.NewTutText1, true, 0.1f, () =>
        {
            // After a failure the step-21 visuals stay enabled; they are hidden only on success.
            if (!restarted && success)
                Tut2Enabled(false);
        });
    }

    /// <summary>
    /// Leaving Play or Tutorial blocks the delayed death and hides the whole Tut2 object; coming
    /// back allows both again.
    /// </summary>
    void UiController_CurrentPanelChangedNT1(Panels fresh, Panels old)
    {
        var active = fresh == Panels.Play || fresh == Panels.Tutorial;
        DoNotCallDie = !active;
        ui.Tut2.gameObject.SetActive(active);
    }
    #endregion

    #region Tutorial 3
    /// <summary>
    /// Players past level 3 skip the hint with Success. Otherwise the entry's state is not changed
    /// here, and the hint stays until one of the teardown events fires.
    /// </summary>
    public void Tutorial3BananaStart(TutorialEntry entry)
    {
        if (QuadaLia.Instance.MaxAchievedLevel > 3)
        { 
            entry.SetState(TutorialState.Success);
            return;
        }

        _tut3ParmakImage.enabled = true;
        // Computed from the screen ratio. For 1080x1920 portrait: 800 × 1.778 × 0.5 − 86 ≈ 625.1.
        ui.ShowTutorialText(ui.Tut3BananaText, (800f * ((float)Screen.height / Screen.width)) * 0.5f - 86f);
        var compUpper = ui.Tut3BananaParmak.localPosition;
        // For the same screen, max ≈ 611.1 and min ≈ 591.1; the pointer moves between them every
        // 0.4s, in a loop, until it is cancelled.
        var max       = (800f * ((float)Screen.height / Screen.width)) * 0.5f - 100f;
        var min       = max - 20f;
        compUpper.y   = max;
        ui.Tut3BananaParmak.localPosition = compUpper;
        moveBananaParmak = LeanTween.moveLocalY(ui.Tut3BananaParmak.gameObject, min, 0.4f).setFrom(max).setLoopPingPong();

        // A game start, level change or episode start each end the hint through OnGameIsStarted_3;
        // panel changes only show or hide it.
        CharacterController.GameIsStarted           += OnGameIsStarted_3;
        QuadaLia.Instance.UiController.CurrentPanelChanged += OnCurrentPanelChanged_3;
        LevelController.LevelChanged                += OnLevelChanged_3;
        QuadaLia.EpisodeStarted                         += Instance_EpisodeStarted_3;
    }

    void OnLevelChanged_3(int arg1, int arg2)
    {
        OnGameIsStarted_3();
    }


    void OnCurrentPanelChanged_3(Panels fresh, Panels old)
    {
        var state = fresh == Panels.Play || fresh == Panels.Tutorial;
        _tut3ParmakImage.enabled     = state;
        ui.Tut3BananaText.enabled    = state;
    }

    /// <summary>
    /// Unsubscribes from all four events first, so a later event cannot cancel the tween a second
    /// time. Then it stops the pointer loop and fades out the text.
    /// </summary>
    void OnGameIsStarted_3()
    {
        QuadaLia.Instance.UiController.CurrentPanelChanged -= OnCurrentPanelChanged_3;
        CharacterController.GameIsStarted           -= OnGameIsStarted_3;
        LevelController.LevelChanged                -= OnLevelChanged_3;
        QuadaLia.EpisodeStarted                         -= Instance_EpisodeStarted_3;
        moveBananaParmak.cancel();
        _tut3ParmakImage.enabled     = false;
        ui.HideTutorialText(ui.Tut3BananaText, false, 0.1f, null);
    }

    void Instance_EpisodeStarted_3(EpisodeTypes episodeTypes)
    {
        OnGameIsStarted_3();
    }
    #endregion


    #region Tutorial 4 time bar
    /// <summary>
    /// Skipped once a later episode or level 5 has been reached. Unlike step 3, the entry is marked
    /// Success at once, while the hint stays on screen until a teardown event fires.
    /// </summary>
    public void Tutorial4TimeStart(TutorialEntry entry)
    {
        if (LevelController.GetMaxAchievedEpisode() > 1 || QuadaLia.Instance.MaxAchievedLevel > 4)
        {
            entry.SetState(TutorialState.Success);
            return;
        }

        _tut4ParmakImage.enabled = true;
        // Loops the pointer between local x −151 and −120 every 0.4s.
        moveTimeParmak = LeanTween.moveLocalX(ui.Tut4TimeParmak.gameObject, -120, 0.4f).setFrom(-151).setLoopPingPong();

        ui.ShowTutorialText(ui.Tut4TimeText, (800 * (Screen.height / (float)Screen.width)) * 0.5f - 80f);

        entry.SetState(TutorialState.Success);
        CharacterController.GameIsStarted           += OnGameIsStarted_4;
        QuadaLia.Instance.UiController.CurrentPanelChanged += OnCurrentPanelChanged_4;
        LevelController.LevelChanged                += OnLevelChanged_4;
        QuadaLia.EpisodeStarted                         += Instance_EpisodeStarted_4;
    }

    void OnLevelChanged_4(int arg1, int arg2)
    {
        OnGameIsStarted_4();
    }

    void OnCurrentPanelChanged_4(Panels fresh, Panels old)
    {
        var state = fresh == Panels.Play || fresh == Panels.Tutorial;
        ui.Tut4TimeText.enabled     = state;
        _tut4ParmakImage.enabled = state;
    }

    /// <summary>
    /// Same teardown as OnGameIsStarted_3, applied to the time-bar hint.
    /// </summary>
    void OnGameIsStarted_4()
    {
        QuadaLia.Instance.UiController.CurrentPanelChanged -= OnCurrentPanelChanged_4;
        CharacterController.GameIsStarted           -= OnGameIsStarted_4;
        LevelController.LevelChanged                -= OnLevelChanged_4;
        QuadaLia.EpisodeStarted                         -= Instance_EpisodeStarted_4;
        moveTimeParmak.cancel();
        ui.HideTutorialText(ui.Tut4TimeText, false, 0.1f, null);
        _tut4ParmakImage.enabled = false;
    }

    void Instance_EpisodeStarted_4(EpisodeTypes episodeTypes)
    {
        OnGameIsStarted_4();
    }


    #endregion
    #endregion

    #region State_Group3

    /// <summary>
    /// Offers the power-up hint only to players whose MaxAchievedLevel is above 6.
    /// </summary>
    public void TutorialCheckForEveryLevel(TutorialEntry entry)
    {
        if (QuadaLia.Instance.MaxAchievedLevel > 6)
            PowerUpTutorialStart(entry);
    }

    /// <summary>
    /// Runs only after at least three fails on the level. Checks the level's power-ups in list
    /// order and shows the first one that passes CheckForTrial and fits the last death: TutanBird
    /// always fits. Example: with [Armor, ExtraTime] and a death by Time, Armor is passed over and
    /// ExtraTime is shown. If none fits, the entry is left unchanged.
    /// </summary>
    public void PowerUpTutorialStart(TutorialEntry entry)
    {
        if (QuadaLia.Instance.LevelController.FailCount < 3)
            return;
        var reason = QuadaLia.Instance.CharacterController.LastDeathReason;

        for (var i = 0; i < QuadaLia.Instance.InputController.PowerUpsInThisLevel.Count; i++)
        {
            var type = QuadaLia.Instance.InputController.PowerUpsInThisLevel[i];
            if (!_powerUpController.CheckForTrial(type))
                continue;
            switch (type)
            {
                case PowerUpTypes.TutanBird:
                    ShowPowerUpTutorial(entry, type);
                    return;
                case PowerUpTypes.ExtraTime:
                    if (reason == DeathReason.Time)
                    {
                        ShowPowerUpTutorial(entry, type);
                        return;
                    }
                    break;
                case PowerUpTypes.Armor:
                    if (reason == DeathReason.Fire)
                    {
                        ShowPowerUpTutorial(entry, type);
                        return;
                    }
                    break;
                case PowerUpTypes.StopSwing:
                    if (reason == DeathReason.Pendulum)
                    {
                        ShowPowerUpTutorial(entry, type);
                        return;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// The text width grows as counter falls: counter 3 gives 300, and counter 1 gives 500. The
    /// pointer is placed over the matching power-up entry, converted into this transform's local
    /// space.
    /// </summary>
    private void ShowPowerUpTutorial(TutorialEntry entry, PowerUpTypes targetPowerUp)
    {
        var puManager = QuadaLia.Instance.PowerUpController;
        int counter, index;
        puManager.GetIndexPowerUpOnLevel(targetPowerUp, out counter, out index);
        var p = puManager.PowerUpEntries.Find(powerUp => powerUp.Type == targetPowerUp);

        _tut7ParmakImage.enabled = true;
        ui.Tut7Text.enabled = true;
        ui.Tut7Text.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (300 + (3 - counter) * 100));
        ui.Tut7Parmak.localPosition = transform.InverseTransformPoint(p.transform.position);
        ui.Tut7Parmak.eulerAngles = new Vector3(0, 0, 270);
        // For 1080x1920 portrait, max ≈ −561.1 and min ≈ −586.1, so the pointer bobs 25 units near
        // the bottom.
        float max = (800 * (Screen.height / (float)Screen.width)) * -0.5f + 150;
        float min = (800 * (Screen.height / (float)Screen.width)) * -0.5f + 125;
        movePowerUpParmak = LeanTween.moveLocalY(ui.Tut7Parmak.gameObject,min , 0.4f).setFrom(max).setLoopPingPong();
        
        entry.SetState(TutorialState.Success);

        // The hint also ends when any power-up is activated.
        CharacterController.GameIsStarted           += PowerUpTutorialEnd;
        QuadaLia.Instance.UiController.CurrentPanelChanged          += OnCurrentPanelChanged_7;
        LevelController.LevelChanged                += OnLevelChanged_7;
        PowerUpController.PowerUpActivated          += OnPowerUpActivated;
        QuadaLia.EpisodeStarted                         += Instance_EpisodeStarted;
    }

    void Instance_EpisodeStarted(EpisodeTypes episodeTypes)
    {
        PowerUpTutorialEnd();
    }

    void OnPowerUpActivated(PowerUpTypes pu)
    {
        PowerUpTutorialEnd();
    }

    void OnLevelChanged_7(int previousLevel, int level)
    {
        PowerUpTutorialEnd();
    }

    void OnCurrentPanelChanged_7(Panels fresh, Panels old)
    {
        var state = fresh == Panels.Play || fresh == Panels.Tutorial;
        _tut7ParmakImage.enabled    = state;
        ui.Tut7Text.enabled         = state;
    }

    /// <summary>
    /// Removes all five subscriptions, stops the pointer loop and hides the power-up hint.
    /// </summary>
    void PowerUpTutorialEnd()
    {
        QuadaLia.Instance.UiController.CurrentPanelChanged -= OnCurrentPanelChanged_7;
        CharacterController.GameIsStarted           -= PowerUpTutorialEnd;
        LevelController.LevelChanged                -= OnLevelChanged_7;
        QuadaLia.EpisodeStarted                         -= Instance_EpisodeStarted;
        PowerUpController.PowerUpActivated -= OnPowerUpActivated;
        movePowerUpParmak.cancel();
        _tut7ParmakImage.enabled    = false;
        ui.Tut7Text.enabled         = false;
    }

    #endregion


    #region Tutorial 21

    /// <summary>
    /// Same flow as NewTut11Input, using tut5State and tut5StateStartTime. It shares
    /// pressedWhileLocked, InputReleased, inputReleaseTime and prev1 with step 21.
    /// </summary>
    void NewTut51Input(InputController.InputEventType type, Vector2 pos, int pid)
    {
        if (QuadaLia.Instance.CharacterController.IsInputBlocked)
        {
            if (type == InputController.InputEventType.PointerUp)
                pressedWhileLocked = false;
            else
            {
                start1 = pos;
                pressedWhileLocked = true;
                prev1 = pos;
            }

            return;
        }

        switch (type)
        {
            case InputController.InputEventType.PointerDown:
                start1 = pos;
                QuadaLia.Instance.CharacterController.Pressed();
                tut5State = 1;
                tut5StateStartTime = Time.unscaledTime;
                break;

            case InputController.InputEventType.Drag:
                if (pressedWhileLocked)
                {
                    pressedWhileLocked = false;
                    QuadaLia.Instance.CharacterController.Pressed();
                    tut5State = 1;
                    tut5StateStartTime = Time.unscaledTime;
                }
                else
                    QuadaLia.Instance.CharacterController.Drag(pos - prev1);
                break;

            case InputController.InputEventType.PointerUp:
                if (pressedWhileLocked || tut5State == 0)
                    return;
                QuadaLia.Instance.CharacterController.Release();
                if (tut5State == 3)
                    forHold.SetState(TutorialState.Success);
                else
                {
                    inputReleaseTime = Time.unscaledTime;
                    InputReleased = true;
                }
                break;
        }
        prev1 = pos;
    }

    /// <summary>
    /// Resets per-attempt flags and cancels a pending death just as NewTut11Start does. The skip
    /// depends on level bananas 5 and 6 rather than on the level number.
    /// </summary>
    public void NewTut51Start(TutorialEntry entry)
    {
        pressedWhileLocked  = false;
        Tutorial5Success    = false;
        tut5State           = 0;
        DoNotCallDie        = false;
        restarted           = true;
        InputReleased       = false;

        // Cancels a death scheduled by the previous failed attempt, as NewTut11Start does.
        StopCallingDie();

        var level = QuadaLia.Instance.LevelController;

        // The flags are seeded from the level, so bananas collected before a restart still count
        // toward this step.
        tutBananaUTaken = level.IsBananaTaken(5);
        tutBananaBTaken = level.IsBananaTaken(6);

        if (tutBananaUTaken && tutBananaBTaken)
        {
            entry.SetState(TutorialState.Success);
            return;
        }

        // Speed is fixed at 1 and the position is reset on every attempt.
        ui.Tut5Parmak.timeScale = 1.0f;
        ui.Tut5Parmak.transform.localPosition = new Vector3(105, -60);

        ui.ShowTutorialText(ui.TutText5, Loc.Tutorial_2_1, 170);

        if (ui.TutText5Second.gameObject.activeSelf)
            ui.HideTutorialText(ui.TutText5Second, true, 0.3f);

        ui.Tut5Parmak.enabled       = true;
        _tut5ParmakMeshRenderer.enabled = true;
        ui.Tut5Parmak.state.SetAnimation(0, "ilerleme4", true);

        QuadaLia.Instance.InputController.CanPressPauseButton = false;
        QuadaLia.Instance.UiController.PlayCanvas.enabled = false;

        QuadaLia.Instance.InputController.RegisterCustomInputHandler(NewTut51Input);
        QuadaLia.Instance.UiController.CurrentPanelChanged += UiController_CurrentPanelChangedNT5;

        forHold = entry;
    }

    int      tut5State;
    bool     Tutorial5Success;

    static bool tutBananaUTaken;
    static bool tutBananaBTaken;

    /// <summary>
    /// Same stage machine as NewTut11Update, using the TU and TB banana flags; the third stage
    /// changes the animation but does not move the pointer.
    /// </summary>
    public void NewTut51Update(TutorialEntry entry)
    {
        // Touch during locked state: no swing yet, open on unlock
        if (tut5State == 0 && !QuadaLia.Instance.CharacterController.IsInputBlocked && pressedWhileLocked)
        {
            pressedWhileLocked = false;
            QuadaLia.Instance.CharacterController.Pressed();
            tut5State = 1;
            tut5StateStartTime = Time.unscaledTime;
            return;
        }
        // Min display time elapsed: switch text and animation
        else if (tut5State == 1 && Time.unscaledTime - tut5StateStartTime > 0.25f)
        {
            tut5State++;
            ui.HideTutorialText(ui.TutText5, true, 0.3f);
            ui.ShowTutorialText(ui.TutText5Second, Loc.Tutorial_5_1, 170);
            ui.Tut5Parmak.state.SetAnimation(0, "ilerleme5", true);
        }
        //Second Step
        else if (tut5State == 2 && tutBananaUTaken && tutBananaBTaken)
        {
            tut5State++;
            ui.HideTutorialText(ui.TutText5Second, true, 0.3f);
            ui.ShowTutorialText(ui.TutText5, Loc.Tutorial_1_2, 170);
            ui.Tut5Parmak.state.SetAnimation(0, "ilerleme2", true);
        }
        // Wait 0.2s after release before declaring failure (swing judgment takes priority)
        else if (InputReleased && Time.unscaledTime - inputReleaseTime > 0.2f)
        {
            if (tutBananaUTaken && tutBananaBTaken)
                forHold.SetState(TutorialState.Success);
            else
                forHold.SetState(TutorialState.Failed);
        }
    }

    /// <summary>
    /// Unlike NewTut11Finish, it changes no level banana data, because TutorialBananaTaken already
    /// called TakeBanana for bananas 5 and 6 on pickup. Death scheduling on failure works the same
    /// way.
    /// </summary>
    public void NewTut51Finish(bool success)
    {
        Tutorial1Success = success;
        if (success)
        {
            QuadaLia.Instance.InputController.CanPressPauseButton = true;
            QuadaLia.Instance.UiController.PlayCanvas.enabled = true;
        }
        else
        {
            if (!DoNotCallDie && QuadaLia.Instance.CharacterController.BananaCount > 0)
            {
                DieCoroutine = QuadaLia.Instance.DoAfterGivenTime(0.1f, Die);
            }
            DoNotCallDie = true;
        }

        restarted = false;

        forHold = null;

        QuadaLia.Instance.InputController.UnregisterCustomInputHandler();
        QuadaLia.Instance.UiController.CurrentPanelChanged -= UiController_CurrentPanelChangedNT5;

        ui.HideTutorialText(ui.TutText5Second, true, 0.1f);
        ui.HideTutorialText(ui.TutText5, true, 0.1f, () =>
        {
            // Only a successful finish hides the step-51 pointer.
            if (!restarted && success)
            {
                ui.Tut5Parmak.enabled = false;
                _tut5ParmakMeshRenderer.enabled = false;
            }
        });
    }

    /// <summary>
    /// Leaving Play or Tutorial blocks the delayed death and deactivates the Tut5 object.
    /// </summary>
    void UiController_CurrentPanelChangedNT5(Panels fresh, Panels old)
    {
        var active = fresh == Panels.Play || fresh == Panels.Tutorial;
        DoNotCallDie = !active;
        ui.Tut5.gameObject.SetActive(active);
    }
    #endregion


    #region HELPERS
    /// <summary>
    /// Handles for the looping tweens, kept so each teardown can cancel its own loop.
    /// </summary>
    LTDescr moveBananaParmak;
    LTDescr moveTimeParmak;
    LTDescr movePowerUpParmak;

    private void HideTutorialsCanvas()
    {
    }

    static Action ok;
    float tut1StateStartTime = -1;//Time.unscaledTime when state 1 begins
    float inputReleaseTime = -1;//Time.unscaledTime when InputReleased = true
    float tut5StateStartTime = -1;//Time.unscaledTime when state 1 begins
    #endregion



}
