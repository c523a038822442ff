// Stand-in for the Unity engine: the player loop (scene, lifecycle messages, coroutines, destroys), Time, Application and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    // Host only: the whole class. One global scene; NewScene, then build the scene and prefabs, LoadScene, then RunFrame per frame.
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Camera> Cameras = new List<Camera>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> updates = new List<MonoBehaviour>(), fixedUpdates = new List<MonoBehaviour>(), lateUpdates = new List<MonoBehaviour>();
        static readonly List<(Object obj, int frame, float time, bool timed)> destroys = new List<(Object, int, float, bool)>();
        static bool loading = true, inFrame;

        /// <summary>
        /// Only these six messages are ever looked up and sent. Unity also sends OnEnable,
        /// OnDisable, OnApplicationQuit and others, which this stub never calls.
        /// </summary>
        sealed class Messages { public MethodInfo Awake, Start, Update, FixedUpdate, LateUpdate, OnDestroy; }
        static readonly Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();

        // Host only: ends the current scene (OnDestroy on awakened behaviours), forgets everything, resets Time, Input,
        // targetFrameRate and the quit flag, and begins scene loading: objects created now get no Awake until LoadScene.
        public static void NewScene()
        {
            loading = true;
            inFrame = false;
            foreach (var go in Objects.ToArray()) if (!go.destroyed) CallOnDestroy(go);
            foreach (var go in Objects) MarkDestroyed(go);
            Objects.Clear(); Cameras.Clear(); Coroutines.Clear(); destroys.Clear();
            pendingStart.Clear(); updates.Clear(); fixedUpdates.Clear(); lateUpdates.Clear();
            Time.Reset();
            Input.Reset();
            Application.targetFrameRate = -1;
            Application.QuitRequested = false;
        }

        // Host only: ends scene loading: Awake for every behaviour on active scene objects, objects then components in creation order.
        public static void LoadScene()
        {
            loading = false;
            foreach (var go in Objects.ToArray()) AwakeObject(go);
        }

        // Host only: runs one frame: pacing, Time, Start, FixedUpdate steps, Update, coroutines, LateUpdate, due destroys.
        public static void RunFrame()
        {
            if (loading) LoadScene();
            Time.BeginFrame(Application.targetFrameRate);
            inFrame = true;
            try
            {
                RunStarts();
                while (Time.NextFixedStep())
                {
                    Time.inFixedStep = true;
                    try { Run(fixedUpdates, 1); } finally { Time.inFixedStep = false; }
                }
                RunStarts();
                Run(updates, 0);
                RunCoroutines();
                RunStarts();
                Run(lateUpdates, 2);
                RunDestroys();
            }
            finally
            {
                inFrame = false;
                Input.EndFrame();
            }
        }

        static Messages Lookup(Type type)
        {
            if (messageCache.TryGetValue(type, out var m)) return m;
            m = new Messages
            {
                Awake = Find(type, "Awake"), Start = Find(type, "Start"), Update = Find(type, "Update"),
                FixedUpdate = Find(type, "FixedUpdate"), LateUpdate = Find(type, "LateUpdate"), OnDestroy = Find(type, "OnDestroy"),
            };
            return messageCache[type] = m;
        }

        // The most derived declaration wins, private ones and those of base classes included.
        static MethodInfo Find(Type type, string name)
        {
            for (var t = type; t is not null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (m is not null) return m.IsAbstract ? null : m;
            }
            return null;
        }

        /// <summary>
        /// An exception thrown by a message is logged through Debug.LogError as LogType.Error,
        /// whereas Unity reports script exceptions as LogType.Exception.
        /// </summary>
        static void Invoke(MonoBehaviour mb, MethodInfo m)
        {
            if (m is null) return;
            try
            {
                var result = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
                if (result is IEnumerator routine) mb.StartCoroutine(routine);
            }
            catch (Exception e) { Debug.LogError(e); }
        }

        static Action MakeCall(MonoBehaviour mb, MethodInfo m)
        {
            if (m is null) return null;
            if (m.ReturnType == typeof(void)) return (Action)m.CreateDelegate(typeof(Action), mb);
            return () => m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        static void DoAwake(MonoBehaviour mb)
        {
            mb.awakened = true;
            var m = Lookup(mb.GetType());
            pendingStart.Add(mb);
            if ((mb.updateCall = MakeCall(mb, m.Update)) is not null) updates.Add(mb);
            if ((mb.fixedUpdateCall = MakeCall(mb, m.FixedUpdate)) is not null) fixedUpdates.Add(mb);
            if ((mb.lateUpdateCall = MakeCall(mb, m.LateUpdate)) is not null) lateUpdates.Add(mb);
            Invoke(mb, m.Awake);
        }

        static void AwakeObject(GameObject go)
        {
            if (go.destroyed || !go.activeInHierarchy || go.IsPrefab) return;
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour mb && !mb.awakened && !mb.destroyed) DoAwake(mb);
            }
        }

        // Awake for the behaviours of go and its children that are active and not yet awake (outside scene loading).
        internal static void AwakeTree(GameObject go)
        {
            if (loading || go.destroyed || !go.activeInHierarchy || go.IsPrefab) return;
            Walk(go);
            static void Walk(GameObject g)
            {
                AwakeObject(g);
                foreach (var child in g.transform.children.ToArray())
                    if (child.gameObject.activeSelf) Walk(child.gameObject);
            }
        }

        internal static void AwakeIfActive(MonoBehaviour mb)
        {
            var go = mb.gameObject;
            if (!loading && !mb.awakened && go.activeInHierarchy && !go.IsPrefab) DoAwake(mb);
        }

        // After SetActive or SetParent: Awake what became active, stop coroutines of what became inactive.
        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now && !wasActive) AwakeTree(go);
            else if (!now && wasActive)
                foreach (var c in Coroutines) if (!c.owner.gameObject.activeInHierarchy) c.done = true;
        }

        static void RunStarts()
        {
            if (pendingStart.Count == 0) return;
            bool any = false;
            for (int i = 0; i < pendingStart.Count; i++)
            {
                var mb = pendingStart[i];
                if (mb is null) continue;
                if (mb.destroyed) { pendingStart[i] = null; any = true; continue; }
                if (!mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                pendingStart[i] = null; any = true;
                mb.started = true;
                Invoke(mb, Lookup(mb.GetType()).Start);
            }
            if (any) pendingStart.RemoveAll(x => x is null);
        }

        static void Run(List<MonoBehaviour> list, int which)
        {
            for (int i = 0; i < list.Count; i++)
            {
                var mb = list[i];
                if (mb.destroyed || !mb.started || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                try { (which == 0 ? mb.updateCall : which == 1 ? mb.fixedUpdateCall : mb.lateUpdateCall)(); }
                catch (Exception e) { Debug.LogError(e); }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine is null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            Coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e) { c.done = true; Debug.LogError(e); return; }
            var y = c.routine.Current;
            c.waitFrame = Time.frameCount;
            c.waitUntil = y is WaitForSeconds w ? Time.time + w.seconds : 0f;
            c.waitFor = y as Coroutine;
            if (y is IEnumerator nested && !c.done) c.waitFor = StartCoroutine(c.owner, nested, null);
        }

        static void RunCoroutines()
        {
            int n = Coroutines.Count;
            for (int i = 0; i < n; i++)
            {
                var c = Coroutines[i];
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (Time.frameCount <= c.waitFrame || Time.time < c.waitUntil || (c.waitFor is not null && !c.waitFor.done)) continue;
                Step(c);
            }
            Coroutines.RemoveAll(c => c.done);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj is null || obj.destroyed) return;
            if (t > 0f) destroys.Add((obj, 0, Time.time + t, true));
            else destroys.Add((obj, inFrame ? Time.frameCount : Time.frameCount + 1, 0f, false));
        }

        static void RunDestroys()
        {
            bool any = false;
            for (int i = 0; i < destroys.Count; i++)
            {
                var d = destroys[i];
                if (d.timed ? Time.time < d.time : Time.frameCount < d.frame) continue;
                destroys.RemoveAt(i--);
                if (d.obj.destroyed) continue;
                DestroyNow(d.obj);
                any = true;
            }
            if (!any) return;
            Objects.RemoveAll(o => o.destroyed);
            Cameras.RemoveAll(c => c.destroyed);
            updates.RemoveAll(b => b.destroyed);
            fixedUpdates.RemoveAll(b => b.destroyed);
            lateUpdates.RemoveAll(b => b.destroyed);
            foreach (var c in Coroutines) if (c.owner.destroyed) c.done = true;
        }

        static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (var g in all) CallOnDestroy(g);
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
                foreach (var g in all) MarkDestroyed(g);
            }
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb && mb.awakened) Invoke(mb, Lookup(mb.GetType()).OnDestroy);
                comp.gameObject?.components.Remove(comp);
                comp.destroyed = true;
            }
            else obj.destroyed = true;
        }

        // OnDestroy for the behaviours of go that have had Awake and are not destroyed yet.
        static void CallOnDestroy(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awakened && !mb.destroyed) Invoke(mb, Lookup(mb.GetType()).OnDestroy);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components) c.destroyed = true;
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var child in go.transform.children) Collect(child.gameObject, all);
        }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double now, delta, lastFrameStart = -1;
        static int fixedSteps, frames;
        internal static bool inFixedStep;

        public static float deltaTime => inFixedStep ? fixedDeltaTime : (float)delta;
        /// <summary>
        /// This is fixed at 0.02 with no setter. Unity's default is the same, but there
        /// Time.fixedDeltaTime can be set.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static float time => inFixedStep ? fixedTime : (float)now;
        public static float fixedTime => (float)(fixedSteps * 0.02);
        /// <summary>
        /// Time.Reset, which NewScene calls, restarts this clock and sets frameCount back to zero.
        /// In Unity, both count from application start and are not reset by scene loads.
        /// </summary>
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
        public static int frameCount => frames;

        internal static void Reset()
        {
            clock.Restart();
            now = delta = 0; lastFrameStart = -1;
            fixedSteps = frames = 0;
            inFixedStep = false;
        }

        internal static void BeginFrame(int targetFrameRate)
        {
            if (targetFrameRate > 0 && lastFrameStart >= 0)
            {
                double due = lastFrameStart + 1.0 / targetFrameRate;
                double wait = due - clock.Elapsed.TotalSeconds;
                if (wait > 0.002) Thread.Sleep(TimeSpan.FromSeconds(wait - 0.001));
                while (clock.Elapsed.TotalSeconds < due) Thread.Yield();
            }
            double start = clock.Elapsed.TotalSeconds;
            delta = lastFrameStart < 0 ? 0.02 : Math.Min(start - lastFrameStart, 1.0 / 3.0);
            lastFrameStart = start;
            now += delta;
            frames++;
        }

        internal static bool NextFixedStep()
        {
            if ((fixedSteps + 1) * 0.02 > now + 1e-9) return false;
            fixedSteps++;
            return true;
        }
    }

    /// <summary>
    /// Unity's LogType also has Assert and Exception, and its values differ: Error 0, Assert 1,
    /// Warning 2, Log 3, Exception 4. Here Warning is 1 and Log is 2.
    /// </summary>
    public enum LogType { Error, Warning, Log }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static string dataPath { get; set; } = System.IO.Path.Combine(Environment.CurrentDirectory, "Data"); // Host only: the setter.
        /// <summary>
        /// This is always false here, whereas Unity returns true when running in the editor.
        /// </summary>
        public static bool isEditor => false;
        public static int targetFrameRate { get; set; } = -1;
        public static bool QuitRequested { get; internal set; } // Host only: set by Quit, reset by PlayerLoop.NewScene.
        /// <summary>
        /// This only sets the flag for the host to read, whereas Unity's Application.Quit shuts the
        /// player down.
        /// </summary>
        public static void Quit() => QuitRequested = true;

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    public static class Debug
    {
        static readonly object gate = new object();

        public static void Log(object message) => Write(message, LogType.Log, "");
        public static void LogWarning(object message) => Write(message, LogType.Warning, "Warning: ");
        public static void LogError(object message) => Write(message, LogType.Error, "Error: ");

        static void Write(object message, LogType type, string prefix)
        {
            string text = message?.ToString() ?? "Null";
            lock (gate)
            {
                Console.Out.WriteLine(prefix + text);
                Console.Out.Flush();
                // The stack trace passed to logMessageReceived is always empty here, whereas Unity
                // fills it in according to its stack trace settings.
                Application.RaiseLog(text, "", type);
            }
        }
    }
}
