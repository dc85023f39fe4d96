/*
 * Runs the endless mode. It resets the character and map generator, tracks a per-map countdown in
 * a coroutine, and adds to a score as maps are finished or the run fails. When a map is finished,
 * MapCompleted gives full credit and moves the episode cycle forward. A death gives credit scaled
 * by how far through the current map the character got, then stops the generator and shows the
 * result panel. OnEnable registers the controller with the shared QuadaLia instance and subscribes
 * to panel and death events, and OnDisable undoes both; the pause panel pauses and resumes the
 * countdown.
 */
using System;
using System.Collections;
using Assets.Scripts.InfiniteRun;
using Assets.Scripts.Managers;
using Assets.Scripts.Managers.LevelManager;
using Assets.Scripts.Managers.LevelSelector;
using UnityEngine;

namespace Assets.Scripts.Controllers
{
    public class InfiniteRunnerController : MonoBehaviour
    {
        public InfiniteMapGenerator MapGenerator;
        public Camera Camera;

        /// <summary>
        /// Number of maps finished in this run. Together with EpisodeCount it picks the episode
        /// whose score rules apply.
        /// </summary>
        public int CompletedMapCount;
        /// <summary>
        /// Goes up each time CompletedMapCount reaches a multiple of EpisodeCount, that is, after
        /// every full cycle through the episodes.
        /// </summary>
        private int completedLoopCount;
        

        private UIController _uiController;

        /// <summary>
        /// Kept as a float because a failed map adds fractional credit. InfiniteRunScore truncates
        /// it, and RunEnded receives it rounded.
        /// </summary>
        private float totalScore;
        private int _lastBananaPrize;
        private bool _isTimeTrackerWorking;
        
        public int InfiniteRunScore { get { return (int)totalScore; } }
        public static event Action<DeathReason, int> RunEnded;

        /// <summary>
        /// Returns 1 while no prize has been set. After that, each completed map adds the current
        /// episode number to the last prize, so with EpisodeCount 3 the values stored by
        /// MapCompleted run 1, 3, 6, 7.
        /// </summary>
        public int CurrentBananaPrize
        {
            get
            {
                if (_lastBananaPrize == 0) return 1;
                return _lastBananaPrize + CurrentEpisode;
            }
        }

        /// <summary>
        /// Number of episodes the run cycles through, capped at 3. The highest reached episode is
        /// lowered by one when (MaxAchievedLevel - 1) % 15 is below 9; for example, level 20 gives
        /// 19 % 15 = 4, so one episode is removed.
        /// </summary>
        public int EpisodeCount
        {
            get
            {
                int maxEpisode = LevelController.GetMaxAchievedEpisode();
                if ((QuadaLia.Instance.MaxAchievedLevel - 1) % 15 < 9) maxEpisode--;
                return Mathf.Min(maxEpisode , 3);
            }
        }

        public int CurrentEpisode
        {
            get
            {
                // Adding EpisodeCount before the modulo keeps the result 1-based. With 3 episodes,
                // 0, 1, 2 and 3 completed maps give episodes 1, 2, 3 and 1.
                return (CompletedMapCount + EpisodeCount) % EpisodeCount + 1;
            }
        }

        void Awake()
        {
            QuadaLia.Instance.EpisodeIsLoaded(EpisodeTypes.InfiniteRun);
        }

        void Start()
        {
            StartInfiniteRun();
            _uiController = QuadaLia.Instance.UiController;
        }

        void OnEnable()
        {
            // Replaces the normal level controller reference with this controller on the shared
            // instance.
            QuadaLia.Instance.LevelController = null;
            QuadaLia.Instance.InfiniteRunnerController = this;

            QuadaLia.Instance.UiController.PanelOpening += PanelOpening;
            QuadaLia.Instance.UiController.PanelClosing += PanelClosing;
            LevelSelectorManager.CurrentEpisodeIsSelected += LevelSelectorManagerOnCurrentEpisodeIsSelected;
            CharacterController.Died += CharacterDied;
        }

        void LevelSelectorManagerOnCurrentEpisodeIsSelected(EpisodeTypes episodeTypes)
        {
            if (episodeTypes == EpisodeTypes.InfiniteRun)
            {
                QuadaLia.Instance.WardrobeController.UpdateCostumeOfQuadaLia();
                QuadaLia.Instance.CharacterController.IsInputBlocked = false;
            }
        }

        void OnDisable()
        {
            // Returns early when the shared instance is null, because every step below goes
            // through it.
            if (QuadaLia.Instance == null) return;

            QuadaLia.Instance.InfiniteRunnerController = null;
            QuadaLia.Instance.UiController.PanelOpening -= PanelOpening;
            QuadaLia.Instance.UiController.PanelClosing -= PanelClosing;
            LevelSelectorManager.CurrentEpisodeIsSelected -= LevelSelectorManagerOnCurrentEpisodeIsSelected;
            CharacterController.Died -= CharacterDied;
            ResetTimer();
        }

        void StartInfiniteRun()
        {
            // Resets all run state. ResetTimer is called before _isTimeTrackerWorking is cleared
            // because ResetTimer stops the coroutine only while that flag is still true.
            CompletedMapCount = 0;
            completedLoopCount = 0;
            totalScore = 0f;
            QuadaLia.Instance.CharacterController.IsInputBlocked = false;
            _lastBananaPrize = 0;
            ResetTimer();
            _isTimeTrackerWorking = false;
            
            QuadaLia.Instance.WardrobeController.UpdateCostumeOfQuadaLia();

            QuadaLia.Instance.CharacterController.RestartPlayer(false);
            QuadaLia.Instance.CharacterController.PrepareForLevel();
            QuadaLia.Instance.CharacterController.ActorAnimator.GetComponent<MeshRenderer>().enabled = true;

            QuadaLia.Instance.UiController.HidePowerups();

            // The start and end positions updated here are the bounds CharacterFailed reads for
            // partial credit.
            MapGenerator.StartGenerator();
            MapGenerator.UpdateMapStartEndPositions();
        }

        public void ResetGame()
        {
            // Resets the generator before StartInfiniteRun starts it again.
            MapGenerator.Reset();
            StartInfiniteRun();
        }

        public void MapCompleted()
        {
            // Scored before the counter moves on, so the finished map is scored with its own
            // episode and loop number.
            UpdateScore();
            _lastBananaPrize = CurrentBananaPrize;
            Debug.LogWarning("Current Episdoe: " + CurrentEpisode);
            
            MapGenerator.UpdateMapStartEndPositions();
            CompletedMapCount++;
            
            // With 3 episodes, the loop count rises after maps 3, 6 and 9.
            if (CompletedMapCount % EpisodeCount == 0)
                completedLoopCount++;

            QuadaLia.Instance.CharacterController.ResetLevelEndedBoolean();
        }

        void UpdateScore(float percentage = 1f)
        {
            // The loop number is 1-based. Remaining time is the limit minus the tracker's elapsed
            // time, and percentage scales the result for a failed map.
            int loopNumber = completedLoopCount + 1;
            int currentEpisode = CurrentEpisode;
            float availableTime = MapGenerator.CurrentTimeLimit;
            float remainingTime = MapGenerator.CurrentTimeLimit - timePassed;
            totalScore += LevelController.CalculatePlayerScoreForLevel(loopNumber, (EpisodeTypes)currentEpisode, availableTime,remainingTime) * percentage;
        }

        void CharacterDied(DeathReason deathReason, int diedInRegion)
        {
            // Turned off first. This also makes InputController's pause-corner check return false
            // while the result panel is shown.
            QuadaLia.Instance.CharacterController.IsMortal = false;

            CharacterFailed(LevelResults.Died);
            
            // Subscribers get the rounded total, including the partial credit CharacterFailed has
            // just added.
            if(RunEnded != null)
                    RunEnded(deathReason, Mathf.RoundToInt(totalScore));
        }

        void CharacterFailed(LevelResults reason)
        {
            if (reason == LevelResults.Succeeded) return;

            var currentX = QuadaLia.Instance.CharacterController.transform.position.x;
            // Fraction of the current map covered: start 100, end 300 and x 150 give 0.25 of that
            // map's score. A position outside the bounds gives a value outside 0 to 1, which is
            // used as it is.
            var percentage = (currentX - MapGenerator.CurrentMapStart) / (MapGenerator.CurrentMapEnd - MapGenerator.CurrentMapStart);
            UpdateScore(percentage);

            MapGenerator.StopGenerator();
            ResetTimer();

            _uiController.InfiniteRunVictoryManager.Show();
           
        }

        void PanelOpening(Panels panel)
        {
            // Only the pause panel affects the timer; other panels leave it running.
            if (panel != Panels.Pause) return;

            PauseTimer();
        }

        void PanelClosing(Panels panel)
        {
            if (panel != Panels.Pause) return;

            ResumeTimer();
        }

        #region Timer


        public void StartTimer()
        {
            _timerInDanger = false;
            timePassed = 0f;
            // Started by name so that StopCoroutine with the same name in PauseTimer and
            // ResetTimer can find it.
            StartCoroutine("TimeTracker");
        }

        private void PauseTimer()
        {
            // Ignored when no tracker is running. The flag then stays false, which is what lets
            // ResumeTimer restart the tracker.
            if (!_isTimeTrackerWorking) return;

            _isTimeTrackerWorking = false;
            StopCoroutine("TimeTracker");
        }

        private void ResumeTimer()
        {
            // Only a tracker that PauseTimer stopped with time left starts again.
            if (!_isTimeTrackerWorking && timePassed > 0f && timePassed <= MapGenerator.CurrentTimeLimit) StartCoroutine("TimeTracker");
        }

        private bool _timerInDanger;
        private float timePassed;
        /// <summary>
        /// Cached so that each tick does not create a new wait object.
        /// </summary>
        readonly WaitForSeconds timeInterval = new WaitForSeconds(.1f);
        /// <summary>
        /// Adds 0.1 s per step through a scaled-time wait, so elapsed time counts game time in
        /// tenths of a second. The bar fill goes from 1 down to 0. Once past the limit, the tracker
        /// calls BananaEffectFinished and ends. Within 5 s of the limit it starts the danger effect
        /// once.
        /// </summary>
        public IEnumerator TimeTracker()
        {
            _isTimeTrackerWorking = true;
            while (true)
            {
                timePassed += .1f;
                QuadaLia.Instance.UiController.SetTimeBarFillAmount(1 - timePassed / MapGenerator.CurrentTimeLimit);
                if (timePassed > MapGenerator.CurrentTimeLimit)
                {
                    QuadaLia.Instance.CharacterController.BananaEffectFinished();
                    break;
                }
                if (MapGenerator.CurrentTimeLimit - timePassed <= 5f && !_timerInDanger) StartTimerDanger();
                yield return timeInterval;
            }
        }

        public void ResetTimer()
        {
            timePassed = 0f;
            QuadaLia.Instance.UiController.SetTimeBarFillAmount(1);
            // Stops the tracker only when the flag says it is running; the flag itself is left
            // unchanged.
            if (_isTimeTrackerWorking) StopCoroutine("TimeTracker");
        }

        private void StartTimerDanger()
        {
            // Set first, so the tracker does not replay the animation and alert on every tick.
            _timerInDanger = true;
            QuadaLia.Instance.UiController.BananaDangerAnimator.Play("BananaDanger", -1, 0);
            QuadaLia.Instance.UiController.UiAudioController.PlayTimeAlertAudio();
        }
        #endregion
    }
}
