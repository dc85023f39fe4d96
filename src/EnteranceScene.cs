/*
 * Runs at startup. When a "firstTime" key exists, it activates game services, requests
 * authentication if that has not been asked yet, and may register for push notifications. It then
 * restores the last episode and level into static fields and loads that episode's scene.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;

public class EnteranceScene : MonoBehaviour 
{
	public static bool ShowMenu = true;
	public static EpisodeStartInfo StartInfo;
	public static int CurrentEpisode = 1;
	public static int CurrentLevel = 1;

	void Awake()
	{
		if(PlayerPrefs.HasKey("firstTime"))
		{
			Assets.Scripts.Controllers.GameServiceController.Activate();

			if(!PlayerPrefs.HasKey("AuthenticationAsked"))
			{
				Assets.Scripts.Controllers.GameServiceController.Authenticate();
			}

			int maxEpisode = Assets.Scripts.Controllers.LevelController.GetMaxAchievedEpisode ();
			int maxLevel = ObscuredPrefs.GetInt(Assets.Scripts.Controllers.LevelController.GetMaxSaveName(maxEpisode));

			// Push registration depends on progress. Example: episode 1 with max level 7
			// registers, while episode 1 with max level 6 does not.
			if (maxEpisode > 1 || maxLevel > 6)
			{
				OneSignalController.RegisterForPushNotifications ();
			}
		}

		CurrentEpisode = ObscuredPrefs.GetInt ("LastEpisode");
		CurrentLevel = ObscuredPrefs.GetInt ("LastLevel");

		// A value of zero falls back to episode 1 and level 1.
		if(CurrentLevel == 0) CurrentLevel = 1;
		if(CurrentEpisode == 0) CurrentEpisode = 1;
	}


	void Start()
	{		
		Application.LoadLevel(Assets.Scripts.Controllers.LevelController.GetEpisodeName(CurrentEpisode));
	}

	/// <summary>
	/// Opens episode with async.
	/// </summary>
	public void ChangeScene()
	{
		StartCoroutine(Change());
	}
	
	/// <summary>
	/// Change this instance.
	/// </summary>
	IEnumerator Change() 
	{
		var watch = new System.Diagnostics.Stopwatch();
		
		watch.Start();
		
		// Loads scene build index 1 asynchronously, then logs how many seconds the load took.
		yield return Application.LoadLevelAsync(1);
		
		watch.Stop();
		
		Debug.Log(watch.Elapsed.TotalSeconds);
	}
}
