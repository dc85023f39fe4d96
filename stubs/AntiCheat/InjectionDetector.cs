// Stand-in for Anti-Cheat Toolkit's CodeStage.AntiCheat.Detectors.InjectionDetector: reports an assembly loaded into the process after detection started that the application does not ship.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine.Hosting;

namespace CodeStage.AntiCheat.Detectors
{
    /// <summary>
    /// Watches AppDomain.AssemblyLoad. Allowed are the assemblies already loaded when detection starts and those
    /// the application ships (the runtime's trusted platform assembly list: the framework and the app's own
    /// dependencies), so the framework loading its own parts lazily is not reported. Any other assembly (for
    /// example one loaded from bytes or from a foreign path) is reported on the next frame, on the main thread.
    /// Dynamic (Reflection.Emit) assemblies are not reported.
    /// </summary>
    public class InjectionDetector : ActDetectorBase
    {
        private static InjectionDetector _instance;
        private static bool _resetHooked;

        private HashSet<string> _allowed;
        private int _detected;

        public static void StartDetection(Action callback)
        {
            HookReset();
            GetOrCreate(ref _instance).Begin(callback);
        }

        private static void HookReset()
        {
            if (_resetHooked)
            {
                return;
            }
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

        protected override void OnStarted()
        {
            _allowed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var tpa = AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES") as string;
            if (tpa != null)
            {
                foreach (var path in tpa.Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries))
                {
                    _allowed.Add(Path.GetFileNameWithoutExtension(path));
                }
            }
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                _allowed.Add(assembly.GetName().Name);
            }
            Interlocked.Exchange(ref _detected, 0);
            AppDomain.CurrentDomain.AssemblyLoad += OnAssemblyLoad;
        }

        protected override void OnStopped()
        {
            AppDomain.CurrentDomain.AssemblyLoad -= OnAssemblyLoad;
        }

        private void OnAssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            Assembly assembly = args.LoadedAssembly;
            if (assembly.IsDynamic)
            {
                return;
            }
            var allowed = _allowed;
            if (allowed != null && !allowed.Contains(assembly.GetName().Name))
            {
                Interlocked.Exchange(ref _detected, 1);
            }
        }

        private void Update()
        {
            if (Interlocked.Exchange(ref _detected, 0) == 1)
            {
                OnCheatingDetected();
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
