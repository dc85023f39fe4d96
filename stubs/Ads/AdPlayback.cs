// Stand-in helper for the ad SDKs: runs an ad's callbacks on later frames of the player loop, as a shown ad would.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Hosting;

namespace AdStandIns
{
    internal sealed class AdPlayback : MonoBehaviour
    {
        private static readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();
        private static AdPlayback runner;

        static AdPlayback()
        {
            Engine.Resetting += () =>
            {
                pending.Clear();
                runner = null;
            };
        }

        /// <summary>Runs the action in the Update of the frame that comes the given number of frames later.</summary>
        internal static void Later(int frames, Action action)
        {
            if (!runner)
            {
                var overlay = new GameObject("AdOverlay");
                DontDestroyOnLoad(overlay);
                runner = overlay.AddComponent<AdPlayback>();
            }

            pending.Add(new KeyValuePair<int, Action>(Time.frameCount + frames, action));
        }

        private void Update()
        {
            for (var i = 0; i < pending.Count;)
            {
                if (pending[i].Key <= Time.frameCount)
                {
                    var action = pending[i].Value;
                    pending.RemoveAt(i);
                    action();
                }
                else
                {
                    i++;
                }
            }
        }
    }
}
