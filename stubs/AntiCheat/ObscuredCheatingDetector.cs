// Stand-in for Anti-Cheat Toolkit's CodeStage.AntiCheat.Detectors.ObscuredCheatingDetector: reports an Obscured value whose plain honeypot copy was changed in memory.
using System;
using UnityEngine.Hosting;

namespace CodeStage.AntiCheat.Detectors
{
    /// <summary>
    /// While running, every ObscuredInt read compares its plain honeypot copy with the decrypted value; a
    /// difference (a memory editor changed the plain number) calls the callback at once, then the detector stops.
    /// </summary>
    public class ObscuredCheatingDetector : ActDetectorBase
    {
        private static ObscuredCheatingDetector _instance;
        private static bool _resetHooked;

        public static void StartDetection(Action callback)
        {
            if (!_resetHooked)
            {
                _resetHooked = true;
                Engine.Resetting += () =>
                {
                    if (_instance != null)
                    {
                        _instance.StopDetection();
                    }
                    _instance = null;
                };
            }
            GetOrCreate(ref _instance).Begin(callback);
        }

        /// <summary>Called by the Obscured types when a honeypot no longer matches its encrypted value.</summary>
        internal static void ReportHoneypotChanged()
        {
            var detector = _instance;
            if (detector != null && detector.IsRunning)
            {
                detector.OnCheatingDetected();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
