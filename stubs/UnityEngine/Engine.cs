// Stand-in for Unity's player loop (Engine: frames, life cycle, timers, destroys, scene loads) and UnityEngine.Time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(double at, MonoBehaviour owner, Action action)> timers = new List<(double, MonoBehaviour, Action)>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static bool building;

        public static bool QuitRequested { get; internal set; }

        // The project's Script Execution Order settings (type -> order; others 0): Starts run by it, then as created.
        public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();

        public static void RunFrames(int frames, float deltaTime = 0.1f)
        {
            for (int i = 0; i < frames; i++) Frame(deltaTime);
        }

        public static void Reset()
        {
            foreach (var g in objects.ToList()) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            timers.Clear();
            toDestroy.Clear();
            UnityWebRequest.AbortAll();
            Resources.cache.Clear();
            SceneManager.Clear();
            Time.timeAsDouble = 0;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Time.deltaTime = Time.unscaledDeltaTime = 0f;
            QuitRequested = false;
            Input.touches = new Touch[0];
            Input.KeysDown = new KeyCode[0];
        }

        public static void SendApplicationPause(bool paused)
        {
            foreach (var mb in behaviours.Where(b => b.live).ToList()) Call(mb, "OnApplicationPause", paused);
        }

        static void Frame(float dt)
        {
            UnityWebRequest.CompleteAll();
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            // Time.deltaTime is dt times timeScale with no upper limit, unlike Unity, which caps
            // it at Time.maximumDeltaTime (one third of a second by default), so RunFrames(1, 1f)
            // gives a deltaTime of 1 here where Unity would give at most about 0.33.
            Time.deltaTime = dt * Time.timeScale;
            Time.timeAsDouble += Time.deltaTime;
            SceneManager.ApplyPending();
            var snapshot = behaviours.Where(b => !b.dead).ToList();
            foreach (var mb in snapshot.Where(b => !b.started).OrderBy(b => ExecutionOrder.TryGetValue(b.GetType(), out int o) ? o : 0))
                if (mb.live && !mb.dead)
                {
                    mb.started = true;
                    if (Call(mb, "Start") is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
                }
            foreach (var mb in snapshot) if (mb.live && mb.started && !mb.dead) Call(mb, "Update");
            foreach (var c in coroutines.ToList()) if (Alive(c) && c.Ready(false)) c.Step();
            var due = timers.Where(t => t.at <= Time.timeAsDouble).ToList();
            timers.RemoveAll(t => t.at <= Time.timeAsDouble);
            foreach (var t in due) if (t.owner is null || t.owner) t.action();
            foreach (var mb in snapshot) if (mb.live && mb.started && !mb.dead) Call(mb, "LateUpdate");
            foreach (var c in coroutines.ToList()) if (Alive(c) && c.Ready(true)) c.Step();
            coroutines.RemoveAll(c => c.done);
            while (toDestroy.Count > 0)
            {
                var batch = toDestroy.ToList();
                toDestroy.Clear();
                batch.ForEach(DestroyNow);
            }
            behaviours.RemoveAll(b => b.dead);
            Input.KeysDown = new KeyCode[0];
        }

        static bool Alive(Coroutine c)
        {
            if (!c.done && (c.owner.dead || !c.owner.gameObject.activeInHierarchy)) c.Stop();
            return !c.done;
        }

        internal static void AddTimer(float delay, MonoBehaviour owner, Action action) => timers.Add((Time.timeAsDouble + delay, owner, action));

        internal static void QueueDestroy(Object obj)
        {
            if (!toDestroy.Contains(obj)) toDestroy.Add(obj);
        }

        /// <summary>
        /// A Transform passed to this stub is ignored and nothing is logged, unlike Unity, which
        /// refuses to destroy a Transform and logs an error telling the caller to destroy the
        /// GameObject instead.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (var ch in go.transform.children.ToList()) DestroyNow(ch.gameObject);
                foreach (var c in go.components.ToList()) DestroyComponent(c);
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c && !(c is Transform)) { DestroyComponent(c); c.gameObject.components.Remove(c); }
            else if (!(obj is Transform)) obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb && !mb.dead)
            {
                mb.dead = true;
                Refresh(mb);
                if (mb.awoken) Call(mb, "OnDestroy");
                mb.StopAllCoroutines();
            }
            c.destroyed = true;
        }

        internal static void Refresh(MonoBehaviour mb)
        {
            if (building || mb.gameObject.isAsset) return;
            bool act = !mb.dead && mb.gameObject.activeInHierarchy;
            if (act && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
                act = !mb.dead && mb.gameObject.activeInHierarchy;
            }
            bool on = act && mb.enabled && mb.awoken;
            if (on != mb.live)
            {
                mb.live = on;
                Call(mb, on ? "OnEnable" : "OnDisable");
            }
            if (!act) mb.StopAllCoroutines();
        }

        internal static void RefreshTree(GameObject go)
        {
            if (building) return;
            foreach (var c in go.components.ToList()) if (c is MonoBehaviour mb) Refresh(mb);
            foreach (var ch in go.transform.children.ToList()) RefreshTree(ch.gameObject);
        }

        internal static void Build(Action build)
        {
            building = true;
            try { build(); }
            finally { building = false; }
            foreach (var mb in behaviours.ToList()) if (!mb.dead) Refresh(mb);
        }

        internal static void UnloadScene()
        {
            foreach (var g in objects.Where(o => o.transform.parent == null && !o.keepOnLoad).ToList()) DestroyNow(g);
            behaviours.RemoveAll(b => b.dead);
        }

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methods[(type, name, args)] = m;
        }

        internal static object Call(MonoBehaviour mb, string name, params object[] args)
        {
            var m = FindMethod(mb.GetType(), name, args.Length);
            if (m == null) return null;
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        internal static void SendMessage(GameObject go, string name, object arg)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                if (FindMethod(mb.GetType(), name, 1) != null) Call(mb, name, arg);
                else Call(mb, name);
        }
    }

    public static class Time
    {
        internal static double timeAsDouble;
        public static float time => (float)timeAsDouble;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// This stub returns the current deltaTime unchanged, unlike Unity, which smooths it over
        /// recent frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }
}
