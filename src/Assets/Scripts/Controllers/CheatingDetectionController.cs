/*
 * Starts three anti-cheat detectors when the component starts and sends each detection to its own
 * handler. Each handler logs a warning naming the kind of cheat and then calls one shared reaction
 * method. The injection and obscured-memory detectors take their callbacks through StartDetection.
 * Preference tampering is caught by assigning the ObscuredPrefs alteration hook.
 */
using Assets.Dranolio.PanLog;
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Assets.Scripts.Controllers
{
    public class CheatingDetectionController : MonoBehaviour
    {
        private readonly PanLog _log = new PanLog("CheatingDetectionController", DebugLevels.Log);

        void Start()
        {
            InjectionDetector.StartDetection(InjectionDetected);
            ObscuredCheatingDetector.StartDetection(MemoryCheatDetected);
            // Assigning with = replaces any handler already set on this hook instead of adding to
            // it.
            ObscuredPrefs.onAlterationDetected = PrefCheatDetected;
        }

        private void MemoryCheatDetected()
        {
            _log.Warning("Memory Cheat Detected!", string.Empty);
            OnCheaterDetected();
        }

        private void InjectionDetected()
        {
            _log.Warning("Injection Cheat Detected!", string.Empty);
            OnCheaterDetected();
        }

        private void PrefCheatDetected()
        {
            _log.Warning("Pref Cheat Detected!", string.Empty);
            OnCheaterDetected();
        }

        private void OnCheaterDetected()
        {
        }
    }
}
