/*
 * Runs the levels of one episode scene. It shows one level Transform at a time, times play with a
 * polling coroutine, scores a finished level against the best remaining time stored for it, and
 * keeps each level's banana pickups as a string of '0'/'1' flags saved in ObscuredPrefs. Awake
 * registers with QuadaLia and restores banana visibility, then EpisodeStarted picks the first
 * level through WelcomeLevel. LoadLevel and StartLevel switch levels and raise the static
 * LevelChanged and LevelStarted events. Character success and death arrive as CharacterController
 * events, and opening or closing the Pause panel pauses or resumes the timer.
 */
namespace Assets.Scripts.Controllers
{
    using System;
    using System.Collections;
    using System.Text;

    using Assets.Dranolio.PanLog;
    using Assets.Scripts.Helpers;
    using CodeStage.AntiCheat.ObscuredTypes;

    using UnityEngine;

    /// <summary>
    /// Controls everything related with Level
    /// </summary>
    public class LevelController : MonoBehaviour
    {
        #region Public Fields

        /// <summary>
        /// Current Episode
        /// </summary>
        public EpisodeTypes Episode;

        /// <summary>
        /// Level Tranforms
        /// </summary>
        public Transform[] Levels;

        /// <summary>
        /// Level Text
        /// </summary>
        public TextMesh LevelText;

        /// <summary>
        /// Main Camera
        /// </summary>
        public Camera MainCamera;

        /// <summary>
        /// Score of the current level
        /// </summary>
        [HideInInspector]
        public ObscuredInt CurrentScore;

        /// <summary>
        /// Best score of the current level, set in SaveTheThings either to the new score or to the
        /// score recomputed from the stored best remaining time.
        /// </summary>
        [HideInInspector]
        public ObscuredInt CurrentHighScore;

        /// <summary>
        /// Data of the current level
        /// </summary>
        [HideInInspector]
        public LevelData CurrentLevelData;

        /// <summary>
        /// Fail count on the current level
        /// </summary>
        [HideInInspector]
        public int FailCount;

        /// <summary>
        /// Current level number
        /// </summary>
        [HideInInspector]
        public int CurrentLevel;
        #endregion

        #region Fields

        /// <summary>
        /// Level start time
        /// </summary>
        private float _levelStartTime;

        /// <summary>
        /// Pause begin time
        /// </summary>
        private float _pauseBeginTime;

        #endregion

        #region Events

        /// <summary>
        /// Raised from StartLevel with the episode and level number, after the player has been
        /// restarted.
        /// </summary>
        public static event Action<EpisodeTypes, int> LevelStarted;

        /// <summary>
        /// Raised from CharacterSucceeded with the episode, the finished level, Succeeded and the
        /// number of fails counted on that level.
        /// </summary>
        public static event Action<EpisodeTypes, int, LevelResults, int> LevelCompleted;

        /// <summary>
        /// Raised from LoadLevel with the level being left and the target level, before any level
        /// object is switched.
        /// </summary>
        public static event Action<int, int> LevelChanged; 

        /// <summary>
        /// Instance event that TriggerBat forwards with the coordinates it is given.
        /// </summary>
        public event Action<float, float> BatTriggered;
        #endregion

        /// <summary>
        /// Current Logger
        /// </summary>
        private readonly PanLog _log = new PanLog("LevelController", DebugLevels.Log);

        #region Private Fields

        /// <summary>
        /// Character Controller
        /// </summary>
        private CharacterController _characterController;

        /// <summary>
        /// UI Controller
        /// </summary>
        private UIController _uiController;

        /// <summary>
        /// Time limit in seconds of the current level, read from Constants.LevelTimes in
        /// StartTimer.
        /// </summary>
        private int _currentLevelTime;
        /// <summary>
        /// Set by EnableTimePowerUp; while true, IsTimeLimitReached allows 5 seconds beyond the
        /// limit.
        /// </summary>
        private bool _timePowerUpEnabled;

        /// <summary>
        /// Set by HalfTime; while true, IsTimeLimitReached moves the start time back by two fifths
        /// of the limit, so 40% of the time counts as already spent.
        /// </summary>
        private bool _flyUsed;
        #endregion

        #region Public Properties

        /// <summary>
        /// Identifier of the current episode as built by GetEpisodeId, which is also the scene name
        /// used by OpenEpisode.
        /// </summary>
        public string EpisodeName
        {
            get
            {
                return GetEpisodeId(Episode);
            }
        }

        /// <summary>
        /// Banana flags of the current level, one character per banana, with '1' meaning taken.
        /// They are read from prefs in StartLevel, changed in memory by TakeBanana and
        /// ReleaseBanana, and written back by SetBananaData when another level is loaded.
        /// </summary>
        private string _levelBananaData = string.Empty;

        /// <summary>
        /// Current level number if we consider every level as a seperate level.
        /// </summary>
        public int CurrentLevelAchievement
        {
            get
            {
                // Global level number, counting 15 levels per episode before the current one.
                return GetAchievedLevel(CurrentLevel, Episode);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// InfiniteRun maps to "Infinite". Every other episode maps to "Episode" followed by the
        /// enum's integer value, so a value of 2 gives "Episode2". OpenEpisode loads a scene by
        /// this string, so it has to match a scene name.
        /// </summary>
        public static string GetEpisodeId(EpisodeTypes episodeType)
        {
            switch (episodeType)
            {
                case EpisodeTypes.InfiniteRun:
                    return "Infinite";
            }

            return string.Format("Episode{0}", (int)episodeType);
        }

        /// <summary>
        /// Awake method
        /// </summary>
        private void Awake()
        {
            // The handler removes itself on its first call, so the episode start is handled once
            // per scene.
            QuadaLia.EpisodeStarted += EpisodeStarted;
            QuadaLia.Instance.EpisodeIsLoaded(Episode, this);
            
            // All levels start hidden so that WelcomeLevel or LoadLevel can later enable exactly
            // one. ActivateBananas then creates or reads this episode's saved banana string.
            DisableAllLevels();
            ActivateBananas();
        }

        private void EpisodeStarted(EpisodeTypes episodeType)
        {
            QuadaLia.EpisodeStarted -= EpisodeStarted;
            // Work is deferred until after a fixed update. Players whose global max level is under
            // 3 skip the welcome screen: the banana system is disabled, the level starts at once
            // and the menu audio stops. Everyone else stays on the welcome screen, with the level
            // only prepared by WelcomeLevel.
            QuadaLia.Instance.DoAfterFixedUpdate(() =>
                {
                    QuadaLia.Instance.PowerUpController.ResetPowerUpBooleans();
                    WelcomeLevel();
                    if (QuadaLia.Instance.MaxAchievedLevel < 3)
                    {
                        _characterController.DisableBananaSystem();
                        _characterController.PassWelcomeScreen();
                        StartLevel();
                        _uiController.UiAudioController.StopMenuAudioClip();
                    }
                });
        }

        private void OnEnable()
        {
            // The character and UI controllers are taken from QuadaLia here and used by most
            // methods, so QuadaLia.Instance must exist before this component is enabled. OnDisable
            // removes the same four subscriptions.
            _characterController = QuadaLia.Instance.CharacterController;
            _uiController = QuadaLia.Instance.UiController;

            CharacterController.Succeeded += CharacterSucceeded;
            CharacterController.Died += CharacterDied;
            _uiController.PanelOpening += PanelOpening;
            _uiController.PanelClosing += PanelClosing;
        }

        private void OnDisable()
        {
            CharacterController.Succeeded -= CharacterSucceeded;
            CharacterController.Died -= CharacterDied;
            _uiController.PanelOpening -= PanelOpening;
            _uiController.PanelClosing -= PanelClosing;
        }

        /// <summary>
        /// Converts a level number inside an episode into a global number at 15 levels per episode.
        /// Swamp adds 15, Volcano 30, Horror 45 and Temple 60, and any other episode adds 0. For
        /// example, level 4 of Volcano gives 34.
        /// </summary>
        public static int GetAchievedLevel(int level, EpisodeTypes episode)
        {
            var offset = 0;

            switch (episode)
            {
                case EpisodeTypes.Swamp:
                    offset = 15;
                    break;
                case EpisodeTypes.Volcano:
                    offset = 30;
                    break;
                case EpisodeTypes.Horror:
                    offset = 45;
                    break;
                case EpisodeTypes.Temple:
                    offset = 60;
                    break;
            }

            return offset + level;
        }

        /// <summary>
        /// Number of the highest episode reached by the player.
        /// </summary>
        public static int GetMaxAchievedEpisode()
        {
            // Every 15 global levels is one episode; e.g. 31 gives 3, and 30, Swamp's last level, gives 2.
            return (Mathf.FloorToInt(((QuadaLia.Instance.MaxAchievedLevel - 1) / 15.0f))) + 1;
        }

        /// <summary>
        /// Prefs key under which the best remaining time of a level is stored; for example, episode
        /// value 2 and level 7 give "Level_Remain_2_7".
        /// </summary>
        public static string GetLevelSaveName(EpisodeTypes episode, int level)
        {
            return string.Format("Level_Remain_{0}_{1}", (int)episode, level);
        }

        /// <summary>
        /// Closing the Pause panel resumes the timer; every other panel is ignored.
        /// </summary>
        private void PanelClosing(Panels panel)
        {
            switch (panel)
            {
                case Panels.Pause: ResumeTimer(); break;
            }
        }

        public void TriggerBat(float x, float y)
        {
            if (BatTriggered != null)
                BatTriggered(x, y);
        }

        /// <summary>
        /// Opening the Pause panel pauses the timer; every other panel is ignored.
        /// </summary>
        private void PanelOpening(Panels panel)
        {
            switch (panel)
            {
                case Panels.Pause: PauseTimer(); break;
            }
        }

        /// <summary>
        /// Every death, whatever its reason or region, is treated as a failure of kind Died.
        /// </summary>
        private void CharacterDied(DeathReason deathReason, int diedInRegion)
        {
            CharacterFailed(LevelResults.Died);
        }

        private void CharacterSucceeded()
        {
            // MaxAchievedLevel only grows, to the global number of the next level. For example,
            // finishing Swamp level 5 (global 20) raises it to 21 if it was 20 or below.
            if (CurrentLevelAchievement + 1 > QuadaLia.Instance.MaxAchievedLevel)
            {
                QuadaLia.Instance.MaxAchievedLevel = CurrentLevelAchievement + 1;
            }

            if (LevelCompleted != null)
            {
                LevelCompleted(Episode, CurrentLevel, LevelResults.Succeeded, FailCount);
            }
            
            var episode = Episode;
            // After the episode's last level the selector moves to level 1 of the next episode
            // value; otherwise it moves to the next level of this episode.
            if (CurrentLevel + 1 > Levels.Length)
            {
                episode = (EpisodeTypes)((int)episode + 1);
            }

            var level = CurrentLevel + 1;
            if (level > Levels.Length)
            {
                level = 1;
            }

            QuadaLia.Instance.LevelSelectionController.LevelSelectorManager.SelectLevelOfEpisode(level, episode, 0.1f, false);
            
            _characterController.StopJumping();
            
            // StartCoroutine runs only up to the coroutine's first WaitForFixedUpdate.
            // CurrentScore and CurrentHighScore are therefore set after VictoryManager.Show has
            // been called.
            StartCoroutine(SaveTheThings());
                        
            _uiController.VictoryManager.Show();

            QuadaLia.Instance.PowerUpController.ResetPowerUpUsage();
            QuadaLia.Instance.WardrobeController.WardrobeManager.UnlockCostumeWithLevelRequirement();
        }

        /// <summary>
        /// Succeeded is ignored. A time-out ends the banana effect without counting a fail, while
        /// any other reason adds to FailCount and restarts the player.
        /// </summary>
        private void CharacterFailed(LevelResults reason)
        {
            if (reason == LevelResults.Succeeded)
            {
                return;
            }

            if (reason != LevelResults.TimeLimitExceeded) FailCount++;
            
            if (reason == LevelResults.TimeLimitExceeded)
            {
                _characterController.BananaEffectFinished();
            }
            else
            {
                _characterController.RestartPlayer(true);
            }
       }

        /// <summary>
        /// Remaining time is the limit minus the time since _levelStartTime; for example, a 60 s
        /// limit finished after 45 s leaves 15. Each level stores its best remaining time rather
        /// than a score, and the old score is recomputed from it with the same formula. A better
        /// time adds only the difference between the new and old scores to TotalScore, a worse time
        /// leaves TotalScore unchanged, and a first completion adds the whole score. After that,
        /// the total score is reported, FailCount is added to the saved death count, and that count
        /// is reported, with a fixed-update wait between steps.
        /// </summary>
        private IEnumerator SaveTheThings()
        {
            yield return new WaitForFixedUpdate();
            yield return new WaitForFixedUpdate();

            var sn = GetLevelSaveName(Episode, CurrentLevel);

            var elapsed = UnityEngine.Time.time - _levelStartTime;

            var remained = _currentLevelTime - elapsed;

            var totalScore = CalculatePlayerScoreForLevel(CurrentLevel, Episode, _currentLevelTime, remained);
            CurrentScore = totalScore;

            if (ObscuredPrefs.HasKey(sn))
            {
                var old = ObscuredPrefs.GetFloat(sn);

                var oldScore = CalculatePlayerScoreForLevel(CurrentLevel, Episode, _currentLevelTime, old);

                if (remained > old)
                {
                    _characterController.TotalScore = _characterController.TotalScore + (CurrentScore - oldScore);
                    ObscuredPrefs.SetFloat(sn, remained);
                    CurrentHighScore = CurrentScore;
                }
                else
                {
                    CurrentHighScore = oldScore;
                }
            }
            else
            {
                ObscuredPrefs.SetFloat(sn, remained);
                _characterController.TotalScore = _characterController.TotalScore + CurrentScore;
                CurrentHighScore = CurrentScore;
            }

            yield return new WaitForFixedUpdate();
            GameServiceController.ReportScore(QuadaLia.Instance.CharacterController.TotalScore);
            
            // Death Count
            yield return new WaitForFixedUpdate();
            
            var curDeathCount = _characterController.DeathCount;

            curDeathCount += FailCount;
            _characterController.DeathCount = curDeathCount;

            ObscuredPrefs.SetInt("DeathCount", curDeathCount);

            yield return new WaitForFixedUpdate();
            GameServiceController.ReportDeathCount(curDeathCount);
        }

        public void ReplayLevel()
        {
            // Reloading the same level saves its banana flags, resets FailCount and restarts it.
            LoadLevel(CurrentLevel);
        }

        public void NextLevel()
        {
            // Moving past the last level advances the episode enum by one. Beyond Temple, play
            // stays on Temple, a popup says every episode is unlocked, and Temple's level 1 loads.
            // Otherwise StartInfo is set to OpenFirstLevel so that WelcomeLevel in the new scene
            // picks level 1, the tracker is stopped and the episode scene is loaded.
            var nextLevel = CurrentLevel + 1;
            
            if (nextLevel > Levels.Length)
            {
                Episode = (EpisodeTypes)((int)Episode + 1);

                if (Episode > EpisodeTypes.Temple)
                {
                    Episode = EpisodeTypes.Temple;
                    _uiController.OpenGeneralInformationPopUp(
                      Loc.CONGRATZ,
                      Loc.YOU_HAVE_UNLOCKED_ALL_EPISODES,
                      QuadaliaGeneralInformationSubTypes.ComingSoon);
                    LoadLevel(1);
                }
                else
                {
                    EnteranceScene.StartInfo = EpisodeStartInfo.OpenFirstLevel;
                    StopCoroutine("TimeTracker");
                    OpenEpisode(Episode);
                }
            }
            else
            {
                LoadLevel(nextLevel);
            }
        }

        public static void OpenEpisode(EpisodeTypes episode)
        {
            Debug.LogWarning("OPEN EPISODE: " + episode);
            // Loads the scene named by GetEpisodeId.
            Application.LoadLevel(GetEpisodeId(episode));
        }

        public void LoadLevel(int targetLevel)
        {
            // This must run before CurrentLevel changes, because SetBananaData writes the flags
            // into the slot of the level being left.
            SetBananaData();

            // The banana system is switched on from level 3 upward.
            if (targetLevel > 2)
            {
                _characterController.ActivateBananaSystem();
            }

            if (LevelChanged != null)
            {
                LevelChanged(CurrentLevel, targetLevel);
            }

            // CurrentLevel is one-based, so 0 means no level is shown and nothing is hidden.
            // targetLevel must lie between 1 and Levels.Length.
            if (CurrentLevel > 0)
            {
                Levels[CurrentLevel - 1].gameObject.SetActive(false);
            }

            Levels[targetLevel - 1].gameObject.SetActive(true);

            _uiController.SetLevelNumberText(targetLevel);

            CurrentLevelData = Levels[targetLevel - 1].GetComponent<LevelData>();
            CurrentLevel = targetLevel;
            FailCount = 0;

            QuadaLia.Instance.CurrentLevel = CurrentLevel;
            StartLevel();
        }

        public void StartLevel(bool doNotPrepare = false)
        {
            // ReadBananaData uses CurrentLevel as its index, so CurrentLevel must already name the
            // level being started. Passing doNotPrepare as true skips PrepareForLevel.
            ReadBananaData();
            _log.Write("Starting level " + CurrentLevel);

            _uiController.MaxJumpScore = -1;
            _characterController.RestartPlayer();

            QuadaLia.Instance.CurrentLevel = CurrentLevel;
            QuadaLia.Instance.WardrobeController.UpdateCostumeOfQuadaLia();

            if (LevelStarted != null)
            {
                LevelStarted(Episode, CurrentLevel);
            }

            if (!doNotPrepare)
            {
                _characterController.PrepareForLevel();
            }
            _uiController.HideLongJumpTexts();

            // At global max level 12 the rate-us prompt is shown once, with input blocked until it
            // opens.
            if (QuadaLia.Instance.MaxAchievedLevel == 12)
            {
                // The prompt is shown only while RateUsShown is 0, after a 0.7 s delay.
                if (_uiController.RateUsManager.RateUsShown == 0)
                {
                    _characterController.IsInputBlocked = true;
                    QuadaLia.Instance.DoAfterGivenTime(0.7f, () =>
                    {
                        _uiController.RateUsManager.Show();
                    });
                }
            }
            else if (QuadaLia.Instance.MaxAchievedLevel == 3 && QuadaLia.InstallReward != -1)
            {
                // A pending install reward is granted when the global max level is 3, then set to
                // -1 so it is paid only once.
                QuadaLia.Instance.CharacterController.CollectBanana(QuadaLia.InstallReward, true);
                QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(
                  Loc.Success,
                  string.Format(Loc.Earned_Banana, QuadaLia.InstallReward),
                  QuadaliaGeneralInformationSubTypes.BananaEarned);

                QuadaLia.InstallReward = -1;
            }
            else if (QuadaLia.Instance.MaxAchievedLevel == 10 && !PlayerPrefs.HasKey("FreeRunPopUpShown1"))
            {
                // Each free-run popup is marked in PlayerPrefs before it opens, so it appears only
                // once on the device.
                PlayerPrefs.SetInt("FreeRunPopUpShown1", 1);
                _uiController.OpenGeneralInformationPopUp(
                  Loc.CONGRATZ, string.Format(Loc.Episode_Unlocked_In_InfiniteRun, Loc.Episode_1, Loc.Episode_Infinite) + "\n" + Loc.Check_It_Now_For_More_Bananas,
                  QuadaliaGeneralInformationSubTypes.FreeRun);
            }
            else if (QuadaLia.Instance.MaxAchievedLevel == 25 && !PlayerPrefs.HasKey("FreeRunPopUpShown2"))
            {
                PlayerPrefs.SetInt("FreeRunPopUpShown2", 1);
                _uiController.OpenGeneralInformationPopUp(
                  Loc.CONGRATZ, string.Format(Loc.Episode_Unlocked_In_InfiniteRun, Loc.Episode_2, Loc.Episode_Infinite) + "\n" + Loc.Check_It_Now_For_More_Bananas,
                  QuadaliaGeneralInformationSubTypes.FreeRun);
            }
            else if (QuadaLia.Instance.MaxAchievedLevel == 40 && !PlayerPrefs.HasKey("FreeRunPopUpShown3"))
            {
                PlayerPrefs.SetInt("FreeRunPopUpShown3", 1);
                _uiController.OpenGeneralInformationPopUp(
                  Loc.CONGRATZ, string.Format(Loc.Episode_Unlocked_In_InfiniteRun, Loc.Episode_3, Loc.Episode_Infinite) + "\n" + Loc.Check_It_Now_For_More_Bananas,
                  QuadaliaGeneralInformationSubTypes.FreeRun);
            }
            else if (Episode != EpisodeTypes.River && _characterController.PassedLevelCount > 5)
            {
                // If none of the cases above match, any episode except River shows the rate-us
                // manager once more than 5 levels have been passed.
                _uiController.RateUsManager.Show();
            }

            QuadaLia.Instance.WardrobeController.WardrobeManager.CheckForUnlockedCostumes();

        }

        public void DisableAllLevels()
        {
            for (int i = 0; i < Levels.Length; i++)
            {
                Levels[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Polls IsTimeLimitReached every 0.1 s and reports TimeLimitExceeded once before ending.
        /// It is started and stopped by its string name, which lets StopCoroutine("TimeTracker")
        /// end it from PauseTimer, ResetTimer and NextLevel.
        /// </summary>
        public IEnumerator TimeTracker()
        {
            var play = true;
            while (play)
            {
                if (IsTimeLimitReached())
                {
                    _log.Write("Time limit is reached!");
                    CharacterFailed(LevelResults.TimeLimitExceeded);
                    play = false;
                }
                else
                    yield return new WaitForSeconds(0.1f);
            }
        }

        public void WelcomeLevel()
        {
            int targetLevel = 0;
            
            // For example, a global max level of 34 gives level 4 of the episode. targetLevel is
            // used as a one-based index into Levels.
            if (EnteranceScene.StartInfo == EpisodeStartInfo.OpenMaxReachedLevel)
            {
                // Modulo 15 turns the global max level into a level inside its episode; a multiple
                // of 15 gives 15, the episode's last level.
                targetLevel = (QuadaLia.Instance.MaxAchievedLevel - 1) % 15 + 1;
            }
            else if (EnteranceScene.StartInfo == EpisodeStartInfo.OpenFirstLevel)
            {
                targetLevel = 1;
            }
            else if (EnteranceScene.StartInfo == EpisodeStartInfo.OpenSelectedLevel ||
                     EnteranceScene.StartInfo == EpisodeStartInfo.OpenNow)
            {
                targetLevel = QuadaLia.Instance.CurrentLevel;
            }
            
            // On the first call the level is shown directly, without LoadLevel, so no LevelChanged
            // event, banana save or StartLevel happens. Later calls go through LoadLevel.
            if (!_characterController.Started)
            {
                _characterController.Started = true;
                Levels[targetLevel - 1].gameObject.SetActive(true);
                
                _uiController.SetLevelNumberText(targetLevel);
                
                CurrentLevelData = Levels[targetLevel - 1].GetComponent<LevelData>();
                CurrentLevel = targetLevel;
                FailCount = 0;

                _characterController.RestartPlayer();
                _characterController.PrepareForLevel();
            }
            else
            {
                LoadLevel(targetLevel);
            }
        }

        public void PassWelcomeScreen()
        {
            _uiController.MainMenuManager.HideNow();
        }

        public void ChangeFillBarAmount(float percentage)
        {
            // Takes a percentage from 0 to 100 as a fraction of the bar; for example, 50 becomes
            // 0.5.
            _uiController.SetTimeBarFillAmount(percentage / 100);
        }

        /// <summary>
        /// Returns false without level data or when the character is not Playing. Otherwise it
        /// updates the time bar and starts the danger warning in the last 5 s. For example, with a
        /// 60 s limit and 57 s spent, the bar is set to 0.05 and the warning starts because 57 &gt;
        /// 55, but the limit is not yet reached; the time power-up would raise the limit to 65.
        /// </summary>
        public bool IsTimeLimitReached()
        {
            if (CurrentLevelData == null)
            {
                return false;
            }
            var levelStartTime = _levelStartTime;

            if (_flyUsed)
            {
                levelStartTime = _levelStartTime - (_currentLevelTime / 5f) * 2;
            }
            
            var spendTime = Time.time - levelStartTime;

            float currentTime;
            
            if (_timePowerUpEnabled)
            {
                currentTime = _currentLevelTime + 5;
            }
            else
            {
                currentTime = _currentLevelTime;
            }

            if (_characterController.CurrentState != CharacterController.States.Playing)
            {
                return false;
            }            

            _uiController.SetTimeBarFillAmount(1f - (spendTime / currentTime));

            if (spendTime > currentTime - 5)
            {
                _uiController.TimeDangerStart();
            }
            
            return spendTime > currentTime;
        }

        public float GetElapsedTime()
        {
            // Pauses are excluded because ResumeTimer moves _levelStartTime forward; the HalfTime
            // shift is not included.
            return Time.time - _levelStartTime;
        }

        public void StartTimer()
        {
            _levelStartTime = Time.time;
            // LevelTimes is indexed as (episode value − 1) × 15 + level; for example, episode
            // value 2 and level 3 give index 18.
            _currentLevelTime = Constants.LevelTimes[((((int)Episode) - 1) * 15) + CurrentLevel];
            StartCoroutine("TimeTracker");
        }

        public void ResetTimer()
        {
            StopCoroutine("TimeTracker");
            _uiController.SetTimeBarFillAmount(1);
        }

        /// <summary>
        /// Only the start of the pause is recorded here; ResumeTimer uses it to skip the paused
        /// span.
        /// </summary>
        public void PauseTimer()
        {
            StopCoroutine("TimeTracker");
            _pauseBeginTime = Time.time;
        }

        public void ResumeTimer()
        {
            // A running level shifts its start by the pause length, so a pause of 8 s moves the
            // start 8 s later and the tracker restarts. If play had not started, the start time is
            // simply reset to now.
            if (_characterController.IsStartedToPlay)
            {
                _levelStartTime += Time.time - _pauseBeginTime;

                StartCoroutine("TimeTracker");

            }
            else
            {
                _levelStartTime = Time.time;
            }
        }

        private void ActivateBananas()
        {
            // The key is "BananaData_" plus the episode value. If nothing is saved, one '0' per
            // Banana1Container entry is written for each level, joined by ';'; for example, levels
            // with 2, 1 and 3 bananas give "00;0;000".
            var s = "BananaData_" + (int)Episode;
            var str = ObscuredPrefs.GetString(s, string.Empty);

            if (str == string.Empty)
            {
                for (int i = 0; i < Levels.Length; i++)
                {
                    var ld = Levels[i].GetComponent<LevelData>();

                    for (int j = 0; j < ld.Banana1Container.Length; j++)
                    {
                        str += "0";
                    }
                    if (i + 1 < Levels.Length)
                        str += ";";
                }

                ObscuredPrefs.SetString(s, str);
            }

            // Visibility is applied only when the episode has exactly 15 levels; each '0' enables
            // the matching banana.
            if (Levels.Length != 15)
            {
                return;
            }
            var bananaData = str.Split(';');

            for (int i = 0; i < Levels.Length; i++)
            {
                var b = bananaData[i];
                var bs = new bool[b.Length];

                for (int j = 0; j < b.Length; j++)
                {
                    bs[j] = b[j] == '0';
                }

                Levels[i].GetComponent<LevelData>().EnableBananas(bs);
            }
        }

        public void SetBananaData()
        {
            var lvl = CurrentLevel;

            var s = "BananaData_" + (int)Episode;

            var str = ObscuredPrefs.GetString(s);
            var bananaData = str.Split(';');
            // An empty buffer means no level has been read yet, so the saved data is written back
            // unchanged.
            if (_levelBananaData != string.Empty)
            {
                bananaData[lvl - 1] = _levelBananaData;
            }
            ObscuredPrefs.SetString(s, string.Join(";", bananaData));
        }

        private void ReadBananaData()
        {
            var s = "BananaData_" + (int)Episode;

            var str = ObscuredPrefs.GetString(s);
            var bananaData = str.Split(';');
            // Loads the current level's slot of the saved string into the in-memory buffer.
            _levelBananaData = bananaData[CurrentLevel - 1];
        }

        public int GetBananaIndexOnThisLevel(Transform banana)
        {
            var ld = Levels[CurrentLevel - 1].GetComponent<LevelData>();
            // Lookup is delegated to the LevelData of the level being shown.
            return ld.BananaIndex(banana);
        }

        public void TakeBanana(int index)
        {
            // Marks the banana as taken only in memory; out-of-range indexes are ignored.
            if (index < 0)
            {
                return;
            }
            var sb = new StringBuilder(_levelBananaData);

            if (sb.Length < 0 || index >= sb.Length)
            {
                return;
            }

            sb[index] = '1';

            _levelBananaData = sb.ToString();
        }

        public bool IsBananaTaken(int index)
        {
            // Out-of-range indexes count as not taken.
            if (index < 0 || index >= _levelBananaData.Length)
            {
                return false;
            }
            
            return _levelBananaData[index] == '1';
        }

        public void ReleaseBanana(int index)
        {
            // Sets the flag back to '0', ignoring indexes outside the buffer.
            if (index < 0 || index >= _levelBananaData.Length)
            {
                return;
            }

            var sb = new StringBuilder(_levelBananaData);

            sb[index] = '0';

            _levelBananaData = sb.ToString();
        }

        /// <summary>
        /// Calculates the player's score for a level from its original and remaining duration.
        /// </summary>
        /// <param name="level">Level number</param>
        /// <param name="episode">Episode of the level</param>
        /// <param name="originalDuration">Time limit of the level</param>
        /// <param name="remainingDuration">Time remained when the level was finished</param>
        /// <returns>Score of the level</returns>
        public static int CalculatePlayerScoreForLevel(int level, EpisodeTypes episode, float originalDuration, float remainingDuration)
        {
            // Level values 1 to 3 of episode value 1 give fixed scores of 60, 70 and 80. Otherwise
            // the inverse of the fraction of time used is cubed and capped at 15/ep, then scaled
            // to 1 + sqrt(global level) × score / cap. For example, episode value 2, level 4, a 60
            // s limit and 30 s remaining give 8, capped to 7.5. That becomes 1 + 4.359 = 5.359,
            // and 2 × 2 × 50 × 5.359 rounds to 1072.
            var ep = (int)episode;
            if (ep == 1 && level < 4)
            {
                return 50 + (level * 10);
            }

            var score = Mathf.Pow(1.0f / ((originalDuration - remainingDuration) / originalDuration), 3);
            var sqrt = Mathf.Sqrt((ep - 1) * 15 + level);
            var max = 15.0f / ep;
            score = Mathf.Min(score, max);
            score = 1 + ((sqrt * score) / max);

            var cs = ep * Mathf.Sqrt(level) * 50 * score;

            return Mathf.RoundToInt(cs);
        }

        public void EnableTimePowerUp(bool timerPowerUpEnable)
        {
            // While enabled, IsTimeLimitReached adds 5 seconds to the limit.
            _timePowerUpEnabled = timerPowerUpEnable;
        }

        public void HalfTime(bool b)
        {
            // Sets the flag that makes IsTimeLimitReached count two fifths of the limit as already
            // spent.
            _flyUsed = b;
        }

        public string GetEpisodeTitle()
        {
            // The enum name of the episode being played is used as the title.
            return Episode.ToString();
        }
        #endregion
    }
}
