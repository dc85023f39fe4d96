/*
 * Central scene component that holds the game's controllers, keeps progress values in
 * ObscuredPrefs and loads the data files at startup. Awake first processes every file named in
 * DataFiles from the bundled resources, synchronously. It then downloads the versioning file and,
 * for each data file, either downloads a newer copy or reuses the stored one, counting this second
 * pass again from zero. Each completed pass raises AllGameDataFileOperationsCompleted and sets
 * IsGameDataFilesLoaded. Other scripts reach it through the lazily found Instance and through
 * static actions raised by the Fire methods. It also fetches server time and runs delayed
 * callbacks as coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Assets.Dranolio.PanCryptography;
using Assets.Dranolio.PanLog;
using Assets.Scripts.Controllers;
using Assets.Scripts.Helpers;
using Assets.Scripts.Models;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 0067

namespace Assets.Scripts
{
	public class QuadaLia : MonoBehaviour
	{
		#region Fields
		private const string VersioningString = "versioning";
		private const string DataFilesRootPath = "https://data.game.example/data/android";
        #region My modifications
        public Controllers.CharacterController CharacterController;
		public UIController UiController;
		public LevelController LevelController;
		public InfiniteRunnerController InfiniteRunnerController;
		public AnalyticsController AnalyticsController;
		public SoundController SoundController;
		public InputController InputController;
		public SocialController SocialController;
		public StoreController StoreController;
		public PowerUpController PowerUpController;
		public AdController AdController;
		public WardrobeController WardrobeController;
        public LevelSelectionController LevelSelectionController;

        public VideoAdController VideoAdController;
        public MediaPlayerCtrl MediaPlayerCtrl;
        public GameObject Chartboost;
        #endregion

        public readonly int TargetFrameRate = 60;
		/// <summary>
		/// A value of 0 means not read yet; the MaxAchievedLevel getter then loads the stored
		/// value.
		/// </summary>
		private ObscuredInt _maxAchievedLevel;
		private int _currentLevel;
		private EpisodeTypes _currentEpisode;
		private bool _isPaidUser;

		public bool IsGameDataFilesLoaded;
		public bool IsServerTimeReceived;

		/// <summary>
		/// Static so hazards can subscribe without a QuadaLia reference. The Fire methods below raise
		/// them.
		/// </summary>
		public static Action StopFire;
		public static Action StartFire;
		public static Action StopSwings;
		public static Action StartSwings;
		public static Action StartSpear;
		public static Action StopSpear;
		public static Action StopBat;
		public static Action StartBat;

		public int ClientVersionNumber;
		public string[] DataFiles;
        #region My modifications
		public static Font MoonBold;
		public static Font ArialChina;
		public static Font ArialJapan;
		public static Font ArialKorea;
		/// <summary>
		/// Counts processed data files of the current pass: the default pass, then the versioning
		/// pass, which starts it again from 0.
		/// </summary>
		private int _processedDataCount;
		private static QuadaLia _instance;
		private readonly PanLog _log = new PanLog("QuadaLia", DebugLevels.Log);
		public static event Action AllGameDataFileOperationsCompleted;
		public static event Action<EpisodeTypes> EpisodeStarted;
		public static event Action<DateTime> ServerTimeReceived;
		public static event Action<int> MaxAchievedLevelChanged;
        #endregion

        public static int InstallReward = -1;

		#endregion // Fields

		#region Properties
		/// <summary>
		/// A cached 0 triggers a read from ObscuredPrefs with default 1, so a new player gets level
		/// 1. The setter ignores an equal value; otherwise it stores the new one and raises
		/// MaxAchievedLevelChanged.
		/// </summary>
		public ObscuredInt MaxAchievedLevel
		{
			get
			{
				if (_maxAchievedLevel == 0)
				{
					_maxAchievedLevel = ObscuredPrefs.GetInt("MaxAchievedLevel", 1);
				}
				return _maxAchievedLevel;
			}
			set
			{
				if(_maxAchievedLevel == value)
					return;

				_log.Write("MaxAchievedLevel: " + value);
				_maxAchievedLevel = value;
				ObscuredPrefs.SetInt("MaxAchievedLevel", _maxAchievedLevel);

				if(MaxAchievedLevelChanged!=null)
					MaxAchievedLevelChanged(_maxAchievedLevel);
			} 
		}

		/// <summary>
		/// Assumes fifteen levels per episode: level 15 gives ceil(1.0) = 1, and level 16 gives
		/// ceil(1.07) = 2.
		/// </summary>
		public EpisodeTypes MaxAchievedEpisode
		{
			get
			{
				return (EpisodeTypes)Mathf.CeilToInt(MaxAchievedLevel / (float)15);
			}
		}
		public ObscuredInt CurrentLevel
		{
			get
			{
				if (_currentLevel == 0)
				{
					_currentLevel = ObscuredPrefs.GetInt("CurrentLevel", 1);
				}
				return _currentLevel;
			}
			set
			{
				if(_currentLevel == value)
					return;

				_currentLevel = value;
				ObscuredPrefs.SetInt("CurrentLevel", _currentLevel);
			}
		}
		/// <summary>
		/// Like CurrentLevel, a cached 0 means not loaded yet; the stored value defaults to 1.
		/// </summary>
		public EpisodeTypes CurrentEpisode
		{
			get
			{
				if (_currentEpisode == 0)
				{
					_currentEpisode = (EpisodeTypes)ObscuredPrefs.GetInt("CurrentEpisode", 1);
				}
				return _currentEpisode;
			}
			set
			{
				if(_currentEpisode == value)
					return;

				_currentEpisode = value;
				ObscuredPrefs.SetInt("CurrentEpisode", (int)_currentEpisode);
			}
		}
        /// <summary>
        /// While the cached value is false, each get rereads the "IsP" key if it exists. Once the
        /// value is true, the key is no longer read.
        /// </summary>
        public bool IsPaidUser
        {
            get
            {
                if (!_isPaidUser && ObscuredPrefs.HasKey("IsP"))
                {
                    _isPaidUser = ObscuredPrefs.GetBool("IsP");
                }
                return _isPaidUser;
            }
            set
            {
                if (_isPaidUser != value)
                {
                    _isPaidUser = value;
                    ObscuredPrefs.SetBool("IsP", _isPaidUser);
                }
            }

        }
        #endregion // Properties
        #region My modifications
        #region MonoBehaviour
        /// <summary>
        /// The fonts go into static fields so other scripts can use them without an instance.
        /// </summary>
        public void Awake()
		{
			_log.Write("Awake");
			Screen.autorotateToLandscapeLeft = true;
			Screen.autorotateToLandscapeRight = true;
            Screen.orientation = ScreenOrientation.AutoRotation;
            MoonBold = Resources.Load("Moon Flower Bold") as Font;
			ArialChina = Resources.Load("arial-china") as Font;
			ArialJapan = Resources.Load("arial-japan") as Font;
			ArialKorea = Resources.Load("arial-korea") as Font;

			PanLog.IsDebugModeOn = false;
			Application.targetFrameRate = TargetFrameRate;

            OneSignalController.InitOneSignal();

		    SocialController = SocialController.Initialize();
			StoreController = GetComponent<StoreController>();
		    WardrobeController = GetComponent<WardrobeController>();

			// The UI camera stays off until EpisodeIsLoaded turns it on.
			UiController.UICamera.enabled = false;

			MigrateOldUser();

			LoadGameDataFiles();
			// Passing true means a timeout or error during this first request shows no popup.
			StartCoroutine(GetServerTime(true));
		}

		/// <summary>
		/// Converts progress saved under LastEpisode and LastLevel into MaxAchievedLevel. The
		/// MigratedTo1 flag and the removal of the old keys keep this from running a second time.
		/// </summary>
		private void MigrateOldUser()
		{
			if (ObscuredPrefs.HasKey("LastEpisode") && ObscuredPrefs.HasKey("LastLevel") &&
				!ObscuredPrefs.HasKey("MigratedTo1"))
			{
				MaxAchievedLevel = LevelController.GetAchievedLevel(ObscuredPrefs.GetInt("LastLevel"),
					(EpisodeTypes) ObscuredPrefs.GetInt("LastEpisode"));
				ObscuredPrefs.SetBool("MigratedTo1",true);
				ObscuredPrefs.DeleteKey("LastEpisode");
				ObscuredPrefs.DeleteKey("LastLevel");
			}
		}
        public void Start()
        {
            _log.Write("Start");
            UiController.VictoryManager.VictoryCounter = 0;
            // The bundled pass has already raised the event during Awake, so this handler first
            // runs when the versioning pass completes.
            AllGameDataFileOperationsCompleted += OnAllGameDataFileOperationsCompleted;
        }

        private void OnAllGameDataFileOperationsCompleted()
        {
            // Unsubscribes itself, so the video download starts once.
            AllGameDataFileOperationsCompleted -= OnAllGameDataFileOperationsCompleted;
            VideoAdController.IsAdVideoDownloaded = false;
            CoroutineController.Instance.StartChildCoroutine(MediaPlayerCtrl.DownloadStreamingVideoAndLoad("https://media.game.example/videos/slotExtra.mp4"));
        }

        #endregion // MonoBehaviour

        #region Public lass methods
        /// <summary>
        /// Replaces LevelController with the argument, so calling without one sets it to null.
        /// </summary>
        public void EpisodeIsLoaded(EpisodeTypes episodeType, LevelController levelController = null )
		{
			_log.Warning("EPISODE IS LOADED! Episode: " + episodeType);
			LevelController = levelController;
			if (!UiController.UICamera.enabled)
			{
				UiController.UICamera.enabled = true;
			}
			if(EpisodeStarted!=null)
				EpisodeStarted(episodeType);
		}
		/// <summary>
		/// Polls every 0.1 s and gives up after 3 seconds, disposing the request. After a timeout
		/// or an error, the internet popup appears only on the Welcome panel and not on the first
		/// call. On success the response is decoded only when ServerTimeReceived has subscribers,
		/// and only then is IsServerTimeReceived set.
		/// </summary>
		public IEnumerator GetServerTime(bool firstTime = false)
		{
			DateTime downloadStartedOn = DateTime.Now;
			WWW www = new WWW("http://time.game.example/access.php");
			while (!www.isDone)
			{
				TimeSpan timePassed = DateTime.Now.Subtract(downloadStartedOn);
				if (timePassed.TotalSeconds > 3.0d)
				{
					if (UiController.CurrentPanel == Panels.Welcome && !firstTime)
					{
						UiController.OpenGeneralInformationPopUp(Loc.ERROR, Loc.Error_InternetConnection, QuadaliaGeneralInformationSubTypes.InternetConnectionError, null);
					}
					www.Dispose();
					yield break;
				}
				yield return new WaitForSeconds(0.1f);
			}
			if (string.IsNullOrEmpty(www.error))
			{
				if (ServerTimeReceived != null)
				{
					IsServerTimeReceived = true;
					DateTime serverTimeNow = PanCryptography.DecodeDateTime(www.text, "<SERVER_TIME_KEY>");
					ServerTimeReceived(serverTimeNow);
				}
			}
			else
			{
                _log.Error("Server Time could NOT be received!");
				if (UiController.CurrentPanel == Panels.Welcome && !firstTime)
				{
					UiController.OpenGeneralInformationPopUp(Loc.ERROR, Loc.Error_InternetConnection, QuadaliaGeneralInformationSubTypes.InternetConnectionError, null);
				}
			}
			www.Dispose();
		}

		#endregion // Public lass methods

		#region Private class methods

		private void LoadGameDataFiles()
		{
			_log.Write("Loading game data files");
			// The bundled pass finishes before the versioning download starts, so the game always
			// has data even when it is offline.
			LoadDefaultGameDataFiles();
			DownloadVersioningFile();
		}
		private void LoadDefaultGameDataFiles()
		{
			_log.Write("LoadDefaultGameDataFiles -- Count: " + DataFiles.Length);
			foreach (var dataFile in DataFiles)
			{
				_log.Write("DataFile: " + dataFile);
				ProcessDefaultGameDataFile(dataFile, LoadDefaultGameDataFile(dataFile));
			}
		}

		/// <summary>
		/// Always reads the copy shipped under Resources, ignoring any downloaded version.
		/// </summary>
		private byte[] LoadDefaultGameDataFile(string fileName)
		{
			_log.Write("LoadDefaultGameDataFile > " + fileName);
			return ((TextAsset) Resources.Load(string.Format("Data/Android/{0}", fileName))).bytes;
		}

		private void ProcessDefaultGameDataFile(string fileName, byte[] buffer)
		{
			_log.Write("ProcessDefaultGameDataFile > " + fileName);
			var bs = new ByteStream(buffer, true);
			// Only clientconstants is parsed; any other name is just counted.
			switch (fileName)
			{
				case "clientconstants":
					Constants.DeserializeAll(bs);
					break;
			}
			_processedDataCount++;
			// Raised once every file of this pass is processed; the versioning pass counts again from 0.
			if (_processedDataCount >= DataFiles.Length)
			{
				if(AllGameDataFileOperationsCompleted!=null)
					AllGameDataFileOperationsCompleted();
				IsGameDataFilesLoaded = true;
			}
		}
		private void DownloadVersioningFile()
		{
			_log.Write("Downloading Versioning File");
			DownloadGameDataFile(VersioningString, VersioningDownloadCompleted);
		}

		/// <summary>
		/// A null buffer means the download failed. The server dates are then taken to be the local
		/// ones, so no file is downloaded. localVersion comes through LoadGameDataFile, so it is a
		/// versioning file saved by an earlier run if one exists, otherwise the bundled one.
		/// </summary>
		private void VersioningDownloadCompleted(string fileName, byte[] buffer)
		{
			if(buffer==null)
			{
				_log.Warning("Versioning file could NOT be downloaded");
			}
			var localVersion = JSONObject.Parse(Encoding.UTF8.GetString(LoadGameDataFile(VersioningString)));
			var serverVersion = buffer != null ? JSONObject.Parse(Encoding.UTF8.GetString(buffer)) : localVersion;
			
			// The bundled pass has counted every file already; this pass completes when it has too.
			_processedDataCount = 0;
			foreach (var dataFile in DataFiles)
			{
				var localDate = DateTime.ParseExact(localVersion[dataFile].Str, "MM-dd-yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture);
				var serverDate = DateTime.ParseExact(serverVersion[dataFile].Str, "MM-dd-yyyy HH:mm", System.Globalization.CultureInfo.InvariantCulture);
				// A file is downloaded only when the server date is strictly later. Otherwise the
				// stored or bundled copy is processed at once, inside this loop.
				if (localDate < serverDate)
				{
					_log.Warning("Downloading file > " + dataFile);
					DownloadGameDataFile(dataFile,ProcessGameDataFile);
				}
				else
				{
					_log.Warning("No need to download file > " + dataFile);
					ProcessGameDataFile(dataFile, LoadGameDataFile(dataFile));
				}
			}
		}

		/// <summary>
		/// Prefers a downloaded copy, kept as base64 in ObscuredPrefs under the file's own name,
		/// and falls back to the bundled resource.
		/// </summary>
		private byte[] LoadGameDataFile(string fileName)
		{
			_log.Write("LoadGameDataFile > " + fileName + " Has Key > " + ObscuredPrefs.HasKey(fileName));
			return ObscuredPrefs.HasKey(fileName) ?
				Convert.FromBase64String(ObscuredPrefs.GetString(fileName)) :
				((TextAsset)Resources.Load(string.Format("Data/Android/{0}", fileName))).bytes;
		}

		private void SaveGameDataFile(string fileName, byte[] buffer)
		{
			_log.Write("SaveGameDataFile > " + fileName);
			var base64 = Convert.ToBase64String(buffer);
			base64 = base64.Replace(" ", "+");
			// Pads the stored text to a multiple of four characters, the length
			// Convert.FromBase64String in LoadGameDataFile requires.
			int mod4 = base64.Length % 4;
			if (mod4 > 0)
			{
				base64 += new string('=', 4 - mod4);
			}
			ObscuredPrefs.SetString(fileName, base64);
		}

		public void DownloadGameDataFile(string fileName, Action<string, byte[]> actionToInvoke = null)
		{
			_log.Write("DownloadingGameDataFile > " + fileName);
			StartCoroutine(DownloadGameDataFileCoroutine(fileName, actionToInvoke));
		}
		/// <summary>
		/// The URL contains ClientVersionNumber, so each client version reads its own folder on the
		/// server.
		/// </summary>
		private IEnumerator DownloadGameDataFileCoroutine(string fileName, Action<string, byte[]> actionToInvoke)
		{
			using (var www = new WWW(string.Format("{0}/{1}/{2}.bytes", DataFilesRootPath, ClientVersionNumber, fileName)))
			{
				_log.Warning("DownloadGameDataFile from > " + www.url);
				yield return www;
				if (string.IsNullOrEmpty(www.error))
				{
					if (actionToInvoke != null)
					{
						// The callback runs before the bytes are saved, so
						// VersioningDownloadCompleted still reads the previously stored versioning
						// file as its local copy.
						actionToInvoke(fileName, www.bytes);
					}
					SaveGameDataFile(fileName, www.bytes);
				}
				else
				{
					// On error, nothing is saved and the callback gets null.
					if (actionToInvoke != null)
					{
						actionToInvoke(fileName, null);
					}
				}
			}
		}

		private void ProcessGameDataFile(string fileName, byte[] buffer)
		{
			_log.Write("ProcessGameDataFile > " + fileName);
			if (buffer == null)
			{
				// The download failed after the new versioning file was saved: its dates are dropped,
				// so the next start compares with the bundled ones and downloads the file again.
				ObscuredPrefs.DeleteKey(VersioningString);
				// Falling back keeps the file counted, so the pass can still complete.
				buffer = LoadGameDataFile(fileName);
			}
			var bs = new ByteStream(buffer, true);
			switch (fileName)
			{
				case "clientconstants":
					Constants.DeserializeAll(bs);
					break;
			}
			_processedDataCount++;
			// VersioningDownloadCompleted resets the counter to 0 before this pass, so the event
			// fires once all DataFiles have been processed again.
			if (_processedDataCount >= DataFiles.Length)
			{
                if(AllGameDataFileOperationsCompleted!= null)
				    AllGameDataFileOperationsCompleted();
				IsGameDataFilesLoaded = true;
			}
		}

		/// <summary>
		/// The action runs after two physics steps have passed.
		/// </summary>
		public void DoAfterFixedUpdate(Action action)
		{
			StartCoroutine(DoAfterFixedUpdateCoroutine(action));
		}

		private IEnumerator DoAfterFixedUpdateCoroutine(Action action)
		{
			yield return new WaitForFixedUpdate();
			yield return new WaitForFixedUpdate();
			action();
		}
		/// <summary>
		/// Returns the Coroutine so the caller can stop it before the action runs.
		/// </summary>
		public Coroutine DoAfterGivenTime(float seconds, Action action)
		{
			return StartCoroutine(DoAfterGivenTimeCoroutine(seconds, action));
		}

		private IEnumerator DoAfterGivenTimeCoroutine(float seconds, Action action)
		{
			yield return new WaitForSeconds(seconds);
			action();
		}

        #endregion // Private class methods

        #region Fire Events
		/// <summary>
		/// Each Fire method raises its static action only when it has subscribers.
		/// </summary>
		public void FireStopFireEvent()
		{
			if (StopFire != null)
				StopFire();
		}
		public void FireStartFireEvent()
		{
			if (StartFire != null)
				StartFire();
		}

		public void FireStartSwingsEvent()
		{
			if (StartSwings != null)
				StartSwings();
		}
		public void FireStopSwingsEvent()
		{
			if (StopSwings != null)
				StopSwings();
		}

		public void FireStartSpearEvent()
		{
			if (StartSpear != null)
				StartSpear();
		}
		public void FireStopSpearEvent()
		{
			if (StopSpear != null)
				StopSpear();
		}

		public void FireStopBatEvent()
		{
			if (StopBat != null)
				StopBat();
		}
		public void FireStartBatEvent()
		{
			if (StartBat != null)
				StartBat();
		}
		#endregion
        #endregion My modifications
        #region Properties
        /// <summary>
        /// Found lazily with FindObjectOfType and cached. It is null when no QuadaLia is in the scene.
        /// </summary>
        public static QuadaLia Instance
		{
			get
			{
				if (_instance == null)
					_instance = FindObjectOfType<QuadaLia>();
				return _instance;
			}
		}

		#endregion // Properties
	}
}
