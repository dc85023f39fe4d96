// Stand-in for the Google Play Games plugin's PlayGamesPlatform: sign-in as a local player, leaderboard scores and UI.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine.Hosting;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        /// <summary>When false, Authenticate fails, as for a player who does not sign in.</summary>
        public static bool SignInSucceeds;

        /// <summary>Scores reported while signed in, per leaderboard id, in order.</summary>
        public static readonly Dictionary<string, List<long>> ReportedScores = new Dictionary<string, List<long>>();

        /// <summary>Each time the leaderboard UI was shown, the leaderboard it opened on (null: all boards).</summary>
        public static readonly List<string> ShownLeaderboards = new List<string>();

        private static PlayGamesPlatform instance;

        private bool authenticated;
        private string defaultLeaderboardForUI;

        static PlayGamesPlatform()
        {
            ResetState();
            Engine.Resetting += ResetState;
        }

        private PlayGamesPlatform()
        {
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }

                return instance;
            }
        }

        private static void ResetState()
        {
            SignInSucceeds = true;
            ReportedScores.Clear();
            ShownLeaderboards.Clear();
            instance = null;
        }

        /// <summary>Creates the platform (the configuration holds nothing the stand-in uses); a second call keeps the first.</summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance == null)
            {
                instance = new PlayGamesPlatform();
            }
        }

        public static PlayGamesPlatform Activate()
        {
            return Instance;
        }

        public bool IsAuthenticated()
        {
            return authenticated;
        }

        public void Authenticate(Action<bool> callback)
        {
            if (!authenticated)
            {
                authenticated = SignInSucceeds;
            }

            if (callback != null)
            {
                callback(authenticated);
            }
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (authenticated)
            {
                List<long> scores;
                if (!ReportedScores.TryGetValue(board, out scores))
                {
                    scores = new List<long>();
                    ReportedScores[board] = scores;
                }

                scores.Add(score);
            }

            if (callback != null)
            {
                callback(authenticated);
            }
        }

        public void SetDefaultLeaderboardForUI(string lbid)
        {
            defaultLeaderboardForUI = lbid;
        }

        /// <summary>Opens the leaderboard UI (recorded); does nothing unless signed in.</summary>
        public void ShowLeaderboardUI()
        {
            if (authenticated)
            {
                ShownLeaderboards.Add(defaultLeaderboardForUI);
            }
        }
    }
}
