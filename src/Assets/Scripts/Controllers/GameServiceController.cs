/*
 * Wraps Google Play Games sign-in and leaderboard reporting, and keeps a backlog of scores
 * reported while signed out. Activate must run first: it loads the saved backlog from
 * ObscuredPrefs and initializes the platform, and IsAuthenticated stays false until it has. Each
 * Report method either sends its value straight to its leaderboard or, when not signed in, appends
 * it to the backlog string, which is saved at once. After a sign-in attempt, the Authenticate
 * callback calls ClearBacklog, which submits the saved entries only if sign-in succeeded.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace Assets.Scripts.Controllers
{
    public static class GameServiceController
    {
        #region Vars & Constants

        public const string SkorLeaderboardID = "YOUR_SCORE_LEADERBOARD_ID";
        public const string FreeRunSkorLeaderboardID = "YOUR_FREE_RUN_SCORE_LEADERBOARD_ID";
        public const string DeathLeaderboardID = "YOUR_DEATH_LEADERBOARD_ID";
        public const string JumpLeaderboardID = "YOUR_JUMP_LEADERBOARD_ID";
        #endregion
        /// <summary>
        /// Set only by Activate. It gates IsAuthenticated, so the platform instance is not queried
        /// before it is initialized.
        /// </summary>
        public static bool IsActivated { get; private set;}

        #region Backlog Things
        /// <summary>
        /// Entries have the form id:score and are joined by semicolons, so two reports give
        /// A:10;B:25.
        /// </summary>
        private static string backlog = string.Empty;
        private const string LeaderboardPrefs = "LeaderboardBacklog";
        private static void ReadBacklog()
        {
            backlog = ObscuredPrefs.GetString(LeaderboardPrefs);
        }

        private static void AddToBacklog(string leaderboard, long score)
        {
            // A separator is added only between entries: the first report gives A:10, and a second
            // report gives A:10;B:25.
            if (backlog != string.Empty) 
                backlog = string.Format("{0};{1}:{2}" , backlog , leaderboard , score);
            else 
                backlog = string.Format("{0}:{1}", leaderboard, score);

            // The whole string is written after every addition, so an unsent report survives an
            // app restart even if the player never signs in.
            ObscuredPrefs.SetString(LeaderboardPrefs, backlog);
        }

        private static void DummyCallback(bool a)
        {

        }

        public static void ClearBacklog()
        {
            // Does nothing while signed out, which keeps the backlog for a later attempt.
            if (IsAuthenticated && backlog.Length > 0)
            {
                var split = backlog.Split(';');

                for (int i = 0; i < split.Length; i++)
                {
                    long val;
                    var scoreInfo = split[i].Split(':');
                    // An entry whose score part does not parse is skipped, but it is still
                    // discarded when the backlog is emptied below.
                    if (long.TryParse(scoreInfo[1], out val))
                        PlayGamesPlatform.Instance.ReportScore(val, scoreInfo[0], DummyCallback);
                }

                // Emptied right after the sends are started, without waiting for their callbacks,
                // so a submission that fails is not kept.
                backlog = string.Empty;
                ObscuredPrefs.SetString(LeaderboardPrefs, backlog);
            }
        }
        #endregion
        #region Authentication

        public static bool IsAuthenticated
        {
            get
            {
                if (IsActivated)
                    return PlayGamesPlatform.Instance.IsAuthenticated();
                return false;
            }
        }

        public static void Authenticate()
        {
            // Recorded before the request is made, so EnteranceScene does not prompt again on
            // later launches, whatever the outcome.
            PlayerPrefs.SetInt("AuthenticationAsked", 1);
            PlayGamesPlatform.Instance.Authenticate(
                (r) =>{
                    // Runs on success and on failure alike; ClearBacklog's own sign-in check
                    // decides whether anything is sent.
                    ClearBacklog();
                }
                );
        }
        

        #endregion 

        #region Activation

        public static void Activate()
        {
            ReadBacklog();
            // Builds the default client configuration with no extra options.
            var config = new PlayGamesClientConfiguration.Builder().Build();
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.Activate();
            IsActivated = true;
        }

        #endregion

        #region Reporting
        /// <summary>
        /// The four Report methods follow one pattern and differ only in the leaderboard id they
        /// use.
        /// </summary>
        public static void ReportScore(long score)
        {
            if (!IsAuthenticated)
            {
                AddToBacklog(SkorLeaderboardID , score);
                return;
            }

            PlayGamesPlatform.Instance.ReportScore(
                    score,
                    SkorLeaderboardID,
                    b =>
                    {
                    });
        }

        public static void ReportFreeRunScore(long score)
        {
            if (!IsAuthenticated)
            {
                AddToBacklog(FreeRunSkorLeaderboardID , score);
                return;
            }

            PlayGamesPlatform.Instance.ReportScore(
                    score,
                    FreeRunSkorLeaderboardID,
                    b =>
                    {
                    });
        }

        public static void ReportDeathCount(long amount)
        {
            if (!IsAuthenticated)
            {
                AddToBacklog(DeathLeaderboardID , amount);
                return;
            }

            PlayGamesPlatform.Instance.ReportScore(
                amount,
                DeathLeaderboardID,
                b =>
                {
                });
        }

        public static void ReportLongestJump(long amount)
        {
            if (!IsAuthenticated)
            {
                AddToBacklog(JumpLeaderboardID , amount);
                return;
            }

            PlayGamesPlatform.Instance.ReportScore(
                amount,
                JumpLeaderboardID,
                b =>
                {
                });
        }
        #endregion

        #region Visualization
        /// <summary>
        /// When signed out, this call starts activation and sign-in instead of showing anything, so
        /// the player has to call it again after signing in.
        /// </summary>
        public static void ShowLeaderboard()
        {
            if (!IsAuthenticated)
            {
                Activate();  
                Authenticate();
                return;
            }
            // Makes the score leaderboard the one the UI opens on.
            PlayGamesPlatform.Instance.SetDefaultLeaderboardForUI(SkorLeaderboardID);
            PlayGamesPlatform.Instance.ShowLeaderboardUI();
        }
        #endregion
    }
}
