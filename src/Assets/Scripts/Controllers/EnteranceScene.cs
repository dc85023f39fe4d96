/*
 * Acts as a loading step. On Awake it activates the game service, asks for sign-in only if that
 * was never asked before, and may register for push notifications. On Start it loads the scene
 * whose id matches the current episode.
 */
using Assets.Dranolio.PanLog;
using UnityEngine;
using UnityEngine.Advertisements;

// ReSharper disable once CheckNamespace
namespace Assets.Scripts.Controllers
{
    public class EnteranceScene : MonoBehaviour
    {
        public static EpisodeStartInfo StartInfo = EpisodeStartInfo.Free;

        private readonly PanLog _log = new PanLog("EnterenceScene", DebugLevels.Log);

        public void Awake()
        {
            _log.Write("Awake");
            GameServiceController.Activate();
            // Authenticate sets the AuthenticationAsked key itself, so this check prompts only on
            // the first launch that reaches here.
            if (!PlayerPrefs.HasKey("AuthenticationAsked")) GameServiceController.Authenticate();
            if (PlayerPrefs.HasKey("firstTime"))
            {
                _log.Write("First Time!");
                // Push registration needs both conditions: the firstTime key already exists, and
                // the highest reached level is above 7.
                if (QuadaLia.Instance.MaxAchievedLevel > 7)
                    OneSignalController.RegisterForPushNotifications();
            }
        }

        public void Start()
        {
            _log.Warning(LevelController.GetEpisodeId(QuadaLia.Instance.CurrentEpisode) + " IS LOADING");
            Application.LoadLevel(LevelController.GetEpisodeId(QuadaLia.Instance.CurrentEpisode));
        }
    }
}
