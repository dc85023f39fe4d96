/*
 * Runs the game's screen flow and HUD from one Unity component. Panel changes go through the
 * CurrentPanel setter, which records the previous panel, keeps the last panel other than Info in
 * _tempPanel and picks whether the blur snapshot is taken from the game camera or the GUI camera.
 * Pop-ups scale open over that snapshot and, on close, use _tempPanel and the general-information
 * sub-type to choose where to return. Update drives the jump-score fade state machine and maps
 * Escape to a per-panel back action. OnEnable caches the character and level controllers that most
 * methods use, and EpisodeStarted rebinds the camera, blur and level text after each scene load.
 */
using System;
using Assets.Dranolio.Dranolio;
using Assets.Scripts.Common.AnimationExtensions;
using Assets.Scripts.Controllers.Storage;
using Assets.Scripts.Data;
using Assets.Scripts.GeneralInformation;
using Assets.Scripts.Helpers;
using Assets.Scripts.Managers;
using Assets.Scripts.Managers.MainMenu;
using Assets.Scripts.Managers.Wardrobe;
using Assets.Scripts.Models;
using Assets.Scripts.PowerUp;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Assets.Dranolio.PanAdMediation.Models;
using Assets.Dranolio.Dranolio;
using Assets.Dranolio.PanLog;
using Assets.Scripts.Managers;
using Assets.Scripts.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using Logger = Assets.Dranolio.Tools.Logger;

namespace Assets.Scripts.Controllers
{
    public class UIController : MonoBehaviour
    {
        /// <summary>
        /// Screen managers whose Show and Hide calls move the game between panels; they are used
        /// without null checks, so each must be assigned in the inspector.
        /// </summary>
        public LevelSelectManager LevelSelectManager;
        public MainMenuManager MainMenuManager;
        public StoreManager StoreManager;
        public VictoryManager VictoryManager;
        public InfiniteRunVictoryManager InfiniteRunVictoryManager;
        public PauseManager PauseManager;
        public WardrobeManager WardrobeManager;
        public RateUsManager RateUsManager;

        public RawImage FakeBackgroundSprite;

        /// <summary>
        /// MainCamera is replaced in EpisodeStarted by the camera tagged MainCamera in the newly
        /// loaded scene; ShowBlur renders one of these two cameras into a texture to make the
        /// blurred backdrop.
        /// </summary>
        public Camera MainCamera;
        public Camera UICamera;

        /// <summary>
        /// Replaced in EpisodeStarted by the level controller's text for every episode except
        /// InfiniteRun.
        /// </summary>
        public TextMesh LevelText;

        /// <summary>
        /// Each Blur component is enabled only around the single Render call in ShowBlur, so the
        /// blur lands in the snapshot and not on live frames; Blur is fetched again from the new
        /// main camera in EpisodeStarted.
        /// </summary>
        public Blur Blur;
        public Blur BlurOverGui;

        /// <summary>
        /// JumpScoreText and LongJumpText fade in and out together, but only JumpScoreText's tween
        /// callbacks move the jump text state machine.
        /// </summary>
        public Text JumpScoreText;
        public Text BananaCountText;
        public Text LongJumpText;

        public Image TimeBar;
        /// <summary>
        /// Full-screen images that show the blurred snapshot: BlurImage over the game,
        /// BlurImageOverGui over the GUI.
        /// </summary>
        public Image BlurImage;
        public Image BlurImageOverGui;

        /// <summary>
        /// Switched between its "BananaDanger" and "Empty" states by TimeDangerStart and
        /// TimeDangerStop.
        /// </summary>
        public Animator BananaDangerAnimator;

        /// <summary>
        /// PlayCanvas is enabled only between OpenGamePanel and CloseGamePanel; TutorialCanvas is
        /// active only while the current panel is Welcome or Tutorial.
        /// </summary>
        public Canvas PlayCanvas;
        public Canvas TutorialCanvas;

        /// <summary>
        /// StartRecordButton's tint shows the saved record setting; ErrorBackButton is shown for
        /// every pop-up except the not-enough-banana one and is hidden again when a pop-up closes.
        /// </summary>
        public Button StartRecordButton;
        public Button StopRecordButton;
        public Button StartFaceCamButton;
        public Button ErrorBackButton;
        public Button StopFaceCamButton;
        /// <summary>
        /// All music buttons are tinted together so each copy shows the same on/off state.
        /// </summary>
        public Button[] MusicButtons;
        public Button ReplayRecordButton;

        /// <summary>
        /// Each material receives the latest snapshot as its main texture; the render texture it
        /// held before is destroyed in ShowBlur.
        /// </summary>
        public Material BlurMat;
        public Material BlurMatOverGui;

        public UIAudioController UiAudioController;

        public RectTransform NotEnoughBananaStorePanel;
        public RectTransform NotEnoughBananaBackground;

        public RectTransform BananaBar;
        public RectTransform BananaBarPanel;

        public RectTransform RecordingOperationsPanel;
        public RectTransform BananaWarningRectTransform;
        public RectTransform FreeRunRectTransform;

        /// <summary>
        /// Root transforms of the pop-ups that OpenQuadaLiaPopUp scales up from zero and
        /// CloseQuadaLiaPopUp scales back down.
        /// </summary>
        public RectTransform PowerUpPopUpTransform;

        public RectTransform StoreBananaOptionsTransform;

        public RectTransform LoadingRectTransform;

        public RectTransform PowerUpButtons;
        public RectTransform PowerUpHorizontal;

        public RectTransform RectTransformEveryPlay;
        public RectTransform NoAdsRemainingPopup;

        public RectTransform CostumeUnlockedPopup;

        public Button_WelcomeScreen_ConnectToFacebook ButtonConnectToFacebook;
        public Button_FinalCanvas_ShareOnFacebook ButtonShareOnFacebookWall;
        public Button_FinalCanvas_ShareOnFacebook ButtonInfiniteShareOnFacebookWall;

        public Window_PopUp_GeneralInformation WindowPopUpGeneralInformation;

        /// <summary>
        /// Disabled before the infinite-run scene is loaded in ChangeLevel and enabled again in
        /// EpisodeStarted once that episode starts.
        /// </summary>
        public EventSystem CurrentEventSystem;

        /// <summary>
        /// Set by the CurrentPanel setter; OnLevelWasLoaded reads it to learn whether the scene was
        /// entered from level select.
        /// </summary>
        public Panels PreviousPanel;
        private Panels _currentPanel = Panels.Welcome;

        /// <summary>
        /// None while no pop-up is open; ShowPowerups refuses to show the power-up strip while this
        /// is anything else.
        /// </summary>
        private QuadaLiaInformationPopUpTypes _currentQuadaLiaInformationPopUpType;

        /// <summary>
        /// Read 0.3 seconds after a not-enough-banana pop-up closes from the wardrobe, to check
        /// that no other pop-up has opened since.
        /// </summary>
        [HideInInspector]
        public QuadaLiaInformationPopUpTypes PreviousQuadaLiaInformationPopUpType;

        /// <summary>
        /// Set by OpenGeneralInformationPopUp and read by both the open and close paths; reset to
        /// None when the general-information pop-up closes.
        /// </summary>
        [HideInInspector]
        public QuadaliaGeneralInformationSubTypes CurrentQuadaliaGeneralInformationSubType;

        /// <summary>
        /// Mirrors the saved "RecordEnabled" flag; EnableRecord uses it to decide which way to
        /// toggle.
        /// </summary>
        [HideInInspector]
        public bool IsGameCamEnabled = true;

        public bool IsGamePanelOpen;
        public bool IsLevelSelectorInputBlocked;

        /// <summary>
        /// Starts at -1 so the first transformed jump score, which is never negative, replaces it;
        /// only scores seen on the Game panel are kept.
        /// </summary>
        [HideInInspector]
        public float MaxJumpScore = -1;

        private CharacterController _characterController;
        private LevelController _levelController;

        private readonly PanLog _log = new PanLog("UIController", DebugLevels.Log);

        /// <summary>
        /// True until the first EpisodeStarted call finishes; that first episode start decides
        /// between the main-menu blur and entering play.
        /// </summary>
        private bool _firstScene = true;

        /// <summary>
        /// Holds the most recent snapshot texture; ShowBlur makes a new one on every call.
        /// </summary>
        private RenderTexture _garbageTexture;
        /// <summary>
        /// Pink marks an enabled toggle and gray a disabled one, for the record, face-cam and music
        /// buttons.
        /// </summary>
        private readonly Color32 _pinkColor = new Color32(224, 130, 131, 255);
        private readonly Color32 _grayColor = new Color32(202, 202, 202, 255);

        /// <summary>
        /// Kept in a field so the PauseManager.Hide callback in ChangeLevel can read the level
        /// after the pause panel has closed.
        /// </summary>
        private int _targetLevel;
        /// <summary>
        /// Guards TimeDangerStart so the alert animation and audio are not restarted while already
        /// running.
        /// </summary>
        private bool _inTimeDanger;
        private bool _musicEnabled = true;
        /// <summary>
        /// True from the end of a pop-up's open animation until CloseQuadaLiaPopUp starts the
        /// shrink; it gates both closing and the close-then-reopen path.
        /// </summary>
        private bool _popUpActive;
        private bool _faceCamEnabled;
        private bool _replayFailButtonShown;
        /// <summary>
        /// Set while the loading screen is shown so Escape is ignored during loads.
        /// </summary>
        private bool _loadingScreen;
        /// <summary>
        /// Stops OpenRecordingOperationsPopUp from opening the recording options twice; cleared
        /// only when that pop-up closes.
        /// </summary>
        private bool _isRecordingPopUpOpen;

        private JumpScoreTextStates jumpTextState = JumpScoreTextStates.Hidden;

        /// <summary>
        /// Seconds of unscaled time spent in the Waiting state; reset to zero each time StopJump
        /// enters Waiting.
        /// </summary>
        private float elapsedWaitingTime = 0;

        public bool ArePowerupsVisible;
        /// <summary>
        /// Last panel set through CurrentPanel that was not Info, so closing a pop-up can return to
        /// the panel under it.
        /// </summary>
        private Panels _tempPanel = Panels.Welcome;
        private BlurTarget _blurTarget = BlurTarget.Game;

        /// <summary>
        /// Cycle of the jump text: Hidden, then Openning during a 0.2 second fade-in, Visible once
        /// it ends, Waiting after StopJump, Hiding after one second of waiting, then Hidden when
        /// the 0.4 second fade-out ends.
        /// </summary>
        private enum JumpScoreTextStates
        {
            Hidden,
            Openning,
            Visible,
            Waiting,
            Hiding
        }

        [HideInInspector]
        public Panels CurrentPanel
        {
            get { return _currentPanel; }
            // When the panel changes, the old value moves into PreviousPanel. Any panel but Info
            // is remembered in _tempPanel and blurs the game. Info keeps _tempPanel and blurs the
            // GUI, unless the panel under it is Game. For example, Store then Info gives
            // PreviousPanel Store, _tempPanel Store and a GUI blur; Game then Info keeps the game
            // blur.
            set
            {
                if (value != _currentPanel)
                {
                    PreviousPanel = _currentPanel;
                    _currentPanel = value;


                    if (_currentPanel != Panels.Info)
                    {
                        _tempPanel = _currentPanel;
                        _blurTarget = BlurTarget.Game;
                    }
                    else if (_tempPanel != Panels.Game)
                    {
                        _blurTarget = BlurTarget.GUI;
                    }
                    else
                    {
                        _blurTarget = BlurTarget.Game;
                    }
                    
                    // Raised after all fields are updated, so handlers see the new panel, and only
                    // when the value really changed.
                    if (CurrentPanelChanged != null)
                        CurrentPanelChanged(_currentPanel, PreviousPanel);
                }

                _currentPanel = value;
            }
        }

        /// <summary>
        /// Raised by the FirePanel helpers and directly by the open and close methods below, with
        /// the panel that is changing.
        /// </summary>
        public event Action<Panels> PanelOpening;
        public event Action<Panels> PanelOpened;
        public event Action<Panels> PanelClosing;
        public event Action<Panels> PanelClosed;
        public event Action<Panels, Panels> CurrentPanelChanged;

        public QuadaLiaInformationPopUpTypes CurrentQuadaLiaInformationPopUpType
        {
            get { return _currentQuadaLiaInformationPopUpType; }
            // Every set, even to the same value, moves the old type into
            // PreviousQuadaLiaInformationPopUpType; resetting to None after a close therefore
            // leaves the closed type there.
            set
            {
                PreviousQuadaLiaInformationPopUpType = _currentQuadaLiaInformationPopUpType;
                _currentQuadaLiaInformationPopUpType = value;
            }
        }

        public event Action<QuadaLiaInformationPopUpTypes> InformationWindowOpened;
        public event Action<QuadaLiaInformationPopUpTypes> InformationWindowClosed;

        public bool IsLoadingScreenOpen
        {
            // Reads the loading object's activeInHierarchy rather than _loadingScreen, so it is
            // false if a parent of the loading object is inactive.
            get
            {
                return LoadingRectTransform.gameObject.activeInHierarchy;
            }
        }

        private void Awake()
        {
        }

        private void Start()
        {
            
            // The play canvas stays off until OpenGamePanel enables it; the record settings are
            // applied before the panel-changed handler is subscribed.
            PlayCanvas.enabled = false;
            StartFaceCamButton.interactable = false;
            SetRecordStartUpSettings();

            CurrentPanelChanged += OnCurrentPanelChanged;

            // Players past level 3 start on the main menu; EpisodeStarted then blurs the game
            // behind it.
            if (QuadaLia.Instance.MaxAchievedLevel > 3)
            {
                MainMenuManager.Show();
            }
            // Creates the free-run score at zero on first launch so LoadInfinite can treat a zero
            // score as the first visit to free run.
            if (!ObscuredPrefs.HasKey("FreeRunScore"))
                ObscuredPrefs.SetInt("FreeRunScore",0);
        }

        private void OnCurrentPanelChanged(Panels fresh, Panels old)
        {
            TutorialCanvas.gameObject.SetActive(fresh == Panels.Welcome || fresh == Panels.Tutorial);
        }

        /// <summary>
        /// Only the Waiting state needs per-frame work; the other states move through tween
        /// callbacks and StartJump or StopJump.
        /// </summary>
        public void Update()
        {
            switch (jumpTextState)
            {
                case JumpScoreTextStates.Hidden:
                    break;
                case JumpScoreTextStates.Openning:
                    break;
                case JumpScoreTextStates.Visible:
                    break;
                case JumpScoreTextStates.Waiting:
                    // Unscaled time keeps the countdown running even when Time.timeScale is zero,
                    // but it only advances on the Game panel; the one-second check sits outside
                    // that test.
                    if (CurrentPanel == Panels.Game)
                    {
                        elapsedWaitingTime += Time.unscaledDeltaTime;
                    }

                    if (elapsedWaitingTime >= 1)
                    {
                        HideJumpScore();
                    }

                    break;
                case JumpScoreTextStates.Hiding:
                    break;
            }

            // Escape works as a back button: it quits from Welcome, toggles pause, leaves victory
            // or the store for the main menu, and closes the open pop-up.
            if (Input.GetKeyDown(KeyCode.Escape) && !_loadingScreen)
            {
                switch (CurrentPanel)
                {
                    case Panels.Welcome:
                        Application.Quit();
                        break;
                    case Panels.Pause:
                        PauseManager.Hide(null);
                        break;
                    case Panels.Game:
                        PauseManager.Show();
                        break;
                    case Panels.Victory:
                        VictoryManager.Hide();
                        MainMenuManager.Show();
                        break;
                    case Panels.Store:
                        StoreManager.OnMainMenuClicked();
                        break;
                    case Panels.Info:
                        // The power-up pop-up goes straight back to the game panel when it closes;
                        // every other pop-up is closed through its current type.
                        if (CurrentQuadaLiaInformationPopUpType == QuadaLiaInformationPopUpTypes.PowerUpPopUp)
                        {
                            QuadaLia.Instance.UiController.CloseQuadaLiaPopUp(QuadaLiaInformationPopUpTypes.PowerUpPopUp, () =>
                            {
                                QuadaLia.Instance.UiController.OpenGamePanel();
                            });
                        }
                        else
                        {
                            CloseCurrentQuadaLiaPopUp();
                        }
                        break;
                }
            }
        }

        private void OnEnable()
        {
            // These references are cached here, before Start runs, and most methods below use them
            // without checking for null.
            _characterController = QuadaLia.Instance.CharacterController;
            _levelController = QuadaLia.Instance.LevelController;

            // Both events are reached through their types, so they are static; unsubscribing in
            // OnDisable keeps them from calling into a disabled or destroyed instance.
            CharacterController.GameIsStarted += GameIsStarted;
            QuadaLia.EpisodeStarted += EpisodeStarted;
        }

        private void OnDisable()
        {
            CharacterController.GameIsStarted -= GameIsStarted;
            QuadaLia.EpisodeStarted -= EpisodeStarted;
        }

        /// <summary>
        /// Unity message after a scene load; when the load came from level select, the selector is
        /// hidden and the game blur is removed at once rather than after the next fixed update.
        /// </summary>
        private void OnLevelWasLoaded(int level)
        {
            if (PreviousPanel == Panels.LevelSelect)
            {
                LevelSelectManager.Hide();
                HideBackgroundBlocker(PopupTarget.OverGame, true);
            }
        }

        public void FirePanelOpening(Panels targetPanel)
        {
            if (PanelOpening != null)
                PanelOpening(targetPanel);
        }

        /// <summary>
        /// The current panel is set before PanelOpened is raised so handlers already see the new
        /// panel.
        /// </summary>
        public void FirePanelOpened(Panels targetPanel)
        {
            CurrentPanel = targetPanel;

            if (PanelOpened != null)
                PanelOpened(targetPanel);
        }

        public void FirePanelClosing(Panels targetPanel)
        {
            if (PanelClosing != null)
                PanelClosing(targetPanel);
        }

        public void FirePanelClosed(Panels targetPanel)
        {
            if (PanelClosed != null)
                PanelClosed(targetPanel);
        }

        public void SetRecordStartUpSettings()
        {
            // On later launches a false "RecordEnabled" greys the record button, and a saved
            // face-cam choice waits for the Welcome panel to open. On the first launch recording
            // is switched on and saved, except on Android where DisableRecord turns it off again.
            if (ObscuredPrefs.GetBool("FirstOpen"))
            {
                if (ObscuredPrefs.GetBool("RecordEnabled"))
                {
                    if (ObscuredPrefs.GetBool("FaceCamEnabled"))
                    {
                        Debug.Log("Set event here");
                        
                        //a method that checks if you are at maincanvas and if you are, enables the facecam when the time comes
                        PanelOpened += EnableFaceCamAtStartUp;
                    }
                }
                else
                {
                    DisableRecord();
                }
            }
            else
            {
                ObscuredPrefs.SetBool("FirstOpen", true);
                ObscuredPrefs.SetBool("RecordEnabled", true);

                if (Application.platform == RuntimePlatform.Android)
                    DisableRecord();
            }
        }

        /// <summary>
        /// One-shot handler: it removes itself the first time the Welcome panel opens, so the face
        /// cam is enabled at most once per launch.
        /// </summary>
        private void EnableFaceCamAtStartUp(Panels p)
        {
            Debug.Log("EventRun Here");
            if (p == Panels.Welcome)
            {
                PanelOpened -= EnableFaceCamAtStartUp;
                EnableFaceCam();
            }
        }

        /// <summary>
        /// Raises the panel events directly. CloseGamePanel runs between PanelOpening and
        /// PanelOpened, so listeners see Game close while the tutorial is opening.
        /// </summary>
        public void OpenTutorialPanel()
        {
            if (PanelOpening != null)
                PanelOpening(Panels.Tutorial);
            UiAudioController.PlayMenuAudioClip();
            UiAudioController.PlayWizardAudio();
            CurrentPanel = Panels.Tutorial;
            // The character is frozen and input is blocked for as long as the tutorial stays up;
            // CloseTutorialPanel undoes both.
            _characterController.Freeze();
            _characterController.IsInputBlocked = true;

            CloseGamePanel();

            if (PanelOpened != null)
                PanelOpened(Panels.Tutorial);
        }

        public void CloseTutorialPanel()
        {
            if (PanelClosing != null)
                PanelClosing(Panels.Tutorial);
            Debug.LogError("CloseTutorialPanel StopMenuAudioClip");
            UiAudioController.StopMenuAudioClip();
            // Removes the game blur after the next fixed update; OpenGamePanel then makes Game the
            // current panel.
            HideBackgroundBlocker(PopupTarget.OverGame);

            _characterController.Defreeze();
            _characterController.IsInputBlocked = false;

            OpenGamePanel();
            if (PanelClosed != null)
                PanelClosed(Panels.Tutorial);
        }

        public void OpenGamePanel()
        {
            // The blur is cleared before the early return, so calling this while already on the
            // Game panel still removes a leftover backdrop.
            HideBackgroundBlocker();
            if (CurrentPanel == Panels.Game) return;
            if (PanelOpening != null)
                PanelOpening(Panels.Game);
            CurrentPanel = Panels.Game;
            PlayCanvas.enabled = true;

            // Power-ups and the replay button appear only before play starts, when no power-up has
            // been used, outside the infinite run, and once MaxAchievedLevel is above 5.
            if (!_characterController.IsPowerupUsed() && !_characterController.IsGameStarted() &&
                !_characterController.InfiniteRunMode && QuadaLia.Instance.MaxAchievedLevel > 5)
            {
                ShowPowerups();
                ShowReplayFailButton();
            }

            if (PanelOpened != null)
                PanelOpened(Panels.Game);
        }

        /// <summary>
        /// Does not change CurrentPanel; callers that close the game canvas set the next panel
        /// themselves.
        /// </summary>
        public void CloseGamePanel()
        {
            if (PanelClosing != null)
                PanelClosing(Panels.Game);

            PlayCanvas.enabled = false;
            if (PanelClosed != null)
                PanelClosed(Panels.Game);
        }

        public void ShowBananaBar()
        {
            // Players below level 3 never see the bar; otherwise the panel slides to local x 165
            // over half a second.
            if (QuadaLia.Instance.MaxAchievedLevel < 3) return;
            BananaBar.gameObject.SetActive(true);
            LeanTween.moveLocalX(BananaBarPanel.gameObject, 165, 0.5f).setEase(LeanTweenType.easeOutExpo);
        }

        public void HideBananaBar()
        {
            // Slides the panel back to local x -50 and deactivates the bar only when the slide
            // completes.
            LeanTween.moveLocalX(BananaBarPanel.gameObject, -50, 0.5f)
                .setEase(LeanTweenType.easeOutExpo).setOnComplete(() =>
                {
                    BananaBar.gameObject.SetActive(false);
                });
        }

        /// <summary>
        /// The snapshot is taken either now or after the next fixed update; either way the target
        /// is whatever _blurTarget holds when ShowBlur runs.
        /// </summary>
        public void ShowBackgroundBlocker(bool now = false)
        {
            if (now)
            {
                ShowBlur();
            }
            else
            {
                QuadaLia.Instance.DoAfterFixedUpdate(() =>
                {
                    ShowBlur();
                });
            }
        }

        /// <summary>
        /// Takes its target as a parameter instead of reading _blurTarget. OverGui turns layer 10
        /// back on for the UI camera; OverGame re-enables the main camera. The deferred branch does
        /// the same work after the next fixed update.
        /// </summary>
        public void HideBackgroundBlocker(PopupTarget target = PopupTarget.OverGame, bool now = false)
        {
            if (now)
            {
                switch (target)
                {
                    case PopupTarget.OverGui:
                        BlurImageOverGui.gameObject.SetActive(false);
                        UICamera.LayerCullingShow(10);
                        break;
                    case PopupTarget.OverGame:
                        MainCamera.enabled = true;
                        BlurImage.gameObject.SetActive(false);
                        break;
                }
            }
            else
            {
                QuadaLia.Instance.DoAfterFixedUpdate(() =>
                {
                switch (target)
                {
                    case PopupTarget.OverGui:
                        BlurImageOverGui.gameObject.SetActive(false);
                        UICamera.LayerCullingShow(10);
                        break;
                    case PopupTarget.OverGame:
                        MainCamera.enabled = true;
                        BlurImage.gameObject.SetActive(false);
                        break;
                }
            });
        }
        }

        private void ShowBlur()
        {
            // The snapshot is taken at half the screen size in each direction, so a 1920x1080
            // screen gives a 960x540 render texture with a 24-bit depth buffer. A new texture is
            // made on every call; the one it replaces on the target's material is destroyed.
            var textureWidth = Mathf.RoundToInt(Screen.width/2f);
            var textureHeight = Mathf.RoundToInt(Screen.height/2f);
            _garbageTexture = new RenderTexture(textureWidth, textureHeight, 24);
            Camera targetCamera;
            Blur targetBlur;
            Material targetBlurMaterial;
            Image targetImage;
            switch (_blurTarget)
            {
                case BlurTarget.GUI:
                    targetCamera = UICamera;
                    targetBlur = BlurOverGui;
                    targetBlurMaterial = BlurMatOverGui;
                    targetImage = BlurImageOverGui;
                    // The banana bar is hidden while a GUI snapshot is taken; for the game target
                    // it is turned on again after the snapshot.
                    BananaBar.gameObject.SetActive(false);
                    break;
                case BlurTarget.Game:
                    targetCamera = MainCamera;
                    targetBlur = Blur;
                    targetBlurMaterial = BlurMat;
                    targetImage = BlurImage;
                    break;
                default:
                    targetCamera = UICamera;
                    targetBlur = BlurOverGui;
                    targetBlurMaterial = BlurMatOverGui;
                    targetImage = BlurImageOverGui;
                    break;
            }

            // The camera renders one frame into the new texture with its blur enabled, so the blur
            // is baked into the snapshot.
            targetBlur.enabled = true;
            targetCamera.targetTexture = _garbageTexture;
            targetCamera.Render();
            // The game camera is then switched off so the frozen image stands in for live
            // rendering; the UI camera instead stops drawing layer 10, which HideBackgroundBlocker
            // turns back on.
            if (_blurTarget == BlurTarget.Game)
            {
                targetCamera.enabled = false;
            }
            else
            {
                targetCamera.LayerCullingHide(10);
            }
            // Clearing the target texture sends the camera's later frames to the screen again.
            targetCamera.targetTexture = null;
            targetBlur.enabled = false;

            // Only a previous render texture is destroyed, so a plain texture set on the material
            // in the editor is left alone.
            if (targetBlurMaterial.mainTexture is RenderTexture) Destroy(targetBlurMaterial.mainTexture);
            targetBlurMaterial.mainTexture = _garbageTexture;
            targetImage.gameObject.SetActive(true);

            if (_blurTarget == BlurTarget.Game)
                BananaBar.gameObject.SetActive(true);
        }

        /// <summary>
        /// Play has started, so the power-up strip and replay button are taken away.
        /// </summary>
        private void GameIsStarted()
        {
            HidePowerups();
            HideReplayFailButton();
        }

        public void SetLevelNumberText(int level)
        {
            LevelText.text = level.ToString();
        }

        public void ShowRewardedVideoFromStore()
        {
            // Each of these calls requests one ad of the given type for its own zone from the
            // shared ad controller.
            QuadaLia.Instance.AdController.ShowAdvertisement(AdTypes.RewardedVideo, AdProviderSettings.ZoneRvStore);
        }

        public void ShowRewardedVideoFromNoMoreBananas()
        {
            QuadaLia.Instance.AdController.ShowAdvertisement(AdTypes.RewardedVideo, AdProviderSettings.ZoneRvZeroBananas);
        }

        public void ShowRewardedVideoFromPowerup()
        {
            QuadaLia.Instance.AdController.ShowAdvertisement(AdTypes.RewardedVideo, AdProviderSettings.ZoneRvNotEnoughBananas);
        }

        public void ShowInstertitialFromFreeRun()
        {
            QuadaLia.Instance.AdController.ShowAdvertisement(AdTypes.Interstitial, AdProviderSettings.ZoneInsFreeRun);
        }

        public void PlayRecord()
        {
            UiAudioController.PlayButtonAudio();
        }

        public void GoToInfinite()
        {
            // The loading screen is shown first and the scene load is deferred until after the
            // next fixed update.
            ShowLoadingScreen();
            QuadaLia.Instance.DoAfterFixedUpdate(LoadInfinite);
        }

        public void LoadInfinite()
        {
            Application.LoadLevel("Infinite");

            // The current panel is read after the load call to decide what to tidy up: level
            // select passes the welcome screen and pause is hidden.
            if (CurrentPanel == Panels.LevelSelect)
            {
                _characterController.PassWelcomeScreen();
            }
            else if (CurrentPanel == Panels.Pause)
            {
                PauseManager.Hide();
            }

            HidePowerups();
            HideReplayFailButton();

            UiAudioController.StopMenuAudioClip();
            UiAudioController.PlayButtonAudio();
            
            // After the next fixed update the loading screen closes, and a free-run score of zero,
            // as set on first launch, opens the free-run pop-up.
            QuadaLia.Instance.DoAfterFixedUpdate(() =>
            {
                CloseLoadingScreen();
                if (ObscuredPrefs.GetInt("FreeRunScore") == 0)
                {
                    _log.Warning("First time in free run");
                    OpenQuadaLiaPopUp(QuadaLiaInformationPopUpTypes.FreeRunPopUp);    
                }
            }); 
        }

        public void PauseButtonPressed()
        {
            // Opens the pause panel, plays the button sound and pauses the effect audios.
            PauseManager.Show();

            UiAudioController.PlayButtonAudio();
            UiAudioController.PauseEfectAudios();
        }

        public void SetTimeBarFillAmount(float fillAmount)
        {
            TimeBar.fillAmount = fillAmount;
        }

        public void Test()
        {
        }

        /// <summary>
        /// Saves the record setting as off, greys the button, turns the face cam off, hides the
        /// stop button and clears IsGameCamEnabled.
        /// </summary>
        public void DisableRecord()
        {
            ObscuredPrefs.SetBool("RecordEnabled", false);
            StartRecordButton.GetComponent<Image>().color = _grayColor;
            DisableFaceCam();

            StopRecordButton.gameObject.SetActive(false);

            IsGameCamEnabled = false;
        }

        public void EnableRecord()
        {
            // Works as a toggle: from disabled it saves and shows recording as on; from enabled it
            // calls DisableRecord. Two presses starting from enabled end enabled again.
            if (!IsGameCamEnabled)
            {
                ObscuredPrefs.SetBool("RecordEnabled", true);

                StartRecordButton.GetComponent<Image>().color = _pinkColor;

                IsGameCamEnabled = true;
            }
            else
            {
                DisableRecord();
            }
        }

        public void OpenRecordingOperationsPopUp()
        {
            if (_isRecordingPopUpOpen)
            {
                return;
            }

            // The flag is set before the pop-up opens and is cleared only in the RecordingOptions
            // branch of CloseQuadaLiaPopUp.
            _isRecordingPopUpOpen = true;
            OpenQuadaLiaPopUp(QuadaLiaInformationPopUpTypes.RecordingOptionsPopUp);
        }

        public void EnableFaceCam()
        {
        }

        public void DisableFaceCam()
        {
            // Saves the face cam as off and greys its button.
            ObscuredPrefs.SetBool("FaceCamEnabled", false);
            StartFaceCamButton.GetComponent<Image>().color = _grayColor;
            _faceCamEnabled = false;
        }

        public void OpenStore()
        {
            // Blocks input and makes the character not mortal before showing the store.
            _characterController.IsInputBlocked = true;
            _characterController.IsMortal = false;
            StoreManager.Show();
        }

        public void OpenStoreFromNotEnoughBananas()
        {
            _characterController.IsInputBlocked = true;
            _characterController.IsMortal = false;
            // Setting Store while the pop-up is up makes Store the panel under it, with a game
            // blur. The close below then takes neither its Game nor Wardrobe branch, and the store
            // opens 0.15 seconds after the shrink ends.
            CurrentPanel = Panels.Store;
            ShowBackgroundBlocker();

            CloseQuadaLiaPopUp(QuadaLiaInformationPopUpTypes.NotEnoughBananaPopUp, () =>
            {
                QuadaLia.Instance.DoAfterGivenTime(0.15f, () =>
                {
                    StoreManager.Show();
                });
            });
        }

        public void SetBananaCountText(int bananaCount, bool withAnim, int delta = 0, float delay = 0f)
        {
            // Without animation the count is set at once. Above a delta of 2 only the last two
            // steps are shown: 53 with delta 5 shows 51, then 52 after a 0.3 second pop, then 53
            // with a 1.5 second pop. A delta of 1 or 2 shows the final count with a single pop.
            if (withAnim)
            {
                if (delta > 2)
                {
                    BananaCountText.text = (bananaCount - 2).ToString();
                    PanAnimation.Scale(BananaCountText.gameObject, Vector3.zero, Vector3.one * 0.5f,
                        0.3f, LeanTweenType.easeOutExpo, executeAfter: () =>
                        {
                            BananaCountText.text = (bananaCount - 1).ToString();
                            PanAnimation.Scale(BananaCountText.gameObject, Vector3.zero, Vector3.one * 0.5f,
                                0.3f, LeanTweenType.easeOutExpo, executeAfter: () =>
                                {
                                    BananaCountText.text = (bananaCount).ToString();
                                    PanAnimation.Scale(BananaCountText.gameObject, Vector3.zero, Vector3.one * 0.5f,
                                        1.5f, LeanTweenType.easeOutExpo);
                                });
                        });
                }
                else if (delta > 0)
                {
                    BananaCountText.text = (bananaCount).ToString();
                    PanAnimation.Scale(BananaCountText.gameObject, Vector3.zero, Vector3.one * 0.5f,
                        1.5f, LeanTweenType.easeOutExpo);
                }
                else
                {
                    
                    // For a zero or negative delta the text changes only after the given delay,
                    // while the scale animation starts from full size after that same delay.
                    QuadaLia.Instance.DoAfterGivenTime(delay, () =>
                    {
                        BananaCountText.text = (bananaCount).ToString();
                    });
                    PanAnimation.Scale(BananaCountText.gameObject, Vector3.one, Vector3.one * 0.5f,
                        1.5f, LeanTweenType.easeOutExpo, delay);
                }
            }
            else
            {
                BananaCountText.text = (bananaCount).ToString();
            }
        }

        public void StoreItemPressedFake()
        {
            // Adds 50 bananas through the character controller, then hides the store.
            _characterController.CollectBanana(50, true);
            StoreManager.Hide(null);
        }

        public void TimeDangerStart()
        {
            if (_inTimeDanger) return;
            _inTimeDanger = true;
            // Restarts the alert from its first frame; layer -1 lets the Animator find the state
            // by name on any layer.
            BananaDangerAnimator.Play("BananaDanger", -1, 0);
            UiAudioController.PlayTimeAlertAudio();
        }

        public void TimeDangerStop()
        {
            // Clears the guard without checking it, so stopping is always allowed and the next
            // start plays again.
            _inTimeDanger = false;
            BananaDangerAnimator.Play("Empty");

            UiAudioController.StopTimeAlertAudio();
        }

        public void ChangeScene()
        {
            // Loads the scene with build index 1.
            Application.LoadLevel(1);
        }

        public void MusicButtonPressed()
        {
            // Mutes or unmutes all audio through AudioListener.volume and tints every music button
            // to match; the choice is not saved to ObscuredPrefs here.
            if (_musicEnabled)
            {
                _musicEnabled = false;
                AudioListener.volume = 0;

                foreach (var button in MusicButtons)
                {
                    button.GetComponent<Image>().color = _grayColor;
                }
            }
            else
            {
                AudioListener.volume = 1;

                _musicEnabled = true;

                foreach (var button in MusicButtons)
                {
                    button.GetComponent<Image>().color = _pinkColor;
                }
            }
        }

        public void OpenGeneralInformationPopUp(string title, string description,
                                                QuadaliaGeneralInformationSubTypes quadaliaGeneralInformationSubType = QuadaliaGeneralInformationSubTypes.None,
                                                Action actionToInvoke = null)
        {
            // The sub-type is stored before opening so the open path can pick its sound and the
            // close path can choose where to go back.
            CurrentQuadaliaGeneralInformationSubType = quadaliaGeneralInformationSubType;
            WindowPopUpGeneralInformation.ArrangeGeneralInformationVariables(title, description, quadaliaGeneralInformationSubType);
            OpenQuadaLiaPopUp(QuadaLiaInformationPopUpTypes.GeneralInformationPopUp, actionToInvoke);
        }

        public void OpenQuadaLiaPopUp(QuadaLiaInformationPopUpTypes quadaLiaInformationPopUpType, Action actionToInvoke = null,
                                  bool backgroundNow = false)
        {
            // If a pop-up is already open it closes first, and this call repeats from the close
            // callback once the shrink ends.
            if (_popUpActive)
            {
                CloseCurrentQuadaLiaPopUp(() =>
                {
                    OpenQuadaLiaPopUp(quadaLiaInformationPopUpType, actionToInvoke);
                });
                return;
            }

            // Setting Info lets the CurrentPanel setter pick the blur target from the panel
            // underneath before the backdrop is shown.
            CurrentPanel = Panels.Info;
            CurrentQuadaLiaInformationPopUpType = quadaLiaInformationPopUpType;

            RectTransform targetTransform = null;
            ErrorBackButton.gameObject.SetActive(true);

            switch (quadaLiaInformationPopUpType)
            {
                case QuadaLiaInformationPopUpTypes.NotEnoughBananaPopUp:
                    targetTransform = BananaWarningRectTransform;
                    NotEnoughBananaStorePanel.gameObject.SetActive(true);
                    NotEnoughBananaBackground.sizeDelta = new Vector2(727, 673);
                    ErrorBackButton.gameObject.SetActive(false);
                    UiAudioController.PlayZeroBananaAudio();
                    QuadaLia.Instance.AdController.Initialize();
                    break;
                case QuadaLiaInformationPopUpTypes.GeneralInformationPopUp:
                    targetTransform = WindowPopUpGeneralInformation.RectTransformGeneralInformation;
                    if (CurrentQuadaliaGeneralInformationSubType == QuadaliaGeneralInformationSubTypes.NotEnoughBananas)
                    {
                        UiAudioController.PlayZeroBananaAudio();
                    }

                    break;
                case QuadaLiaInformationPopUpTypes.RecordingOptionsPopUp:
                    // The recording options always blur the GUI, replacing the setter's choice.
                    _blurTarget = BlurTarget.GUI;
                    UiAudioController.PlayPopUpOpenAudio();
                    targetTransform = RecordingOperationsPanel;
                    break;
                case QuadaLiaInformationPopUpTypes.PowerUpPopUp:
                    UiAudioController.PlayPopUpOpenAudio();
                    targetTransform = PowerUpPopUpTransform;
                    break;
                case QuadaLiaInformationPopUpTypes.FreeRunPopUp:
                    UiAudioController.PlayPopUpOpenAudio();
                    targetTransform = FreeRunRectTransform;
                    break;
                case QuadaLiaInformationPopUpTypes.StoreBananaOptionsPopUp:
                    UiAudioController.PlayPopUpOpenAudio();
                    targetTransform = StoreBananaOptionsTransform;
                    break;

                case QuadaLiaInformationPopUpTypes.NoAdsRemainingPopup:
                   
                    UiAudioController.PlayPopUpOpenAudio();
                  targetTransform = NoAdsRemainingPopup;
                    break;
                case QuadaLiaInformationPopUpTypes.CostumeUnlockedPopup:
                    UiAudioController.PlayPopUpOpenAudio();
                    targetTransform = CostumeUnlockedPopup;
                    break;
            }

            // The backdrop is shown even for a type with no transform; in that case the method
            // returns with no animation and _popUpActive stays false.
            ShowBackgroundBlocker(backgroundNow);

            if (targetTransform == null) return;

            if (InformationWindowOpened != null)
                InformationWindowOpened(quadaLiaInformationPopUpType);

            // The game canvas closes while the pop-up grows from zero to full size over 0.6
            // seconds; _popUpActive turns true only when that ends, so a close during the opening
            // returns early.
            CloseGamePanel();
            PanAnimation.Scale(targetTransform.gameObject, Vector3.zero, Vector3.one, 0.6f,
                LeanTweenType.easeOutBack, executeType: AnimationTypes.Open, executeAfter: () =>
                {
                    _popUpActive = true;
                    if (actionToInvoke != null)
                        actionToInvoke();
                });
        }

        public void CloseQuadaLiaPopUp(QuadaLiaInformationPopUpTypes quadaLiaInformationPopUpType, Action actionToInvoke = null)
        {
            // Nothing is closed unless the open animation has finished; callbacks passed in are
            // then not run.
            if (!_popUpActive)
            {
                return;
            }

            RectTransform targetTransform = null;

            switch (quadaLiaInformationPopUpType)
            {
                case QuadaLiaInformationPopUpTypes.NotEnoughBananaPopUp:
                    targetTransform = BananaWarningRectTransform;
                    // From the game, play resumes. From the wardrobe, it is shown again 0.3
                    // seconds later, but only if the last closed pop-up is still this one.
                    if (_tempPanel == Panels.Game)
                    {
                        OpenGamePanel();
                    }
                    else if (_tempPanel == Panels.Wardrobe && CurrentQuadaliaGeneralInformationSubType != QuadaliaGeneralInformationSubTypes.BananaEarned)
                    {
                        QuadaLia.Instance.DoAfterGivenTime(0.3f, () =>
                        {
                            if (PreviousQuadaLiaInformationPopUpType == QuadaLiaInformationPopUpTypes.NotEnoughBananaPopUp)
                            {
                                WardrobeManager.Show(false);
                            }
                        });
                    }
                    break;
                case QuadaLiaInformationPopUpTypes.GeneralInformationPopUp:
                {
                    targetTransform = WindowPopUpGeneralInformation.RectTransformGeneralInformation;

                    UiAudioController.PlayPopUpCloseAudio();

                        // Banana-earned, free-run and not-enough-bananas with bananas left return
                        // to play from the game, pause or tutorial. A banana-earned close outside
                        // the infinite run also hides the store and starts the level. The
                        // else-return exits before the shrink, leaving the pop-up open.
                        if ((_tempPanel == Panels.Game || _tempPanel == Panels.Pause || _tempPanel == Panels.Tutorial) &&
                            (
                                CurrentQuadaliaGeneralInformationSubType == QuadaliaGeneralInformationSubTypes.BananaEarned ||
                                CurrentQuadaliaGeneralInformationSubType == QuadaliaGeneralInformationSubTypes.FreeRun ||
                                (CurrentQuadaliaGeneralInformationSubType == QuadaliaGeneralInformationSubTypes.NotEnoughBananas && QuadaLia.Instance.CharacterController.BananaCount > 0)
                            ))
                        {
                                if (CurrentPanel != Panels.Welcome)
                                {
                                    OpenGamePanel();
                                    if (CurrentQuadaliaGeneralInformationSubType ==
                                        QuadaliaGeneralInformationSubTypes.BananaEarned &&
                                        QuadaLia.Instance.CurrentEpisode != EpisodeTypes.InfiniteRun)
                                    {
                                        StoreManager.HideNow();
                                        _levelController.StartLevel();
                                    }
                                }
                                else return;
                        }
                    else if ((CurrentQuadaliaGeneralInformationSubType == QuadaliaGeneralInformationSubTypes.InternetConnectionError && _tempPanel != Panels.Store) ||
                        CurrentQuadaliaGeneralInformationSubType == QuadaliaGeneralInformationSubTypes.NotEnoughBananas ||
                        CurrentQuadaliaGeneralInformationSubType == QuadaliaGeneralInformationSubTypes.ComingSoon ||
                        ((_tempPanel == Panels.Game || _tempPanel == Panels.Pause) && CurrentQuadaliaGeneralInformationSubType == QuadaliaGeneralInformationSubTypes.Time) ||
                        ((_tempPanel == Panels.Game || _tempPanel == Panels.Pause) && CurrentQuadaliaGeneralInformationSubType == QuadaliaGeneralInformationSubTypes.Fail))
                    {
                        MainMenuManager.Show();
                    }
                        else if (CurrentQuadaliaGeneralInformationSubType == QuadaliaGeneralInformationSubTypes.BananaEarned &&
                                _tempPanel == Panels.Wardrobe)
                        {
                            WardrobeManager.Show(false);
                        }
                        else if (CurrentQuadaliaGeneralInformationSubType == QuadaliaGeneralInformationSubTypes.Time &&
                                _tempPanel == Panels.Wardrobe)
                        {
                            WardrobeManager.Show(false);
                        }
                    }
                    // Puts back the panel under the pop-up, overriding Game when OpenGamePanel ran
                    // above, and clears the sub-type for the next pop-up.
                    CurrentPanel = _tempPanel;
                    CurrentQuadaliaGeneralInformationSubType = QuadaliaGeneralInformationSubTypes.None;
                    break;
                case QuadaLiaInformationPopUpTypes.RecordingOptionsPopUp:
                    _isRecordingPopUpOpen = false;
                    UiAudioController.PlayPopUpCloseAudio();
                    targetTransform = RecordingOperationsPanel;
                    // The recording options always return to the pause panel.
                    CurrentPanel = Panels.Pause;
                    break;
                case QuadaLiaInformationPopUpTypes.PowerUpPopUp:
                    UiAudioController.PlayPopUpCloseAudio();
                    targetTransform = PowerUpPopUpTransform;
                    break;
                case QuadaLiaInformationPopUpTypes.FreeRunPopUp:
                    UiAudioController.PlayPopUpCloseAudio();
                    targetTransform = FreeRunRectTransform;
                    if (_tempPanel == Panels.Game || _tempPanel == Panels.Pause || _tempPanel == Panels.Tutorial)
                    {
                        OpenGamePanel();
                    }
                    break;
                case QuadaLiaInformationPopUpTypes.StoreBananaOptionsPopUp:
                    UiAudioController.PlayPopUpCloseAudio();
                    CurrentPanel = Panels.Store;
                    targetTransform = StoreBananaOptionsTransform;
                    break;
                case QuadaLiaInformationPopUpTypes.NoAdsRemainingPopup:
                        _log.Warning("Case");
                        UiAudioController.PlayPopUpCloseAudio();
                    _log.Warning("BeforIF");
                    if (_tempPanel == Panels.Game)
                    {
                        OpenGamePanel();
                    }
                    else if (_tempPanel == Panels.Wardrobe)
                    {
                        WardrobeManager.Show(false);
                    }

                    // The panel under the pop-up becomes current again after the game or wardrobe
                    // is brought back.
                    CurrentPanel = _tempPanel;
                    targetTransform = NoAdsRemainingPopup;
                    break;
                case QuadaLiaInformationPopUpTypes.CostumeUnlockedPopup:
                    UiAudioController.PlayPopUpCloseAudio();
                    targetTransform = CostumeUnlockedPopup;
                    OpenGamePanel();
                    break;
            }


            // Only the GUI blur is cleared here; the game blur is removed by the OpenGamePanel
            // calls in the branches above.
            HideBackgroundBlocker(PopupTarget.OverGui);

            if (targetTransform == null) return;
            // Setting None moves the closed type into PreviousQuadaLiaInformationPopUpType, which
            // the delayed wardrobe check reads.
            CurrentQuadaLiaInformationPopUpType = QuadaLiaInformationPopUpTypes.None;
            ErrorBackButton.gameObject.SetActive(false);
            // _popUpActive is cleared before the shrink starts, so an OpenQuadaLiaPopUp called from
            // actionToInvoke opens directly instead of closing again.
            _popUpActive = false;
            // Shrinks from the current scale to zero over 0.3 seconds, then runs the caller's
            // action before raising InformationWindowClosed.
            PanAnimation.Scale(targetTransform.gameObject, targetTransform.localScale, Vector3.zero, 0.3f,
                LeanTweenType.easeInBack, executeType: AnimationTypes.Close, executeAfter: () =>
                {
                    if (actionToInvoke != null)
                        actionToInvoke();
                    
                    if (InformationWindowClosed != null)
                        InformationWindowClosed(quadaLiaInformationPopUpType);
                });
        }

        public void CloseCurrentQuadaLiaPopUp(Action actionToInvoke)
        {
            // Closes whichever pop-up type is current; with None no transform matches and nothing
            // animates.
            CloseQuadaLiaPopUp(CurrentQuadaLiaInformationPopUpType, actionToInvoke);
        }

        public void CloseCurrentQuadaLiaPopUp()
        {
            CloseCurrentQuadaLiaPopUp(null);
        }

        public void ShowLoadingScreen()
        {
            _log.Write("Opening Loading Screen");
            // The flag stops Escape from acting while the screen is shown; CloseLoadingScreen
            // clears it.
            _loadingScreen = true;
            LoadingRectTransform.gameObject.SetActive(true);
        }

        public void CloseLoadingScreen()
        {
            _log.Write("Closing Loading Screen");
            _loadingScreen = false;
            LoadingRectTransform.gameObject.SetActive(false);
        }

        public void StartJump()
        {
            // A new jump fades the text in from Hidden or Waiting; from Hiding the fade-out is
            // cancelled first so its callback cannot set Hidden during the new fade-in.
            switch (jumpTextState)
            {
                case JumpScoreTextStates.Hidden:
                    ShowJumpScore();
                    break;
                case JumpScoreTextStates.Openning:
                    break;
                case JumpScoreTextStates.Visible:
                    break;
                case JumpScoreTextStates.Waiting:
                    ShowJumpScore();
                    break;
                case JumpScoreTextStates.Hiding:

                    CancelJumpTextTweens();
                    ShowJumpScore();
                    break;
            }
        }

        public void StopJump()
        {
            // Ending a jump starts the one-second Waiting countdown. During Openning the fade-in
            // is cancelled first, so the text waits at its partial alpha and its callback never
            // sets Visible.
            switch (jumpTextState)
            {
                case JumpScoreTextStates.Hidden:
                    break;
                case JumpScoreTextStates.Openning:

                    CancelJumpTextTweens();
                    jumpTextState = JumpScoreTextStates.Waiting;
                    elapsedWaitingTime = 0;
                    break;
                case JumpScoreTextStates.Visible:
                    jumpTextState = JumpScoreTextStates.Waiting;
                    elapsedWaitingTime = 0;
                    break;
                case JumpScoreTextStates.Waiting:

                    break;
                case JumpScoreTextStates.Hiding:
                    break;
            }
        }

        public void UpdateJump(float score)
        {
            // Runs on even frames only. The score is raised to the power 1.5: raw 16 gives 64,
            // shown as "64" at scale 0.16. Raw 49 gives 343, whose scale of about 0.86 is capped
            // at 0.8. A negative raw score gives NaN, so the scale is left unchanged.
            if (Time.frameCount%2 == 0)
            {
                score = Mathf.Sqrt(Mathf.Pow(score, 3f));
                if (score > MaxJumpScore && CurrentPanel == Panels.Game)
                {
                    MaxJumpScore = score;
                }

                JumpScoreText.text = score.ToString("0");
                var value = score/400;
                if (value > 0.8f)
                {
                    value = 0.8f;
                }

                if (!float.IsNaN(value))
                {
                    JumpScoreText.transform.localScale = new Vector3(value, value);
                }
            }
        }

        public void ChangeLevel(int level, EpisodeTypes episodeType, Panels currentPanel)
        {
            _log.Warning("EPISODE CHANGE: Target:" + episodeType + ", Current: " + QuadaLia.Instance.CurrentEpisode);
            // Three paths: the infinite run loads its scene directly, the same episode loads the
            // level in place, and any other episode is opened through LevelController.OpenEpisode.
            if (episodeType == EpisodeTypes.InfiniteRun)
            {
                QuadaLia.Instance.CurrentEpisode = episodeType;
                QuadaLia.Instance.CurrentLevel = level;
                EnteranceScene.StartInfo = EpisodeStartInfo.OpenSelectedLevel;
                // Input is turned off during the scene change; EpisodeStarted turns it back on
                // when the infinite run starts.
                CurrentEventSystem.enabled = false;
                Application.LoadLevel(LevelController.GetEpisodeId(episodeType));
                _characterController.PassWelcomeScreen();
                UiAudioController.StopMenuAudioClip();
                UiAudioController.PlayButtonAudio();
            }
            else if (episodeType == QuadaLia.Instance.CurrentEpisode)
            {
                _targetLevel = level;
                // From pause, the level loads only after the pause panel has closed; from level
                // select, it loads at once and the selector hides before the game panel opens.
                if (currentPanel == Panels.Pause)
                {
                    PauseManager.Hide(() =>
                    {
                        _levelController.LoadLevel(_targetLevel);
                    });
                }
                else if (currentPanel == Panels.LevelSelect)
                {
                    _characterController.PassWelcomeScreen();
                    _levelController.LoadLevel(_targetLevel);
                    UiAudioController.StopMenuAudioClip();
                    UiAudioController.PlayButtonAudio();
                    LevelSelectManager.Hide(OpenGamePanel);
                }
                UiAudioController.PlayButtonAudio();
            }
            else
            {
                if (currentPanel == Panels.LevelSelect)
                {
                    _characterController.PassWelcomeScreen();
                    UiAudioController.StopMenuAudioClip();
                    UiAudioController.PlayButtonAudio();
                }
                
                EnteranceScene.StartInfo = EpisodeStartInfo.OpenSelectedLevel;
                QuadaLia.Instance.CurrentLevel = level;
                StopCoroutine("TimeTracker");
                LevelController.OpenEpisode(episodeType);
            }

            HideReplayFailButton();
        }

        public void EpisodeStarted(EpisodeTypes episodeType)
        {
            // After a scene load the main camera and its Blur belong to the new scene, so both are
            // looked up again before any snapshot is taken.
            MainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
            Blur = MainCamera.GetComponent<Blur>();
            QuadaLia.Instance.CurrentEpisode = episodeType;
            if (episodeType != EpisodeTypes.InfiniteRun)
            {
                _levelController = QuadaLia.Instance.LevelController;
                LevelText = _levelController.LevelText;
            }
            else
            {
                CurrentEventSystem.enabled = true;
            }

            // On the first episode for a player past level 3 the game is blurred behind the main
            // menu that Start opened. Otherwise play begins, first closing pause or level select
            // on later episodes; a first episode at exactly level 3 also shows the banana bar.
            if (QuadaLia.Instance.MaxAchievedLevel > 3 && _firstScene)
            {
                QuadaLia.Instance.DoAfterFixedUpdate(() =>
                {
                    ShowBackgroundBlocker(true);
                });
            }
            else
            {
                _characterController.PassWelcomeScreen();
                if (!_firstScene && CurrentPanel == Panels.Pause)
                {
                    PauseManager.Hide(() =>
                    {
                        OpenGamePanel();
                    });
                }
                else if (!_firstScene && CurrentPanel == Panels.LevelSelect)
                {
                    LevelSelectManager.Hide(() =>
                    {
                        OpenGamePanel();
                    });
                }
                else if (_firstScene && QuadaLia.Instance.MaxAchievedLevel == 3)
                {
                    OpenGamePanel();
                    ShowBananaBar();
                }
                else
                {
                    OpenGamePanel();
                }

            }
            _firstScene = false;
        }

        private void ShowJumpScore()
        {
            // Fades both texts in from zero over 0.2 seconds; only JumpScoreText's completion
            // moves the state to Visible.
            jumpTextState = JumpScoreTextStates.Openning;
            LeanTween.textAlpha(JumpScoreText.rectTransform, 1, 0.2f).setFrom(0).setEase(LeanTweenType.easeOutCubic)
                .setOnComplete(() => { jumpTextState = JumpScoreTextStates.Visible; });
            LeanTween.textAlpha(LongJumpText.rectTransform, 1, 0.2f).setFrom(0).setEase(LeanTweenType.easeOutCubic);
        }

        private void HideJumpScore()
        {
            // Fades both texts out over 0.4 seconds; the state becomes Hidden when JumpScoreText's
            // fade ends.
            jumpTextState = JumpScoreTextStates.Hiding;
            LeanTween.textAlpha(JumpScoreText.rectTransform, 0, 0.4f).setEase(LeanTweenType.easeInCubic)
                .setOnComplete(() => { jumpTextState = JumpScoreTextStates.Hidden; });
            LeanTween.textAlpha(LongJumpText.rectTransform, 0, 0.4f).setEase(LeanTweenType.easeInCubic);
        }

        private void CancelJumpTextTweens()
        {
            // Passing false skips the cancelled tweens' completion callbacks, so they cannot
            // change jumpTextState afterwards.
            LeanTween.cancel(JumpScoreText.gameObject, false);
            LeanTween.cancel(LongJumpText.gameObject, false);
        }

        public void HideLongJumpTexts()
        {
            // Makes both texts transparent at once without tweens and leaves jumpTextState
            // unchanged.
            CancelJumpTextTweens();
            var color = JumpScoreText.color;
            color.a = 0;
            JumpScoreText.color = color;

            color = LongJumpText.color;
            color.a = 0;
            LongJumpText.color = color;
        }

        public void ShowReplayFailButton()
        {
        }

        public void HideReplayFailButton()
        {
        }

        public void ShowPowerups()
        {
            // Nothing is shown in the infinite run or while any pop-up type is set. An empty list
            // for the level hides the strip; otherwise only the entries listed for this level stay
            // active.
            if (QuadaLia.Instance.CurrentEpisode == EpisodeTypes.InfiniteRun ||
                CurrentQuadaLiaInformationPopUpType != QuadaLiaInformationPopUpTypes.None)
            {
                return;
            }
            var powerupManager = QuadaLia.Instance.PowerUpController;
            var types = powerupManager.GetAvailableTypesOnLevel(QuadaLia.Instance.CurrentEpisode, QuadaLia.Instance.CurrentLevel);
            if (types.Count == 0)
            {
                ArePowerupsVisible = false;
                PowerUpButtons.gameObject.SetActive(false);
                return;
            }
            foreach (var powerUpEntry in powerupManager.PowerUpEntries)
            {
                powerUpEntry.gameObject.SetActive(types.Contains(powerUpEntry.Type));
            }
            // The row is one cell wider than the number of power-ups: three types make it four
            // cells wide.
            PowerUpHorizontal.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (types.Count + 1)*PowerupContainerPositionInitializer.CellWidth);

            ArePowerupsVisible = true;
            PowerUpButtons.gameObject.SetActive(true);
            PowerUpButtons.position = new Vector3(-241, 150, 0);
            // Cancelling first removes a running HidePowerups tween, whose completion would
            // otherwise deactivate the strip just shown.
            LeanTween.cancel(PowerUpButtons.gameObject);
            LeanTween.move(PowerUpButtons.GetComponent<RectTransform>(), new Vector3(0, 0, 0), 0.4f)
                .setFrom(new Vector3(0, -150, 0))
                .setEase(LeanTweenType.easeOutBack);
        }

        public void HidePowerups()
        {
            // The flag drops at once, while the strip slides down 150 units over 0.4 seconds
            // before it is deactivated.
            ArePowerupsVisible = false;
            LeanTween.move(PowerUpButtons.GetComponent<RectTransform>(), new Vector3(0, -150, 0), 0.4f)
                .setEase(LeanTweenType.easeOutCirc)
                .setOnComplete(() => { PowerUpButtons.gameObject.SetActive(false); });
        }

        public void RefreshPowerUps()
        {
            // Same entry and width setup as ShowPowerups, but it reads the episode and level from
            // the level controller, skips the infinite-run and pop-up checks and does not animate.
            var powerupManager = QuadaLia.Instance.PowerUpController;
            var types = powerupManager.GetAvailableTypesOnLevel(_levelController.Episode, _levelController.CurrentLevel);
            if (types.Count == 0)
            {
                ArePowerupsVisible = false;
                PowerUpButtons.gameObject.SetActive(false);
                return;
            }
            foreach (var powerUpEntry in powerupManager.PowerUpEntries)
            {
                powerUpEntry.gameObject.SetActive(types.Contains(powerUpEntry.Type));
            }
            PowerUpHorizontal.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (types.Count + 1)*PowerupContainerPositionInitializer.CellWidth);
            ArePowerupsVisible = true;
            PowerUpButtons.gameObject.SetActive(true);
        }
    }
}
