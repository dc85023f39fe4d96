/*
 * Drives the player character of a rope-swing game: it turns keyboard and touch input into
 * attaching and releasing a rope, shapes the Rigidbody2D motion with extra forces and speed
 * limits, and reacts to named trigger areas and tagged colliders. A try runs from the first rope,
 * which starts the level or infinite-run timer and raises GameIsStarted. It ends either in Die,
 * which raises Died with a 0–24 position score, or at the finish area, where the character walks
 * on scripted and Succeeded fires. RestartPlayer resets state between tries. Banana and death
 * counts are kept in ObscuredPrefs, and the shared QuadaLia instance supplies the level, UI and
 * power-up controllers.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using Assets.Scripts.Helpers;

namespace Assets.Scripts.Controllers
{
    public class CharacterController : MonoBehaviour
    {
        /// <summary>
        /// Raised from CreateRope only on the first rope of a try, after the timer has been
        /// started.
        /// </summary>
        public static event Action GameIsStarted;
        /// <summary>
        /// Raised by Die with the final death reason and a position score clamped to 0–24.
        /// </summary>
        public static event Action<DeathReason, int> Died;
        public static event Action Succeeded;
		public static event Action CharacterRestarted;

        /// <summary>
        /// The Animator integer "State" is set to 0 when idle or stopped, 1 on the rope, 2 for a
        /// fast release that counts as a tumble, 3 for a slow release, and 4 while walking.
        /// </summary>
        public States CurrentState = States.WaitingToStart;
        /// <summary>
        /// Position the character is put back to by RestartPlayer.
        /// </summary>
        public Vector3 InitialStartPosition = new Vector3(-28f, -1.6f, 0);
        public GameObject Rope;
        public Animator ActorAnimator;

        public CharacterAudioController CharacterAudioController;

        public CustomSkeletonGhost Ghost;

        public ObscuredInt TotalScore
        {
            // A zero value counts as not yet loaded, so a stored score of zero is read from prefs
            // again on every get.
            get
            {
                if (_totalScore == 0)
                {
                    if (ObscuredPrefs.HasKey("TotalScore"))
                        _totalScore = ObscuredPrefs.GetInt("TotalScore");
                }
                return _totalScore;
            }
            set
            {
                // Each set writes straight through to prefs, so the stored score always matches
                // the last value assigned.
                _totalScore = value;
                ObscuredPrefs.SetInt("TotalScore", _totalScore);
            }
        }

        public bool OnRope { get; private set; }

        public bool IsFlying { get; private set; }

        public bool IsStartedToPlay { get; private set; }
        public int BananaCount { get { return _bananaCount; } }
        public int PassedLevelCount { get; private set; }

        public bool InfiniteRunMode
        {
            get
            {
                // There is no level controller in infinite-run mode, so its absence alone selects
                // the mode; many branches below rely on this instead of the current episode.
                return QuadaLia.Instance.LevelController == null;
            }
        }

        public DeathReason LastDeathReason { get; private set; }

        public bool IsMortal = true;
        public bool First = true;
        [HideInInspector]
        public bool Started;

        public Camera2DFollow Camera;
        public bool IsInputBlocked;
        public bool IsPressed;
        public bool IsQuadaliaFlying;

        [HideInInspector]
        public ObscuredInt DeathCount;

        /// <summary>
        /// Wrapped in ObscuredInt; the getter and setter above read and write it through
        /// ObscuredPrefs under "TotalScore".
        /// </summary>
        private ObscuredInt _totalScore;
        private ObscuredInt _bananaCount;
        private Rigidbody2D _actorRigidbody;
        private GameObject _rope;
        private Transform _lastTargetTransform;
        private float _vertical;
        private float _horizontal;
        private Vector2 _tempVelocity;
        private bool _inDragArea;
        /// <summary>
        /// Set once the time runs out outside the first area; while true, a press plays an arm
        /// animation instead of creating a rope.
        /// </summary>
        private bool _effectFinished;
        /// <summary>
        /// True while the character is inside the first shoot area, where the rope cannot be
        /// shortened and running out of time kills at once.
        /// </summary>
        private bool _inFirstArea = true;
        private bool _powerUpUsed;
        /// <summary>
        /// Set by Die and cleared by EatBanana; while set, finish and drop areas are ignored.
        /// </summary>
        private bool _die;
        private bool _bananaDisabled;
        /// <summary>
        /// Records that the time ran out, so a later death from anything except fire or a pendulum
        /// is reported as a time death.
        /// </summary>
        private bool _timeWasFinished;
        private bool _gameStarted;
        /// <summary>
        /// Guards the end-of-level banana so a second trigger in the same try does not count the
        /// level twice.
        /// </summary>
        private bool _isLevelEnded;

        private PowerUpController _powerUpController;
        private RopeController _ropeController;
        private LevelController _levelController;
        private UIController _uiController;

        /// <summary>
        /// Tumbles in a row; reset by any slow release and by RestartPlayer.
        /// </summary>
        private int _tumbleSerieCount = 0;
        private int _totalTumbleCount = 0;
        private int _tumbleCount;

        /// <summary>
        /// X position where the current jump started; ControlJumpDistance measures from here, and
        /// each release, restart or walk step moves it.
        /// </summary>
        private float _jumpStartX;
        /// <summary>
        /// True from when the jump distance passes 20 until StopJumping; it selects between
        /// starting and updating the UI jump display.
        /// </summary>
        private bool isJumping;

        public void Awake()
        {
            _rope = Rope;

            _actorRigidbody = GetComponent<Rigidbody2D>();
            CharacterAudioController = GetComponent<CharacterAudioController>();

            if (_rope != null)
            {
                // The rope's controller is cached here; OnEnable subscribes to it right after
                // Awake.
                _ropeController = _rope.GetComponent<RopeController>();
            }
        }

        public void Start()
        {
            _uiController = QuadaLia.Instance.UiController;
            _levelController = QuadaLia.Instance.LevelController;
            _powerUpController = QuadaLia.Instance.PowerUpController;

            // A missing "firstTime" key marks a first run, which starts with 20 bananas and zero
            // deaths; later runs load both values from ObscuredPrefs.
            if (!PlayerPrefs.HasKey("firstTime"))
            {
                _bananaCount = 20;
                DeathCount = 0;
                PlayerPrefs.SetInt("firstTime", 1);
                ObscuredPrefs.SetInt("Banana", _bananaCount);
                ObscuredPrefs.SetInt("DeathCount", DeathCount);
            }
            else
            {
                _bananaCount = ObscuredPrefs.GetInt("Banana");
                DeathCount = ObscuredPrefs.GetInt("DeathCount");
            }

            _uiController.SetBananaCountText(_bananaCount, false);
            // The character always starts on the welcome screen, waiting for the first press.
            WelcomeMenu();
        }

        private void OnAllGameDataFileOperationsCompleted()
        {
            // Only on a first-level player whose count is still exactly the first-run 20 is it
            // replaced with Constants.UserInitialBananaCount, so bananas already earned or spent
            // are kept.
            if (QuadaLia.Instance.MaxAchievedLevel == 1)
            {
                if (_bananaCount == 20)
                {
                    _bananaCount = Constants.UserInitialBananaCount;
                    _uiController.SetBananaCountText(_bananaCount, false);
                    ObscuredPrefs.SetInt("Banana", _bananaCount);
                }
            }
        }

        private void OnEnable()
        {
            QuadaLia.EpisodeStarted += EpisodeStarted;
            QuadaLia.AllGameDataFileOperationsCompleted += OnAllGameDataFileOperationsCompleted;
            // _ropeController comes from Awake, so this throws if Rope was not assigned.
            _ropeController.CollideWithDanger += RopeCollidedWithDanger;
        }

        public void OnDisable()
        {
            QuadaLia.EpisodeStarted -= EpisodeStarted;
            QuadaLia.AllGameDataFileOperationsCompleted -= OnAllGameDataFileOperationsCompleted;
            _ropeController.CollideWithDanger -= RopeCollidedWithDanger;
            // LevelStarted is only subscribed when an episode other than infinite run starts, so
            // it is only removed when a level controller exists.
            if (!InfiniteRunMode)
            {
                LevelController.LevelStarted -= LevelStarted;
            }
        }

        private void Update()
        {
            // Runs every frame so the jump display follows the character even while input is
            // blocked.
            UpdateJump();
            // The Space key does the same as touch: it leaves the welcome screen, attaches a rope,
            // or releases the current rope with the release animation.
            if (Input.GetKeyDown(KeyCode.Space) && !IsInputBlocked)
            {
                if (CurrentState == States.WaitingToStart)
                {
                    Camera.FollowModeOn();
                    CurrentState = States.Playing;
                    _uiController.PlayCanvas.gameObject.SetActive(true);
                    QuadaLia.Instance.LevelController.PassWelcomeScreen();
                }
                else
                {
                    if (!OnRope)
                    {
                        if (!_effectFinished)
                        {
                            CreateRope();
                        }
                        else
                        {
                            ActorAnimator.Play("sagKolAtla", -1, 0.0f);
                        }
                    }
                    else
                    {
                        RemoveRope(true);
                    }
                }
            }

            float h = Input.GetAxis("Horizontal");
            // Axis values are stored only when non-zero, so values set by Drag are not overwritten
            // by idle keyboard axes in the same frame.
            if (Math.Abs(h) > 0)
            {
                _horizontal = h;
            }

            float v = Input.GetAxis("Vertical");
            if (Math.Abs(v) > 0)
            {
                _vertical = v;
            }
        }

        public void FixedUpdate()
        {
            // Input is applied and then cleared on each physics step while on the rope; off the
            // rope the stored values are left alone.
            if (OnRope)
            {
                // Vertical input changes rope length only in infinite mode or on levels with
                // vertical control enabled.
                if (InfiniteRunMode || QuadaLia.Instance.LevelController.CurrentLevelData.VerticalEnabled)
                {
                    // In the first area negative vertical input is dropped, so the rope there can
                    // only move one way.
                    if (_inFirstArea && _vertical < 0)
                    {
                        _vertical = 0f;
                    }

                    _rope.GetComponent<RopeController>().ChangeRopeDistance(_vertical);
                }

                _vertical = 0;

                // Horizontal input pushes the swing with 50 times its value, for example 2000
                // units for a Drag across half the screen width.
                GetComponent<Rigidbody2D>().AddForce(new Vector2(50f * _horizontal, 0));

                _horizontal = 0;
            }
            else
            {
                Rigidbody2D rigidbody = GetComponent<Rigidbody2D>();
                float currentY = rigidbody.velocity.y;

                // While rising off the rope, a downward force is added that shrinks as the
                // character gets lower: multiplier = 6 − y, held at 1 or more. For example, at y =
                // 2 with upward speed 10, the multiplier is 4 and the force is −25·10/16 ≈ −15.6.
                if (currentY > 0)
                {
                    Vector2 newForce;
                    newForce = new Vector2();
                    float multiplier = 6 - transform.position.y;

                    if (multiplier < 1)
                        multiplier = 1;

                    newForce.y = (-25 * currentY) / Mathf.Pow(multiplier, 2);

                    if (newForce.y > 500)
                        newForce.y = 500;


                    GetComponent<Rigidbody2D>().AddForce(newForce);
                }
            }

            // A body that has almost stopped goes back to the idle animation state, unless it is
            // being carried by flight.
            if (_actorRigidbody.velocity.magnitude < 0.001f && !IsQuadaliaFlying)
            {
                ActorAnimator.SetInteger("State", 0);
            }

            // Horizontal speed is held between −30 and 60; vertical speed is left unchanged.
            if (_actorRigidbody.velocity.x > 60)
            {
                _actorRigidbody.velocity = new Vector2(60, _actorRigidbody.velocity.y);
            }
            else if (_actorRigidbody.velocity.x < -30)
            {
                _actorRigidbody.velocity = new Vector2(-30, _actorRigidbody.velocity.y);
            }

            // Inside the drop area forward motion is slowed by a force of vx²/8 on both axes, for
            // example vx = 20 gives (−50, −50).
            if (_inDragArea)
            {
                if (_actorRigidbody.velocity.x > 0)
                {
                    float drag = Mathf.Pow(_actorRigidbody.velocity.x, 2) / 8;
                    _actorRigidbody.AddForce(new Vector2(-drag, -drag));
                }
            }
        }

        void OnLevelWasLoaded(int level)
        {

        }

        private void WelcomeMenu()
        {
            CurrentState = States.WaitingToStart;
        }

        private void RopeCollidedWithDanger()
        {
            RemoveRope(true);
        }

        #region Powerup

        /// <summary>
        /// Clears the time-out and death flags and unblocks input, so the next press creates a rope
        /// again; with the banana system off it also resets the animation to idle.
        /// </summary>
        public void EatBanana()
        {
            if (_bananaDisabled)
            {
                _effectFinished = false;
                _die = false;

                IsInputBlocked = false;
                ActorAnimator.Play("idle");
            }
            else
            {
                _effectFinished = false;
                _die = false;

                IsInputBlocked = false;
            }
        }

        #endregion

        /// <summary>
        /// Puts the character back at the start for a new try: it raises CharacterRestarted first,
        /// drops the rope without the release animation, zeroes motion and jump tracking, and
        /// resets the timers.
        /// </summary>
        public void RestartPlayer(bool eat = false)
        {
			if (CharacterRestarted != null) 
			{
				CharacterRestarted ();
			}

            RemoveRope(false);
            transform.position = InitialStartPosition;
            _actorRigidbody.velocity = Vector2.zero;
            // Zeroing the saved velocity makes a later Defreeze restore a standstill instead of
            // the speed from the last try.
            _tempVelocity = Vector2.zero;
            // Stopping by name only affects a Walk coroutine started with the string overload, as
            // ReachedTarget does.
            StopCoroutine("Walk");
            ActorAnimator.SetInteger("State", 0);
            _uiController.TimeDangerStop();

            if (!InfiniteRunMode)
            {
                QuadaLia.Instance.LevelController.ResetTimer();
                QuadaLia.Instance.LevelController.EnableTimePowerUp(false);
            }
            else
            {
                if (QuadaLia.Instance.InfiniteRunnerController != null)
                {
                    QuadaLia.Instance.InfiniteRunnerController.ResetTimer();
                }
            }

            _tumbleCount = 0;
            _tumbleSerieCount = 0;

            _jumpStartX = transform.position.x;
            IsMortal = true;
            _inDragArea = false;

            IsStartedToPlay = false;

            _isLevelEnded = false;

            _timeWasFinished = false;

            // Powerup usage and the started flag are cleared after the optional EatBanana, so the
            // next rope starts a fresh try.
            if (First)
                First = false;
            if (eat)
                EatBanana();
            if (InfiniteRunMode)
            {
                _effectFinished = false;
                _die = false;
            }
            _powerUpUsed = false;
            _gameStarted = false;
            if (!InfiniteRunMode)
            {
                _uiController.ShowPowerups();
                _uiController.ShowReplayFailButton();
                _levelController.HalfTime(false);
            }

            // Any hazard group halted by a power-up is restarted through its start event and its
            // flag cleared; ControlPowerUpsActive then stops again those whose power-up is still
            // in use.
            if (QuadaLia.Instance.PowerUpController.IsFireStopped)
            {
                QuadaLia.Instance.FireStartFireEvent();
                QuadaLia.Instance.PowerUpController.IsFireStopped = false;
            }

            if (QuadaLia.Instance.PowerUpController.IsSwingsStopped)
            {
                QuadaLia.Instance.FireStartSwingsEvent();
                QuadaLia.Instance.PowerUpController.IsSwingsStopped = false;
            }

            if (QuadaLia.Instance.PowerUpController.IsBatStopped)
            {
                QuadaLia.Instance.FireStartBatEvent();
                QuadaLia.Instance.PowerUpController.IsBatStopped = false;
            }

            if (QuadaLia.Instance.PowerUpController.IsSpearStopped)
            {
                QuadaLia.Instance.FireStartSpearEvent();
                QuadaLia.Instance.PowerUpController.IsSpearStopped = false;
            }

            ControlPowerUpsActive();
        }

        #region Walking

        /// <summary>
        /// Runs on entering the finish area. IsMortal is cleared before the Walking check, so a
        /// repeated finish trigger still keeps the character safe without restarting the walk.
        /// </summary>
        private void ReachedTarget()
        {
            IsMortal = false;

            if (CurrentState == States.Walking) return;
            CurrentState = States.Walking;

            IsInputBlocked = true;

            RemoveRope(true);
            _uiController.TimeDangerStop();

            _actorRigidbody.velocity = Vector2.zero;
            // A kinematic body ignores forces, so the Walk coroutine can move the transform
            // directly.
            GetComponent<Rigidbody2D>().isKinematic = true;

            // InfiniteRunMode is passed as the walk's camera-follow flag, so infinite runs walk
            // faster with the camera following.
            StartCoroutine("Walk", InfiniteRunMode);
            // go down to ground

            if (InfiniteRunMode) return;
            // In level mode the character is tweened down to a fixed local height over 0.1 s: 1.43
            // on River levels below 5, 2.81 elsewhere.
            if (_levelController.Episode == EpisodeTypes.River && _levelController.CurrentLevel < 5)
                LeanTween.moveLocalY(gameObject, 1.43f, 0.1f);
            else
                LeanTween.moveLocalY(gameObject, 2.81f, 0.1f);
        }

        /// <summary>
        /// Walks right until CurrentState leaves Walking, which PrepareForLevel or the StopArea
        /// trigger does.
        /// </summary>
        private IEnumerator Walk(bool cameraFollow = false)
        {
            yield return new WaitForSeconds(0.3f);
            Camera.IsCameraFollow(cameraFollow);
            ActorAnimator.SetInteger("State", 4);
            // The collider becomes a trigger so that while walking it only sets off area triggers
            // instead of hitting things.
            GetComponent<BoxCollider2D>().isTrigger = true;
            float walkSpeed = cameraFollow ? 12 : 6f;
            while (CurrentState == States.Walking)
            {
                // Moving the jump start each frame keeps the walk from being shown as a jump.
                ResetJumpStart();
                transform.Translate(walkSpeed * Time.smoothDeltaTime, 0, 0);
                yield return null;
            }
        }

        #endregion
        public enum States
        {
            Walking,
            Playing,
            WaitingToStart
        }

        /// <summary>
        /// Undoes the walk setup for the next level: it turns physics and collisions back on, shows
        /// the last end banana again and makes the character mortal, but keeps the welcome state if
        /// it is still waiting.
        /// </summary>
        public void PrepareForLevel()
        {
            _gameStarted = false;
            if (CurrentState != States.WaitingToStart)
                CurrentState = States.Playing;
            ActorAnimator.SetInteger("Walk", 0);
            GetComponent<Rigidbody2D>().isKinematic = false;
            GetComponent<BoxCollider2D>().isTrigger = false;
            if (_lastTargetTransform != null)
            {
                _lastTargetTransform.gameObject.SetActive(true);
            }
            IsMortal = true;
            Camera.EqualsTransform();
        }

        public void ActivateBananaSystem()
        {
            if (_bananaDisabled)
            {
                _uiController.ShowBananaBar();
                _bananaDisabled = false;
            }
        }

        /// <summary>
        /// Every step here, including the Died event, runs only when Died has at least one
        /// subscriber.
        /// </summary>
        public void Die(DeathReason reason)
        {
            if (Died != null)
            {
                // The score is (x + 30) / 10, cut to an integer and clamped to 0–24: x = −28 gives
                // 0, x = 100 gives 13, x = 250 would give 28 and becomes 24.
                float x = transform.position.x + 30;
                int point = (int)(x / 10);
                if (point > 24)
                {
                    point = 24;
                }
                else if (point < 0)
                {
                    point = 0;
                }

                // Once the time has run out, any death other than fire or a pendulum is reported
                // as a time death.
                if (reason != DeathReason.Fire && reason != DeathReason.Pendulum && _timeWasFinished)
                {
                    LastDeathReason = DeathReason.Time;
                }
                else
                {
                    LastDeathReason = reason;
                }
                IsPressed = false;
                _die = true;

                ActorAnimator.Play("idle");
                ActorAnimator.SetInteger("State", 0);

                Died(LastDeathReason, point);
                // Stops the pending delayed time death so it does not fire a second Died.
                StopCoroutine("DieInTime");

                StopJumping();
            }
        }

        /// <summary>
        /// Returns zero on the rope or while flying; otherwise it returns the x distance since the
        /// last jump-start reset, which can be negative.
        /// </summary>
        public float ControlJumpDistance()
        {
            float jumpDistance = 0;
            if (!OnRope && !IsFlying)
            {
                jumpDistance = transform.position.x - _jumpStartX;
            }
            return jumpDistance;
        }

        public void ResetJumpStart()
        {
            _jumpStartX = transform.position.x;
        }

        private void UpdateJump()
        {
            var jumpDistance = ControlJumpDistance();
            // Rounded to one decimal: 23.46 → 234.6 → 235 → 23.5.
            var distanceValue = Mathf.Round(jumpDistance * 10) / 10f;
            if (isJumping)
            {
                _uiController.UpdateJump(distanceValue);
            }
            else if (distanceValue > 20)
            {
                isJumping = true;
                _uiController.StartJump();
            }
        }

        #region PowerUpControl

        /// <summary>
        /// Re-applies the power-ups in use at the start of a try; it does nothing in infinite mode.
        /// </summary>
        private void ControlPowerUpsActive()
        {
            if (QuadaLia.Instance.LevelController == null)
                return;
            bool isTimer = false;
            if (_powerUpController.IsPowerUpUsed(PowerUpTypes.ExtraTime))
            {
                _powerUpController.AddExtraTime();
                isTimer = true;
            }

            if (_powerUpController.IsPowerUpUsed(PowerUpTypes.StopSwing))
            {
                _powerUpController.StopSwings();
            }

            if (_powerUpController.IsPowerUpUsed(PowerUpTypes.StopFire))
            {
                _powerUpController.StopFire();
            }

            if (_powerUpController.IsPowerUpUsed(PowerUpTypes.JawStopper))
            {
                _powerUpController.StopSpear();
            }

            if (_powerUpController.IsPowerUpUsed(PowerUpTypes.NoBats))
            {
                _powerUpController.StopBats();
            }

            if (_powerUpController.IsPowerUpUsed(PowerUpTypes.TutanBird))
            {
                // The head-start power-up leaves the first area, enables half time, and moves the
                // character to the level's head-start target. The time bar is pre-filled to 1 −
                // (2/5 of the level time) / level time, with 5 s added to the total if extra time
                // is also used. For example, 30 s gives 1 − 12/30 = 0.6, or 1 − 12/35 ≈ 0.66 with
                // extra time.
                SetRopeFirstData(false);
                _levelController.HalfTime(true);
                var fullTime = Constants.LevelTimes[LevelController.GetAchievedLevel(_levelController.CurrentLevel, _levelController.Episode)];
                var time = fullTime / 5f * 2;
                if (isTimer) fullTime += 5;
                _uiController.SetTimeBarFillAmount(1 - time / fullTime);
                transform.position = new Vector3(_levelController.CurrentLevelData.HeadStartTarget.position.x, transform.position.y, transform.position.z);
                // Measures the jump from the head-start position, so the jump does not count the
                // distance skipped.
                _jumpStartX = transform.position.x;
            }
        }

        public void StopJumping()
        {
            isJumping = false;
            _uiController.StopJump();
        }

        #endregion

        #region Controls

        /// <summary>
        /// Touch press: it sets IsPressed, and outside the welcome state it attaches a rope unless
        /// already on one or input is blocked.
        /// </summary>
        public void Pressed()
        {
            IsPressed = true;
            if (CurrentState == States.WaitingToStart)
            {
                if (!IsInputBlocked)
                { }
            }
            else
            {
                if (!OnRope && !IsInputBlocked)
                {
                    if (!_effectFinished)
                    {
                        CreateRope();
                    }
                    else
                    {
                        ActorAnimator.Play("sagKolAtla", -1, 0.0f);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Re-subscribing after removing keeps a single LevelStarted handler across repeated
        /// episodes. The camera is looked up again by the MainCamera tag each episode.
        /// </summary>
        private void EpisodeStarted(EpisodeTypes episodeTypes)
        {
            if (episodeTypes != EpisodeTypes.InfiniteRun)
            {
                _levelController = QuadaLia.Instance.LevelController;
                LevelController.LevelStarted -= LevelStarted;
                LevelController.LevelStarted += LevelStarted;
            }
            Camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera2DFollow>();
        }

        /// <summary>
        /// Each new level clears the started flag and the time-out state, so the next rope starts
        /// the timer.
        /// </summary>
        private void LevelStarted(EpisodeTypes episodeTypes, int level)
        {
            _gameStarted = false;
            EatBanana();
        }


        /// <summary>
        /// Leaves the welcome screen by touch, and also restores the velocity saved by Freeze.
        /// </summary>
        public void PassWelcomeScreen()
        {
            Camera.FollowModeOn();
            CurrentState = States.Playing;
            _uiController.PlayCanvas.gameObject.SetActive(true);
            IsInputBlocked = false;
            Defreeze();
            _uiController.MainMenuManager.HideNow();
        }

        /// <summary>
        /// Scales a screen drag so that a full-height swipe gives 20 vertical units and a
        /// full-width swipe 80 horizontal units; FixedUpdate uses these only while on the rope.
        /// </summary>
        public void Drag(Vector2 delta)
        {
            _vertical = delta.y / Screen.height * 20;
            _horizontal = delta.x / Screen.width * 80;
        }

        public void Release()
        {
            IsPressed = false;
            if (OnRope)
            {
                // While Time.timeScale is zero, releasing the touch keeps the rope attached.
                if (Math.Abs(Time.timeScale) > Single.Epsilon)
                {
                    RemoveRope(true);
                }
            }
        }

        #region RopeControl

        /// <summary>
        /// Clears input left over from the last swing, switches to the rope animation and lets the
        /// rope controller attach; the value it returns sets the rope sound.
        /// </summary>
        private void CreateRope()
        {
            _vertical = 0f;
            _horizontal = 0f;
            ActorAnimator.SetInteger("State", 1);
            OnRope = true;


            float swingsHigh = _ropeController.CreateRealTime(transform);
            CharacterAudioController.PlayCreateRopeAudio(swingsHigh);

            // Only the first rope of a try starts the level or infinite-run timer and raises
            // GameIsStarted.
            if (!IsStartedToPlay)
            {
                IsStartedToPlay = true;
                if (!InfiniteRunMode)
                {
                    _levelController.StartTimer();
                }
                else
                {
                    QuadaLia.Instance.InfiniteRunnerController.StartTimer();
                }

                _gameStarted = true;
                if (GameIsStarted != null)
                {
                    GameIsStarted();
                }
            }

            StopJumping();
        }

        /// <summary>
        /// Keeps the rope controller's first-area flag and _inFirstArea in step.
        /// </summary>
        private void SetRopeFirstData(bool first)
        {
            _rope.GetComponent<RopeController>().First = first;
            _inFirstArea = first;
        }

        /// <summary>
        /// Detaches the rope. With anim false it stops there; with anim true it also starts jump
        /// measuring and picks the release animation.
        /// </summary>
        public void RemoveRope(bool anim)
        {
            if (_rope == null) return;

            ActorAnimator.SetInteger("Space", 0);
            _rope.GetComponent<RopeController>().Remove();
            OnRope = false;

            if (!anim) return;


            _jumpStartX = transform.position.x;
            // A release faster than 15 units with input allowed counts as a tumble (state 2) and
            // adds to all tumble counters; a slower one (state 3) breaks the tumble series.
            if (_actorRigidbody.velocity.magnitude > 15 && !IsInputBlocked)
            {
                CharacterAudioController.PlayTurnAudio();
                ActorAnimator.SetInteger("State", 2);
                _tumbleCount++;
                _totalTumbleCount++;
                _tumbleSerieCount++;
            }
            else
            {
                ActorAnimator.SetInteger("State", 3);
                _tumbleSerieCount = 0;
            }
        }

        #endregion

        /// <summary>
        /// Saves and zeroes the velocity and makes the body kinematic; Defreeze restores the saved
        /// velocity, so the two calls must be paired in that order.
        /// </summary>
        public void Freeze()
        {
            _tempVelocity = _actorRigidbody.velocity;
            _actorRigidbody.velocity = Vector2.zero;
            _actorRigidbody.isKinematic = true;
        }

        public void Defreeze()
        {
            _actorRigidbody.isKinematic = false;
            _actorRigidbody.velocity = _tempVelocity;
        }

        /// <summary>
        /// Physical hits kill only while mortal. Water and the Dead or Danger tags always kill; a
        /// Block needs a relative speed over 8 and a Pendulum over 2, so a block hit at speed 5 is
        /// survived.
        /// </summary>
        private void OnCollisionEnter2D(Collision2D colision)
        {
            if (IsMortal)
            {
                if (colision.transform.tag == "Water")
                {
                    CharacterAudioController.PlayWaterAudio();
                    Die(DeathReason.Water);
                }
                else if (colision.transform.tag == "Dead" || colision.transform.tag == "Danger"
                    || (colision.transform.tag == "Block" && colision.relativeVelocity.magnitude > 8f)
                    || (colision.transform.tag == "Pendulum" && colision.relativeVelocity.magnitude > 2f))
                {
                    CharacterAudioController.PlayStoneImpactAudio();
                    if (colision.transform.tag == "Pendulum")
                    {
                        Die(DeathReason.Pendulum);
                    }
                    else
                    {
                        Die(DeathReason.Block);
                    }
                }
            }
        }

        /// <summary>
        /// Areas are told apart by object name, and the Dead and Fire tags are checked last;
        /// nothing here runs while the character is flying.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D col2D)
        {
            if (IsQuadaliaFlying)
            {
                return;
            }
            // The finish counts only if the character is not already dying; it also cancels a
            // pending delayed time death.
            if (col2D.name == "FinishArea" && !_die)
            {
                IsMortal = false;
                _inDragArea = false;
                ReachedTarget();
                StopCoroutine("DieInTime");
                if (!InfiniteRunMode)
                {
                    _uiController.CloseGamePanel();
                }
                if (InfiniteRunMode)
                {
                    QuadaLia.Instance.InfiniteRunnerController.ResetTimer();
                }
            }
            else if (col2D.name == "Banana")
            {
                if (_isLevelEnded)
                {
                    return;
                }

                // The end banana marks the level as ended before anything else, and the level
                // counts as passed and Succeeded fires even if its sprite was already hidden.
                _isLevelEnded = true;
                Banana banana = col2D.GetComponent<Banana>();
                SpriteRenderer bananaSpriteRenderer = col2D.GetComponent<SpriteRenderer>();

                // The reward is given only while the sprite is visible; hiding it stops a second
                // collection, and PrepareForLevel shows the object again later.
                if (bananaSpriteRenderer.enabled)
                {
                    bananaSpriteRenderer.enabled = false;
                    CollectBanana(banana.Amount);
                    banana.ShowText();
                    _lastTargetTransform = col2D.transform;
                    CharacterAudioController.PlayEndBananaAudio();
                    if (_levelController != null)
                    {
                        int index = _levelController.GetBananaIndexOnThisLevel(col2D.transform);
                        _levelController.TakeBanana(index);
                    }
                }

                PassedLevelCount++;
                if (Succeeded != null)
                {
                    Succeeded();
                }

            }
            else if (col2D.name == "Banana1" || col2D.name == "Banana2" || col2D.name == "BananaX")
            {
                // Ordinary bananas are collected and disabled at once, and the level controller
                // records which one was taken.
                Banana banana = col2D.GetComponent<Banana>();
                CollectBanana(banana.Amount);
                banana.ShowText();
                CharacterAudioController.PlayBananaAudio();
                col2D.gameObject.SetActive(false);
                if (_levelController != null)
                {
                    int index = _levelController.GetBananaIndexOnThisLevel(col2D.transform);
                    _levelController.TakeBanana(index);
                    _levelController.SetBananaData();
                }
            }
            else if (col2D.name == "Banana-T1" || col2D.name == "Banana-T2"
                || col2D.name == "Banana-TU" || col2D.name == "Banana-TB")
            {
                // Tutorial bananas give no count here; the whole parent object is hidden and the
                // tutorial is told which one was taken.
                col2D.gameObject.SendMessage("ShowText");
                CharacterAudioController.PlayBananaAudio();
                col2D.transform.parent.gameObject.SetActive(false);

                TutorialActions.TutorialBananaTaken(col2D.name);
            }
            else if (col2D.name == "HideArea")
            {
                // In level mode the character is moved far off screen; in infinite mode only its
                // mesh is hidden until TunnelEnd shows it again.
                if (!InfiniteRunMode)
                {
                    transform.position = new Vector3(-1000f, 1000f, 0f);
                }
                else
                {
                    ActorAnimator.GetComponent<MeshRenderer>().enabled = false;
                }
            }
            else if (col2D.name == "TunnelEnd")
            {
                if (!InfiniteRunMode) return;
                QuadaLia.Instance.InfiniteRunnerController.MapCompleted();
                _uiController.LongJumpText.color = new Color32(224, 130, 131, 0);
                ActorAnimator.GetComponent<MeshRenderer>().enabled = true;
            }
            else if (col2D.name == "StopArea")
            {
                // Ends the infinite-run walk and makes the character ready to play the next
                // generated map with fresh time.
                if (!InfiniteRunMode) return;
                StopCoroutine("Walk");
                QuadaLia.Instance.InfiniteRunnerController.MapGenerator.UpdateTimeLimit();
                ActorAnimator.Play("idle");
                ActorAnimator.SetInteger("State", 0);
                _effectFinished = false;
                IsMortal = true;
                _inDragArea = false;
                IsInputBlocked = false;
                IsStartedToPlay = false;
                CurrentState = States.Playing;
                GetComponent<Rigidbody2D>().isKinematic = false;
                GetComponent<BoxCollider2D>().isTrigger = false;
            }
            else if (col2D.name == "FirstShootArea")
            {
                // Entering the first area sets the rope's first-area state and measures the rope
                // length from the current position.
                SetRopeFirstData(true);
                _rope.GetComponent<RopeController>().SetRopeDistanceBetweenActor(transform.position);
                ActorAnimator.SetInteger("State", 0);
            }
            else if (col2D.name == "DropArea" && !_die)
            {
                // The drop area ends control: the rope is dropped without the release animation,
                // and the character becomes immortal with input blocked while FixedUpdate applies
                // drag.
                if (OnRope)
                {
                    RemoveRope(false);
                }
                ResetJumpStart();
                _uiController.LongJumpText.color = new Color32(224, 130, 131, 0);
                IsMortal = false;
                IsInputBlocked = true;
                _inDragArea = true;
            }
            else if (col2D.tag == "Dead" && IsMortal)
            {
                CharacterAudioController.PlayStoneImpactAudio();
                Die(DeathReason.Block);
            }
            else if (col2D.tag == "Fire" && IsMortal)
            {
                CharacterAudioController.PlayFireDeadAudio();
                Die(DeathReason.Fire);
            }
        }

        void OnTriggerStay2D(Collider2D col2D)
        {
            if (IsQuadaliaFlying)
            {
                return;
            }
            // Keeps the idle animation state while resting in the finish or first area.
            if (col2D.name == "FinishArea" || col2D.name == "FirstShootArea")
            {
                ActorAnimator.SetInteger("State", 0);
            }
        }

        void OnTriggerExit2D(Collider2D col2D)
        {
            if (col2D.name == "FirstShootArea")
            {
                SetRopeFirstData(false);
            }
            else if (col2D.name == "DropArea")
            {
                _inDragArea = false;
            }
        }

        /// <summary>
        /// Adds to the count, saves it and shows the change; level banana data is refreshed only
        /// outside infinite runs and when setBananaData is true.
        /// </summary>
        public void CollectBanana(int numberOfBanana, bool setBananaData = true)
        {
            _bananaCount += numberOfBanana;
            ObscuredPrefs.SetInt("Banana", _bananaCount);
            _uiController.SetBananaCountText(_bananaCount, true, numberOfBanana);
            if (QuadaLia.Instance.CurrentEpisode != EpisodeTypes.InfiniteRun && setBananaData)

                _levelController.SetBananaData();
        }

        public int GetBananaCount()
        {
            return _bananaCount;
        }

        /// <summary>
        /// Negative values are stored as 0.
        /// </summary>
        public void SetBananaCount(int bananaCount)
        {
            _bananaCount = bananaCount;
            if (_bananaCount < 0)
            {
                _bananaCount = 0;
            }
            ObscuredPrefs.SetInt("Banana", _bananaCount);
            _uiController.SetBananaCountText(_bananaCount, true);
        }

        /// <summary>
        /// Removes one banana, never going below 0, and shows the −1 change.
        /// </summary>
        public void ReduceBanana()
        {

            _bananaCount--;
            if (_bananaCount < 0)
            {
                _bananaCount = 0;
            }
            ObscuredPrefs.SetInt("Banana", _bananaCount);
            _uiController.SetBananaCountText(_bananaCount, true, -1, 0.25f);
        }

        public void ResetAnimation()
        {
            ActorAnimator.Play("idle");
            ActorAnimator.SetInteger("State", 0);
        }

        public void ResetLevelEndedBoolean()
        {
            _isLevelEnded = false;
        }

        public void StartFlying()
        {
            IsFlying = true;
        }

        public void StopFlying()
        {
            IsFlying = false;
            _jumpStartX = transform.position.x;
        }

        /// <summary>
        /// Called when the time runs out; it does nothing while immortal. In the first area death
        /// comes at once; elsewhere the rope is dropped and a time death follows 2 s later unless
        /// the finish or another death comes first.
        /// </summary>
        public void BananaEffectFinished()
        {
            if (!IsMortal)
            {
                return;
            }

            _timeWasFinished = true;

            if (_inFirstArea)
            {
                Die(DeathReason.Time);
            }
            else
            {
                _effectFinished = true;
                RemoveRope(true);
                StartCoroutine("DieInTime");
            }
        }

        /// <summary>
        /// Started and stopped by name, so Die and the finish area can cancel it with
        /// StopCoroutine("DieInTime").
        /// </summary>
        private IEnumerator DieInTime()
        {
            yield return new WaitForSeconds(2f);
            Die(DeathReason.Time);
        }

        public bool IsPowerupUsed()
        {
            return _powerUpUsed;
        }

        public void UsePowerup()
        {
            _powerUpUsed = true;
        }

        public bool IsGameStarted()
        {
            return _gameStarted;
        }

        /// <summary>
        /// Turning the banana system off also changes EatBanana so that it resets the animation to
        /// idle.
        /// </summary>
        public void DisableBananaSystem()
        {
            _bananaDisabled = true;
            _uiController.HideBananaBar();
        }
    }
}
