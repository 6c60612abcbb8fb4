// Stand-in for the Unity player loop: the host registers scene builders, makes prefabs and drives frames;
// the engine's object lists, message dispatch, timers, coroutines, scene loads and destroys live here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public static readonly List<string> Log = new List<string>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string name, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(float due, Action action)> scheduled = new List<(float, Action)>();
        static readonly List<Object> destroys = new List<Object>();
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<string> sceneNames = new List<string>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static readonly List<(string name, LoadSceneMode mode, SceneData unload, AsyncOperation op)> pendingScenes = new List<(string, LoadSceneMode, SceneData, AsyncOperation)>();
        internal static readonly SceneData ddol = new SceneData { name = "DontDestroyOnLoad" }, prefabs = new SceneData { name = "Prefabs" };
        internal static SceneData active, building;
        internal static SceneData CurrentScene => building ?? active;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static List<Behaviour> deferred;
        static float fixedAccum;

        static Host() { Reset(); }

        public static void RegisterScene(string name, Action build)
        {
            builders[name] = build;
            if (!sceneNames.Contains(name)) sceneNames.Add(name);
        }

        public static void Build(Action build) => Deferred(build, false);

        public static GameObject Prefab(string name, Action<GameObject> fill)
        {
            GameObject g = null;
            Deferred(() => { g = new GameObject(name) { scene = prefabs }; fill(g); }, true);
            return g;
        }

        public static void Frame(float dt = 1f / 30)
        {
            Input.NextFrame();
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;

            var starting = pendingStart.ToArray();
            pendingStart.Clear();
            foreach (var b in starting)
                if (b.onNow && !b.started) { b.started = true; Call(b, "Start"); }

            fixedAccum += Time.deltaTime;
            float d = Time.deltaTime, fdt = Time.fixedDeltaTime;
            // Fixed steps are not capped per frame here; Unity limits Time.deltaTime with
            // Time.maximumDeltaTime, which bounds the catch-up.
            while (fdt > 0 && fixedAccum >= fdt)
            {
                fixedAccum -= fdt;
                Time.deltaTime = fdt;
                // Bodies move before FixedUpdate is sent here; in Unity the physics step follows
                // FixedUpdate.
                foreach (var g in objects.ToArray())
                    if (!g.dead && g.live && g.activeInHierarchy) foreach (var rb in g.GetComponents<Rigidbody2D>()) rb.Step(fdt);
                Send("FixedUpdate");
            }
            Time.deltaTime = d;

            Send("Update");

            foreach (var t in invokes.ToArray())
            {
                if (t.due > Time.time || !invokes.Remove(t) || t.owner.dead) continue;
                if (!Call(t.owner, t.name)) Debug.LogError($"Trying to Invoke method: {t.owner.GetType().Name}.{t.name} couldn't be called.");
            }
            foreach (var s in scheduled.ToArray())
                if (s.due <= Time.time) { scheduled.Remove(s); Try(s.action); }
            Resume();

            Send("LateUpdate");

            var ops = pendingScenes.ToArray();
            pendingScenes.Clear();
            foreach (var op in ops) LoadNow(op.name, op.mode, op.unload, op.op);

            while (destroys.Count > 0)
            {
                var due = destroys.ToArray();
                destroys.Clear();
                foreach (var x in due) DestroyNow(x);
            }
        }

        public static void Run(float seconds, float dt = 1f / 30)
        {
            for (int n = (int)Math.Ceiling(seconds / dt - 1e-4); n > 0; n--) Frame(dt);
        }

        public static bool RunUntil(Func<bool> done, float maxSeconds = 60, float dt = 1f / 30)
        {
            for (float t = 0; !done(); t += dt)
            {
                if (t >= maxSeconds) return false;
                Frame(dt);
            }
            return true;
        }

        public static void Reset()
        {
            foreach (var g in objects.ToArray()) if (!g.dead && g.transform.parent_ == null) DestroyNow(g);
            objects.Clear(); behaviours.Clear(); pendingStart.Clear(); coroutines.Clear(); invokes.Clear();
            scheduled.Clear(); destroys.Clear(); builders.Clear(); sceneNames.Clear(); scenes.Clear(); pendingScenes.Clear();
            deferred = null;
            building = null;
            active = new SceneData { name = "" };
            scenes.Add(active);
            SceneManager.ClearEvents();
            Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
            fixedAccum = 0;
            Input.Clear();
            lock (Log) Log.Clear();
        }

        internal static void Write(string line)
        {
            Console.WriteLine(line);
            lock (Log) Log.Add(line);
        }

        internal static void Deferred(Action build, bool discard)
        {
            var outer = deferred;
            var mine = deferred = new List<Behaviour>();
            try { build(); }
            finally { deferred = outer; }
            if (discard) return;
            if (outer != null) outer.AddRange(mine);
            else foreach (var b in mine) Activate(b);
        }

        internal static void Schedule(float delay, Action action) => scheduled.Add((Time.time + delay, action));

        // messages: found by name on the component's type, private or not; exceptions are logged
        internal static bool Call(object target, string name, object arg = null)
        {
            var type = target.GetType();
            if (!methods.TryGetValue((type, name), out var m))
            {
                for (var t = type; m == null && t != null; t = t.BaseType)
                    foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; break; }
                methods[(type, name)] = m;
            }
            if (m == null) return false;
            try
            {
                var r = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        static void Try(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        static void Send(string message)
        {
            foreach (var b in behaviours.ToArray()) if (b.onNow && b.started) Call(b, message);
        }

        static void Resume()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (!co.done && (co.owner.dead || !co.owner.go.activeInHierarchy)) co.done = true;
                if (!co.done && co.Ready()) co.Step();
            }
            coroutines.RemoveAll(c => c.done);
        }

        // life cycle: Awake once when first active, OnEnable/OnDisable as active-and-enabled changes, Start before first Update
        internal static void Added(Behaviour b)
        {
            behaviours.Add(b);
            Activate(b);
        }

        internal static void Activate(Behaviour b)
        {
            if (deferred != null) { deferred.Add(b); return; }
            if (b.dead || !b.go.activeInHierarchy || !b.go.live) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b._enabled && !b.onNow && !b.dead && b.go.activeInHierarchy)
            {
                b.onNow = true;
                Call(b, "OnEnable");
                if (!b.started) pendingStart.Add(b);
            }
        }

        internal static void Deactivate(Behaviour b, bool stopCoroutines)
        {
            if (b.onNow) { b.onNow = false; Call(b, "OnDisable"); }
            if (stopCoroutines) foreach (var co in coroutines) if (co.owner == (object)b) co.done = true;
        }

        internal static void Propagate(GameObject g, bool on)
        {
            foreach (var c in g.comps.ToArray())
                if (c is Behaviour b) { if (on) Activate(b); else Deactivate(b, true); }
            foreach (var ch in g.transform.children.ToArray()) if (ch.go._active) Propagate(ch.go, on);
        }

        // destroying: queued to the end of the frame, or now
        internal static void QueueDestroy(Object obj) => destroys.Add(obj);

        internal static void DestroyNow(Object o)
        {
            if (o.dead) return;
            if (o is GameObject g)
            {
                if (g.activeInHierarchy) Propagate(g, false);
                g.transform.parent_?.children.Remove(g.transform);
                var all = new List<GameObject>();
                Collect(g, all);
                foreach (var x in all)
                    foreach (var c in x.comps.ToArray()) if (c is Behaviour b && b.awoken) Call(b, "OnDestroy");
                foreach (var x in all)
                {
                    foreach (var c in x.comps) Dead(c);
                    x.dead = true;
                    objects.Remove(x);
                }
            }
            else if (o is Transform) Debug.LogError("Can't destroy Transform component. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
            else if (o is Component c)
            {
                if (c is Behaviour b)
                {
                    Deactivate(b, true);
                    if (b.awoken) Call(b, "OnDestroy");
                }
                c.go.comps.Remove(c);
                Dead(c);
            }
            else o.dead = true;
        }

        static void Collect(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (var ch in g.transform.children) Collect(ch.go, all);
        }

        static void Dead(Component c)
        {
            c.dead = true;
            if (c is Behaviour b) { behaviours.Remove(b); b.onNow = false; }
            if (c is MonoBehaviour) invokes.RemoveAll(t => t.owner == (object)c);
        }

        static void LoadNow(string name, LoadSceneMode mode, SceneData unload, AsyncOperation op)
        {
            if (unload != null)
            {
                Unload(unload);
                op.isDone = true;
                return;
            }
            if (mode == LoadSceneMode.Single)
                foreach (var s in scenes.ToArray()) Unload(s);
            var scene = new SceneData { name = name, buildIndex = sceneNames.IndexOf(name) };
            scenes.Add(scene);
            if (mode == LoadSceneMode.Single) active = scene;
            Deferred(() =>
            {
                building = scene;
                try { builders[name](); }
                catch (Exception e) { Debug.LogException(e); }
                finally { building = null; }
            }, false);
            Try(() => SceneManager.RaiseLoaded(scene, mode));
        }

        static void Unload(SceneData s)
        {
            foreach (var g in objects.ToArray())
                if (!g.dead && g.transform.parent_ == null && g.scene == s) DestroyNow(g);
            s.loaded = false;
            scenes.Remove(s);
            if (active == s && scenes.Count > 0) active = scenes[0];
        }
    }
}
