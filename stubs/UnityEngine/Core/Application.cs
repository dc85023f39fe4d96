// Stand-in for Unity's UnityEngine.Application, Screen, SystemInfo and Handheld: scene loading, device facts and what the app asked of the device (recorded in Engine).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Hosting;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            try
            {
                logMessageReceived?.Invoke(condition, stackTrace, type);
            }
            catch (Exception)
            {
                // A failing log listener must not break the caller.
            }
        }

        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Always Android here, whatever machine runs the code; Unity reports the platform actually
        /// in use.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get { return Engine.Language; } }
        public static int targetFrameRate { get; set; } = -1;

        public static NetworkReachability internetReachability
        {
            // Only the local-network value or NotReachable comes back here; unlike Unity on a
            // phone, reachability over the carrier's data network is never reported.
            get { return Engine.InternetReachable ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        /// <summary>UNITY_PERSISTENT_DATA_PATH, else ~/.local/share/RopeGame; created when asked for.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "RopeGame");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static int loadedLevel { get { return Engine.s_LoadedLevel; } }
        public static string loadedLevelName { get { return Engine.s_LoadedLevelName; } }

        public static void LoadLevel(int index)
        {
            if (index < 0 || index >= Engine.SceneNames.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Engine.RequestLoad(index, Engine.SceneNames[index]);
        }

        public static void LoadLevel(string name)
        {
            int index = Engine.SceneNames.IndexOf(name);
            if (index < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Engine.RequestLoad(index, name);
        }

        public static AsyncOperation LoadLevelAsync(int index)
        {
            if (index < 0 || index >= Engine.SceneNames.Count)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            return Engine.RequestLoadAsync(index, Engine.SceneNames[index]);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            int index = Engine.SceneNames.IndexOf(name);
            if (index < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            return Engine.RequestLoadAsync(index, name);
        }

        /// <summary>Recorded in Engine.OpenedUrls.</summary>
        public static void OpenURL(string url)
        {
            Engine.OpenedUrls.Add(url);
        }

        /// <summary>Sends OnApplicationQuit to the scripts and sets Engine.QuitRequested.</summary>
        public static void Quit()
        {
            if (Engine.QuitRequested) return;
            Engine.QuitRequested = true;
            Engine.SendToAll("OnApplicationQuit");
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 here, whatever the orientation below is set to; Unity reports the
        /// real screen size, which swaps when the device turns between landscape and portrait.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
    }

    public sealed class SystemInfo
    {
        private static string s_DeviceId;

        /// <summary>A hash of this machine's id (/etc/machine-id, else the machine and user name): stable per machine.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_DeviceId == null)
                {
                    string seed = null;
                    try
                    {
                        if (File.Exists("/etc/machine-id")) seed = File.ReadAllText("/etc/machine-id").Trim();
                    }
                    catch (Exception)
                    {
                        seed = null;
                    }
                    if (string.IsNullOrEmpty(seed)) seed = Environment.MachineName + "/" + Environment.UserName;
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(seed));
                    s_DeviceId = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return s_DeviceId;
            }
        }
    }

    public class Handheld
    {
        public static bool PlayFullScreenMovie(string path)
        {
            return PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
        }

        public static bool PlayFullScreenMovie(string path, Color bgColor)
        {
            return PlayFullScreenMovie(path, bgColor, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
        }

        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            return PlayFullScreenMovie(path, bgColor, controlMode, FullScreenMovieScalingMode.AspectFit);
        }

        /// <summary>Recorded in Engine.PlayedMovies; the movie counts as played at once.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode,
            FullScreenMovieScalingMode scalingMode)
        {
            Engine.PlayedMovies.Add(path);
            return true;
        }
    }
}
