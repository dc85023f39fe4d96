// Stand-in for Anti-Cheat Toolkit's CodeStage.AntiCheat.Detectors.ActDetectorBase: a detector component that calls its callback once on detection, then stops.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors
{
    public abstract class ActDetectorBase : MonoBehaviour
    {
        protected Action onDetection;

        /// <summary>True between StartDetection and the first detection (or StopDetection).</summary>
        public bool IsRunning { get; protected set; }

        /// <summary>Gets the running detector of type T or creates it on its own kept object.</summary>
        protected static T GetOrCreate<T>(ref T instance) where T : ActDetectorBase
        {
            if (instance == null)
            {
                var go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                instance = go.AddComponent<T>();
            }
            return instance;
        }

        protected void Begin(Action callback)
        {
            onDetection = callback;
            IsRunning = true;
            OnStarted();
        }

        public void StopDetection()
        {
            if (!IsRunning)
            {
                return;
            }
            IsRunning = false;
            onDetection = null;
            OnStopped();
        }

        protected virtual void OnStarted()
        {
        }

        protected virtual void OnStopped()
        {
        }

        /// <summary>Calls the callback once and stops the detector, as the toolkit does.</summary>
        protected void OnCheatingDetected()
        {
            if (!IsRunning)
            {
                return;
            }
            var callback = onDetection;
            StopDetection();
            if (callback != null)
            {
                callback();
            }
        }

        protected virtual void OnDestroy()
        {
            StopDetection();
        }
    }
}
