// Stand-in for Unity's player loop: the host's handle (UnityEngine.Hosting.Engine) that steps frames on simulated time, loads scenes and keeps every live object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Hosting
{
    public static class Engine
    {
        #region Host settings and records

        /// <summary>Creates the named scene's root objects; called by Application.LoadLevel after the old scene is gone.</summary>
        public static Action<string> SceneBuilder;

        /// <summary>The scenes in build order (index = Application.loadedLevel).</summary>
        public static List<string> SceneNames = new List<string>();

        /// <summary>Unscaled length of one frame in seconds.</summary>
        public static float FrameTime = 1f / 60f;

        /// <summary>Drives Application.internetReachability.</summary>
        public static bool InternetReachable = true;

        /// <summary>Application.systemLanguage.</summary>
        public static SystemLanguage Language = SystemLanguage.English;

        public static List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested;
        public static List<string> PlayedMovies = new List<string>();

        /// <summary>Debug.Log* also write to Console.Out while this is true.</summary>
        public static bool EchoLog = true;

        /// <summary>"127.0.0.1:PORT" that WWW sends *.example hosts to (from GAME_SERVER).</summary>
        public static string GameServer = Environment.GetEnvironmentVariable("GAME_SERVER");

        /// <summary>True while a WWW request is on its way to the server.</summary>
        public static bool RequestsInFlight { get { return WWW.s_InFlight > 0; } }

        /// <summary>Every log message: condition, stack trace, type.</summary>
        public static event Action<string, string, LogType> Logged;

        /// <summary>Raised by Reset after every object is gone, so other stand-ins clear their state.</summary>
        public static event Action Resetting;

        #endregion

        #region State

        private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        private static readonly List<Component> s_Components = new List<Component>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, double>> s_Destroys = new List<KeyValuePair<Object, double>>();
        private static readonly List<SceneLoad> s_PendingLoads = new List<SceneLoad>();
        private static readonly List<SceneLoad> s_AsyncLoads = new List<SceneLoad>();
        private static readonly Dictionary<(Type, string, bool), MethodEntry> s_Methods = new Dictionary<(Type, string, bool), MethodEntry>();
        private static bool s_InFrame;

        internal static int s_LoadedLevel;
        internal static string s_LoadedLevelName = "";

        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Due;
            public float Repeat;
            public bool Cancelled;
        }

        private sealed class SceneLoad
        {
            public int Index;
            public string Name;
            public AsyncOperation Operation;
        }

        #endregion

        #region Host API

        /// <summary>Loads the first scene (at once).</summary>
        public static void LoadScene(string name)
        {
            Application.LoadLevel(name);
        }

        /// <summary>Runs frames: FixedUpdate steps (each followed by physics), Start, Update, coroutines, Invoke timers, LateUpdate, OnGUI, destruction.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) StepFrame();
        }

        /// <summary>Runs as many frames as cover the given unscaled seconds.</summary>
        public static void RunSeconds(float seconds)
        {
            if (seconds <= 0f) return;
            Step((int)Math.Ceiling(seconds / FrameTime - 1e-4));
        }

        /// <summary>A touch for the next frame; a finger held down stays as a Stationary touch until it ends.</summary>
        public static void Touch(TouchPhase phase, Vector2 screenPos, int fingerId = 0)
        {
            Input.QueueTouch(phase, screenPos, fingerId);
        }

        /// <summary>A key press: GetKeyDown and GetKey in the next frame, GetKeyUp in the frame after.</summary>
        public static void Key(KeyCode key)
        {
            Input.QueueKey(key);
        }

        /// <summary>A click on an IMGUI button by its label: the next GUI.Button or GUILayout.Button drawn with it returns true, once.</summary>
        public static void GuiClick(string label)
        {
            GUILayout.s_Click = label;
        }

        /// <summary>Sets an axis value that Input.GetAxis returns until it is set again.</summary>
        public static void SetAxis(string axisName, float value)
        {
            Input.SetAxis(axisName, value);
        }

        /// <summary>Sends a message (e.g. "OnApplicationPause", true) to every component on an active object.</summary>
        public static void SendToAll(string message)
        {
            SendToAll(message, null, false);
        }

        public static void SendToAll(string message, object arg)
        {
            SendToAll(message, arg, true);
        }

        private static void SendToAll(string message, object arg, bool withArg)
        {
            foreach (Component c in LiveComponents())
            {
                if (!c.m_Destroyed && c.gameObject.activeInHierarchy) Call(c, message, arg, withArg);
            }
        }

        /// <summary>Destroys every object, clears scenes, time, input, timers and records, reloads PlayerPrefs from file, then raises Resetting.</summary>
        public static void Reset()
        {
            s_InFrame = false;
            for (int round = 0; round < 3; round++)
            {
                foreach (GameObject go in s_GameObjects.ToArray())
                {
                    if (!go.m_Destroyed && (object)go.transform.m_Parent == null) DestroyGameObject(go);
                }
            }
            foreach (GameObject go in s_GameObjects) go.m_Destroyed = true;
            foreach (Component c in s_Components) c.m_Destroyed = true;
            foreach (Coroutine co in s_Coroutines) co.Stop();
            s_GameObjects.Clear();
            s_Components.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            s_PendingLoads.Clear();
            s_AsyncLoads.Clear();
            s_LoadedLevel = 0;
            s_LoadedLevelName = "";
            Time.ResetState();
            Input.ResetState();
            PlayerPrefs.Reload();
            Random.ResetState();
            Resources.ClearCache();
            Application.targetFrameRate = -1;
            InternetReachable = true;
            Language = SystemLanguage.English;
            OpenedUrls.Clear();
            QuitRequested = false;
            PlayedMovies.Clear();
            Resetting?.Invoke();
        }

        #endregion

        #region Player loop

        private static void StepFrame()
        {
            if (s_InFrame) throw new InvalidOperationException("Engine.Step was called from inside a frame.");
            s_InFrame = true;
            try
            {
                ProcessDestroys();
                Time.BeginFrame(FrameTime);
                Input.BeginFrame();

                foreach (SceneLoad load in s_AsyncLoads.ToArray())
                {
                    s_AsyncLoads.Remove(load);
                    LoadLevelNow(load.Index, load.Name);
                    load.Operation.m_IsDone = true;
                }

                StartPass();
                float fixedStep = Time.fixedDeltaTime;
                while (fixedStep > 0f && Time.s_FixedTime + fixedStep <= Time.s_Time + 1e-6)
                {
                    Time.s_FixedTime += fixedStep;
                    Time.s_InFixed = true;
                    try
                    {
                        RunMessage("FixedUpdate");
                        try
                        {
                            Physics2D.Simulate(fixedStep);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogException(ex);
                        }
                        foreach (Coroutine co in s_Coroutines.ToArray())
                        {
                            if (co.WaitsForFixedUpdate && OwnerAlive(co)) co.Advance();
                        }
                    }
                    finally
                    {
                        Time.s_InFixed = false;
                    }
                }
                StartPass();
                RunMessage("Update");
                CoroutinePass();
                InvokePass();
                RunMessage("LateUpdate");
                // OnGUI runs once per frame here, whereas Unity calls it several times a frame, at
                // least once for layout and once for repaint, and again for each input event.
                RunMessage("OnGUI");
                ProcessDestroys();
                foreach (SceneLoad load in s_PendingLoads.ToArray())
                {
                    s_PendingLoads.Remove(load);
                    LoadLevelNow(load.Index, load.Name);
                }
                Input.EndFrame();
                s_GameObjects.RemoveAll(go => go.m_Destroyed);
                s_Components.RemoveAll(c => c.m_Destroyed);
                s_Coroutines.RemoveAll(co => co.m_Done);
                s_Invokes.RemoveAll(e => e.Cancelled);
            }
            finally
            {
                s_InFrame = false;
            }
        }

        private static void StartPass()
        {
            foreach (Component c in s_Components.ToArray())
            {
                if (c.m_Destroyed || !c.m_EnabledCalled || c.m_Started) continue;
                c.m_Started = true;
                Call(c, "Start", null, false);
            }
        }

        private static void RunMessage(string message)
        {
            foreach (Component c in s_Components.ToArray())
            {
                if (c.m_Destroyed || !c.m_EnabledCalled || !c.m_Started) continue;
                MethodEntry e = FindEntry(c.GetType(), message, false);
                if (e.Method != null && e.ParameterCount == 0) Invoke(c, e, null);
            }
        }

        private static bool OwnerAlive(Coroutine co)
        {
            MonoBehaviour owner = co.m_Owner;
            return !owner.m_Destroyed && owner.gameObject.activeInHierarchy;
        }

        private static void CoroutinePass()
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (!OwnerAlive(co))
                {
                    co.Stop();
                    continue;
                }
                if (co.ReadyInFramePass()) co.Advance();
            }
        }

        private static void InvokePass()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.Cancelled) continue;
                if (e.Owner.m_Destroyed)
                {
                    e.Cancelled = true;
                    continue;
                }
                if (Time.s_Time < e.Due - 1e-5) continue;
                if (e.Repeat > 0f) e.Due += e.Repeat;
                else e.Cancelled = true;
                if (!Call(e.Owner, e.Method, null, false))
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
            }
        }

        #endregion

        #region Objects and lifecycle

        internal static void Register(GameObject go) { s_GameObjects.Add(go); }

        internal static void Register(Component c) { s_Components.Add(c); }

        /// <summary>A snapshot of the live GameObjects in creation order.</summary>
        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (!go.m_Destroyed) yield return go;
            }
        }

        /// <summary>A snapshot of the live components in creation order.</summary>
        internal static IEnumerable<Component> LiveComponents()
        {
            foreach (Component c in s_Components.ToArray())
            {
                if (!c.m_Destroyed) yield return c;
            }
        }

        /// <summary>The object has just become active in the hierarchy: Awake (once) and OnEnable on it and its active descendants.</summary>
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                AwakeAndEnable(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf) Activate(child.gameObject);
            }
        }

        internal static void AwakeAndEnable(Component c)
        {
            if (c.m_Destroyed) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Call(c, "Awake", null, false);
            }
            if (!c.m_Destroyed && !c.m_EnabledCalled && c.IsEnabledSelf && c.gameObject.activeInHierarchy) Enable(c);
        }

        internal static void Enable(Component c)
        {
            c.m_EnabledCalled = true;
            Call(c, "OnEnable", null, false);
        }

        internal static void Disable(Component c, bool deactivating)
        {
            c.m_EnabledCalled = false;
            Call(c, "OnDisable", null, false);
            if (deactivating && c is MonoBehaviour mb) StopCoroutines(mb);
        }

        /// <summary>The object has just become inactive in the hierarchy: OnDisable on it and its descendants; their coroutines stop.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_EnabledCalled) Disable(c, true);
                else if (c is MonoBehaviour mb) StopCoroutines(mb);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf) Deactivate(child.gameObject);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_Destroys.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + Math.Max(0f, delay)));
        }

        private static void ProcessDestroys()
        {
            var due = new List<Object>();
            s_Destroys.RemoveAll(d =>
            {
                if (Time.s_Time < d.Value - 1e-5) return false;
                due.Add(d.Key);
                return true;
            });
            foreach (Object obj in due) DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c) DestroyComponent(c);
            else obj.m_Destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c.m_EnabledCalled) Disable(c, false);
            if (c.m_Awoken) Call(c, "OnDestroy", null, false);
            c.gameObject.m_Components.RemoveAll(x => ReferenceEquals(x, c));
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                CancelInvokes(mb, null);
            }
        }

        /// <summary>OnDisable then OnDestroy over the whole hierarchy, then every object in it is gone.</summary>
        private static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c.m_EnabledCalled) Disable(c, true);
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c.m_Awoken && !c.m_Destroyed) Call(c, "OnDestroy", null, false);
                }
            }
            Transform parent = go.m_Transform.m_Parent;
            if ((object)parent != null) parent.m_Children.RemoveAll(x => ReferenceEquals(x, go.m_Transform));
            go.m_Transform.m_Parent = null;
            foreach (GameObject g in all)
            {
                g.m_Destroyed = true;
                foreach (Component c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour mb)
                    {
                        StopCoroutines(mb);
                        CancelInvokes(mb, null);
                    }
                }
            }
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) Collect(child.gameObject, all);
        }

        #endregion

        #region Messages

        /// <summary>The most derived method of that name on a script type (any visibility, at most one parameter; the
        /// one with an argument when withArg, else the parameterless one, is preferred).</summary>
        internal static MethodInfo FindMethod(Type type, string name, bool withArg = false)
        {
            return FindEntry(type, name, withArg).Method;
        }

        private sealed class MethodEntry
        {
            public MethodInfo Method;
            public int ParameterCount;
        }

        private static MethodEntry FindEntry(Type type, string name, bool withArg)
        {
            var key = (type, name, withArg);
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue(key, out MethodEntry cached)) return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                 && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                MethodInfo other = null;
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == (withArg ? 1 : 0)) { found = m; break; }
                    if (n <= 1 && other == null) other = m;
                }
                if (found == null) found = other;
                if (found != null) break;
            }
            var entry = new MethodEntry { Method = found, ParameterCount = found == null ? 0 : found.GetParameters().Length };
            lock (s_Methods)
            {
                s_Methods[key] = entry;
            }
            return entry;
        }

        /// <summary>Calls the named method on the object if it has one; exceptions are logged. True when a method was found.</summary>
        internal static bool Call(Object target, string name, object arg, bool withArg)
        {
            MethodEntry e = FindEntry(target.GetType(), name, withArg);
            if (e.Method == null) return false;
            Invoke(target, e, arg);
            return true;
        }

        private static void Invoke(Object target, MethodEntry e, object arg)
        {
            try
            {
                object result = e.Method.Invoke(target, e.ParameterCount == 0 ? null : new[] { arg });
                // Any message method that returns an IEnumerator is started as a coroutine here,
                // Awake included, whereas Unity does not run Awake as a coroutine.
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex);
            }
            catch (ArgumentException ex)
            {
                Debug.LogException(ex);
            }
        }

        /// <summary>SendMessage: calls the method on every component of the object that has it.</summary>
        internal static bool Send(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Destroyed) continue;
                received |= Call(c, name, value, value != null);
            }
            return received;
        }

        #endregion

        #region Coroutines and Invoke

        internal static void AddCoroutine(Coroutine co) { s_Coroutines.Add(co); }

        internal static List<Coroutine> CoroutinesOf(MonoBehaviour owner)
        {
            var result = new List<Coroutine>();
            foreach (Coroutine co in s_Coroutines)
            {
                if (!co.m_Done && ReferenceEquals(co.m_Owner, owner)) result.Add(co);
            }
            return result;
        }

        private static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in CoroutinesOf(owner)) co.Stop();
        }

        /// <summary>A coroutine ended: those waiting on it go on at once.</summary>
        internal static void CoroutineFinished(Coroutine finished)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.WaitsOn(finished) && OwnerAlive(co)) co.Advance();
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time.s_Time + delay, Repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in s_Invokes)
            {
                if (ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method)) e.Cancelled = true;
            }
        }

        #endregion

        #region Scenes

        /// <summary>Application.LoadLevel: inside a frame the load happens at the end of it, between frames at once.</summary>
        internal static void RequestLoad(int index, string name)
        {
            if (s_InFrame) s_PendingLoads.Add(new SceneLoad { Index = index, Name = name });
            else LoadLevelNow(index, name);
        }

        /// <summary>Application.LoadLevelAsync: the load happens at the start of the next frame; then the operation is done.</summary>
        internal static AsyncOperation RequestLoadAsync(int index, string name)
        {
            // The load always completes at the start of the very next frame here, whereas in Unity
            // an asynchronous scene load may take several frames.
            var op = new AsyncOperation();
            s_AsyncLoads.Add(new SceneLoad { Index = index, Name = name, Operation = op });
            return op;
        }

        private static void LoadLevelNow(int index, string name)
        {
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad) DestroyGameObject(go);
            }
            s_LoadedLevel = index;
            s_LoadedLevelName = name;
            Time.s_LevelLoadTime = Time.s_Time;
            try
            {
                SceneBuilder?.Invoke(name);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            foreach (Component c in LiveComponents())
            {
                if (c is MonoBehaviour && !c.m_Destroyed && c.gameObject.activeInHierarchy)
                    Call(c, "OnLevelWasLoaded", index, true);
            }
        }

        #endregion

        #region Log

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            if (EchoLog)
            {
                string prefix = type == LogType.Log ? "" : type + ": ";
                Console.Out.WriteLine(prefix + condition);
                if (type == LogType.Exception && !string.IsNullOrEmpty(stackTrace)) Console.Out.WriteLine(stackTrace);
            }
            try
            {
                Logged?.Invoke(condition, stackTrace, type);
            }
            catch (Exception)
            {
                // A failing log listener must not break the caller.
            }
            Application.RaiseLog(condition, stackTrace, type);
        }

        #endregion
    }
}
