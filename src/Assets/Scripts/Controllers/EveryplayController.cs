/*
 * Connects the Everyplay recording plugin to the game's flow. OnEnable subscribes to plugin
 * readiness, character deaths and the four UI panel events, and OnDisable removes the same
 * handlers. Opening the pause or tutorial panel pauses a running recording, and closing it resumes
 * the recording shortly afterwards. Opening the victory panel writes level metadata and schedules
 * a stop through the shared _stopLater flag, which StartRecord and StopRecord clear to cancel that
 * pending stop. Plugin callbacks are attached just before the call that raises them and detach
 * themselves on first use, so each one runs once per request.
 */
using System;
using Assets.Dranolio.PanLog;
using OrbCreationExtensions;
using UnityEngine;
using OneSignalPush.MiniJSON;

namespace Assets.Scripts.Controllers
{
	/// <summary>
	/// MonoBehaviour reached through QuadaLia.Instance; its panel handlers and the public
	/// start/stop/play methods are the only places that drive the Everyplay recording state.
	/// </summary>
	public class EveryplayController : MonoBehaviour 
	{
		/// <summary>
		/// Logger tagged "Everyplay" at Warning level, so the plain Write calls below may be
		/// filtered while the Warning calls are meant to show the main state changes.
		/// </summary>
		readonly PanLog _log = new PanLog("Everyplay", DebugLevels.Warning);

		private UIController _uiController;

        private float _startTime;
        private int _frameCount;
        /// <summary>
        /// While true, Update adds one to _frameCount every frame.
        /// </summary>
        private bool _countFrame;
		/// <summary>
		/// Set by StopRecordLater and cleared by StartRecord and StopRecord; the delayed callback
		/// stops recording only if the flag is still set when it fires.
		/// </summary>
		private bool _stopLater;

		/// <summary>
		/// Raised with true after microphone permission is granted and the face cam session has
		/// been asked to start.
		/// </summary>
		public event Action<bool> FacecamIsReady;

		/// <summary>
		/// Mirrors the last value passed by Everyplay's ReadyForRecording event; false until that
		/// event arrives.
		/// </summary>
		public bool CanRecord { get; private set; }

        public EveryplayController()
        {
            CanRecord = false;
        }

		private void OnEnable()
		{
			// Device settings are passed to the plugin before any handler is attached.
			Everyplay.SetDisableSingleCoreDevices(true);
            
            Everyplay.SetLowMemoryDevice(true);
            // OnEnable subscribes to character and UI events through QuadaLia.Instance, so QuadaLia and
            // its controllers must exist before this component is enabled.
            _uiController = QuadaLia.Instance.UiController;

            Everyplay.ReadyForRecording += OnReadyForRecording;
			CharacterController.Died += CharacterDied;

			// Pausing 
			_uiController.PanelOpened += PanelOpened;
			_uiController.PanelOpening += PanelOpening;
			_uiController.PanelClosed += PanelClosed;
			_uiController.PanelClosing += PanelClosing;
            
		}

		/// <summary>
		/// Uses the _uiController cached in OnEnable, so it relies on OnEnable having run on the
		/// same instance.
		/// </summary>
		private void OnDisable()
		{
			Everyplay.ReadyForRecording -= OnReadyForRecording;
			CharacterController.Died -= CharacterDied;

			// Pausing 
			_uiController.PanelOpened -= PanelOpened;
			_uiController.PanelOpening -= PanelOpening;
			_uiController.PanelClosed -= PanelClosed;
			_uiController.PanelClosing -= PanelClosing;

		}

		private void Update()
		{
            if(_countFrame) {
                _frameCount++;
            }
		}

        public void VisitEveryPlay()
        {
            _log.Write("Visiting EveryPlay...");
            Everyplay.ShowWithPath("/feed/game");
        }
        
		/// <summary>
		/// Public so it can be attached to Everyplay.ReadyForRecording; it only stores the flag and
		/// does not start anything.
		/// </summary>
		public void OnReadyForRecording(bool enable) 
		{
            CanRecord = enable;
        }

		/// <summary>
		/// On a grant, places the face cam preview at the bottom left with sizes derived from
		/// screen height, then starts the session and raises FacecamIsReady; on a denial it only
		/// logs a warning.
		/// </summary>
		private void CheckForRecordingPermission(bool granted)
        {
            if (granted)
            {
				_log.Write("Permission Grant");   
                Everyplay.FaceCamSetPreviewOrigin(Everyplay.FaceCamPreviewOrigin.BottomLeft);
                // Example: with Screen.height 1080 the side width is RoundToInt(90) = 90 and each
                // offset below is RoundToInt(8.7) = 9 pixels.
                Everyplay.FaceCamSetPreviewSideWidth(Mathf.RoundToInt(Screen.height / 12f));
                Everyplay.FaceCamSetPreviewScaleRetina(true);
                Everyplay.FaceCamSetPreviewBorderColor(0.08f, 0.13f, 0.17f, 1.0f);
                Everyplay.FaceCamSetPreviewPositionX(Mathf.RoundToInt(Screen.height / 124f));
                Everyplay.FaceCamSetPreviewPositionY(Mathf.RoundToInt(Screen.height / 124f));
                StartFaceCamRecord();
				if (FacecamIsReady != null) FacecamIsReady(true);
            }
            else
            {
                _log.Warning("Microphone access was DENIED");   
            }
        }

		public void EnableFacecam()
		{
		}
        #region Events

        /// <summary>
        /// Resumes only when gameplay reopens directly after the pause panel. On victory, metadata
        /// is written only when a LevelController exists, and the stop is scheduled either way.
        /// </summary>
        private void PanelOpened(Panels panel)
        {
			if (panel == Panels.Gameplay && _uiController.PreviousPanel == Panels.Pause)
			{
				ResumeRecording();
			}
			else if (panel == Panels.Victory)
			{
                if (QuadaLia.Instance.LevelController != null) SetMetaData(true);
                _log.Write("Victory panel is opened. Recording will be stopped in 1.5 secs.");
				StopRecordLater(1.25f);
			}
        }

		/// <summary>
		/// Several calls schedule several callbacks; the first one to fire stops the recording and
		/// clears the flag, so the later ones do nothing.
		/// </summary>
		public void StopRecordLater(float time)
		{
            _log.Write("Stop Recording " + time + " seconds later");
            _stopLater = true;

			QuadaLia.Instance.DoAfterGivenTime(time, () =>
            {
				if (_stopLater) 
				{
                    _log.Write("Stopping automatically");
					StopRecord();
				}
			});
		}

        /// <summary>
        /// Reads QuadaLia.Instance.LevelController without a null check, so callers must ensure it
        /// exists, as PanelOpened does.
        /// </summary>
        public void SetMetaData(bool victory)
        {
            Everyplay.SetMetadata("level", QuadaLia.Instance.LevelController.CurrentLevel);
            Everyplay.SetMetadata("deathCount", QuadaLia.Instance.LevelController.FailCount);
            Everyplay.SetMetadata("score", QuadaLia.Instance.LevelController.CurrentScore);
            Everyplay.SetMetadata("episode", QuadaLia.Instance.LevelController.GetEpisodeTitle());
            Everyplay.SetMetadata("victory", victory);
        }

		private void CharacterDied(DeathReason deathReason, int diedInRegion)
		{
		}

        /// <summary>
        /// Pauses while the panel is still opening, so the pause or tutorial screen itself is not
        /// recorded.
        /// </summary>
        private void PanelOpening(Panels panel)
        {
            if (panel == Panels.Pause || panel == Panels.Tutorial)
            {
                _log.Write("Tutorial or pause screen opened. Pausing everyplay.");
                PauseRecording();
            }
        }

        private void PanelClosed(Panels panel)
        {
            if (panel == Panels.Pause || panel == Panels.Tutorial)
            {
                _log.Write("Tutorial or pause screen is closed. Resuming everyplay.");
                // Resume waits 0.03 seconds after the close; ResumeRecording still checks IsPaused
                // when it finally runs.
                QuadaLia.Instance.DoAfterGivenTime(0.03f, ()=> ResumeRecording());
                
            }

        }
        
        private void PanelClosing(Panels panel)
        {
        }
        #endregion

        #region Main Functions

		/// <summary>
		/// Does nothing when the plugin is unsupported or the game camera is off. If a recording is
		/// running, it stops that recording first, and StartRecordAsap calls StartRecord again on
		/// RecordingStopped, which then takes the start branch.
		/// </summary>
		public void StartRecord()
		{
			_log.Write("Start Record");

			if (!Everyplay.IsSupported())
			{
				return;
			}

            if (!QuadaLia.Instance.UiController.IsGameCamEnabled)
            {
                return;
            }

			// Cancels any stop pending from StopRecordLater so it cannot cut off the new
			// recording.
			_stopLater = false;
            if (Everyplay.IsRecording())
            {
                _log.Write("Everyplay is already recording. Stopping previous record.");
                Everyplay.RecordingStopped += StartRecordAsap;
                Everyplay.StopRecording();
                
            }
            else
            {
                _log.Warning("Everyplay is starting...");
                Everyplay.RecordingStarted += Everyplay_RecordingStarted;
                Everyplay.StartRecording();
            }
		}

        /// <summary>
        /// One-shot handler; it detaches itself so later starts do not log twice.
        /// </summary>
        private void Everyplay_RecordingStarted()
        {
            Everyplay.RecordingStarted -= Everyplay_RecordingStarted;

            _log.Warning("--- Everyplay is STARTED");
            
        }

        /// <summary>
        /// Starts a session only when none is running; the started and stopped handlers each detach
        /// on their first call.
        /// </summary>
        public void StartFaceCamRecord()
        {
            if (!Everyplay.FaceCamIsSessionRunning())
            {
                Everyplay.FaceCamSessionStarted += Everyplay_FaceCamSessionStarted;
                Everyplay.FaceCamSessionStopped += Everyplay_FaceCamSessionStopped;
                Everyplay.FaceCamStartSession();
            }
        }

        public void StopFaceCamRecord()
        {
        }

        private void Everyplay_FaceCamSessionStopped()
        {
            Everyplay.FaceCamSessionStopped -= Everyplay_FaceCamSessionStopped;
        }

        private void Everyplay_FaceCamSessionStarted()
        {
            Everyplay.FaceCamSessionStarted -= Everyplay_FaceCamSessionStarted;
            
        }

        /// <summary>
        /// Detaches before calling StartRecord so the restart cannot loop through this handler
        /// again.
        /// </summary>
        private void StartRecordAsap()
        {
            _log.Warning("--- Everplay STOPPED.  Starting recording again.");
            Everyplay.RecordingStopped -= StartRecordAsap;
            StartRecord();
        }


		/// <summary>
		/// No-op unless the plugin is supported and a recording is running.
		/// </summary>
		public void PauseRecording()
		{
            _log.Write("Everplay PAUSE");
            if (!Everyplay.IsSupported())
			{
				return;
			}

			if (!Everyplay.IsRecording()) return;
			Everyplay.PauseRecording();

            _log.Warning("Everplay PAUSED");
        }

		/// <summary>
		/// Checks IsPaused rather than IsRecording, so it only acts on a recording that was paused.
		/// </summary>
		public void ResumeRecording()
		{
            _log.Write("Everplay RESUME");
            if (!Everyplay.IsSupported())
			{
				return;
			}
			
			if (!Everyplay.IsPaused()) return;
			Everyplay.ResumeRecording();

            _log.Warning("Everplay RESUMED");
        }

		/// <summary>
		/// Clears _stopLater before the early returns, so any pending delayed stop is cancelled
		/// even when nothing is recording.
		/// </summary>
		public void StopRecord()
		{
            _stopLater = false;
            _log.Write("Everplay STOP");
            // Stop record
            if (!Everyplay.IsSupported())
			{
				return;
			}

			if (!Everyplay.IsRecording()) return;
			
			// Wait to be seen game cam recording
			QuadaLia.Instance.DoAfterGivenTime(0.25F, 
                ()=>
                {
					_log.Write("Waited 0.25 secs update to stop");
					
					// The recording state is checked again because it may have changed during the
					// 0.25 second wait.
					if (Everyplay.IsRecording())
					{
						_log.Write("Stopping record");
						Everyplay.RecordingStopped += Everyplay_RecordingStopped;
						Everyplay.StopRecording();
					}
				}
			);
		}

        private void Everyplay_RecordingStopped()
        {
            Everyplay.RecordingStopped -= Everyplay_RecordingStopped;
            _log.Warning("--- Everplay STOPPED");   
        }

		/// <summary>
		/// Character input stays blocked until the replay view closes and Everyplay_WasClosed
		/// unblocks it.
		/// </summary>
		public void PlayRecord()
		{
			QuadaLia.Instance.CharacterController.IsInputBlocked = true;
			Everyplay.WasClosed += Everyplay_WasClosed;
			Everyplay.PlayLastRecording();
		}

		private void Everyplay_WasClosed()
		{
			Everyplay.WasClosed -= Everyplay_WasClosed;
			QuadaLia.Instance.CharacterController.IsInputBlocked = false;
		}

		public bool IsRecording()
		{
			return Everyplay.IsRecording();
		}
		#endregion
    }
}
