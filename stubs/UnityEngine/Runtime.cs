// A headless stand-in for the Unity engine: the player loop (Start, FixedUpdate, triggers, Update,
// coroutines, Invoke, LateUpdate, end of frame), Destroy timing, scene loading and messages found by
// name. Deterministic and single-threaded: a frame is always 0.02 s.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // stand-in host: what the Unity player does around the scripts, driven by the example and tests.
    public static class Runtime
    {
        public static Action<int> sceneBuilder;
        public static bool quit;

        // Scene components and behaviours in creation order; destroyed ones are dropped at the end of
        // the frame.
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static bool dirty;
        internal static int? sceneToLoad;

        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Delayed> invokes = new List<Delayed>();
        static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
        static int frame;
        static long tick;
        static double fixedTime;
        const float step = 0.02f;
        const double epsilon = 1e-6;

        sealed class Delayed
        {
            public MonoBehaviour owner;
            public string name;
            public double at;
            public long since;
        }

        enum Phase { Fixed, Update, End }

        public static void Frame()
        {
            frame++;
            Time.unscaledDeltaTime = step;
            Time.deltaTime = step * Time.timeScale;
            Time.now += Time.deltaTime;
            Time.sinceLoad += Time.deltaTime;

            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour b = behaviours[i];
                if (!b.started && Receives(b))
                {
                    b.started = true;
                    Call(b, "Start", null, out _);
                }
            }
            for (fixedTime += Time.deltaTime; fixedTime >= step - epsilon; fixedTime -= step)
            {
                Message("FixedUpdate");
                Physics.Triggers();
                Resume(Phase.Fixed);
            }
            Message("Update");
            Resume(Phase.Update);
            RunInvokes();
            Message("LateUpdate");
            Resume(Phase.End);

            var due = destroys.FindAll(d => Time.now >= d.at - epsilon);
            destroys.RemoveAll(d => Time.now >= d.at - epsilon);
            foreach (var d in due) DestroyNow(d.obj);
            if (dirty)
            {
                dirty = false;
                components.RemoveAll(c => c.destroyed);
                behaviours.RemoveAll(b => b.destroyed);
            }
            if (sceneToLoad is int scene)
            {
                sceneToLoad = null;
                // Every scene component is marked destroyed with no message, where Unity calls
                // OnDestroy on them and keeps the objects marked DontDestroyOnLoad.
                foreach (Component c in components) c.destroyed = c.gameObject.destroyed = true;
                Forget();
                Time.sinceLoad = 0;
                sceneBuilder?.Invoke(scene);
            }
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Round(seconds / step); n > 0; n--) Frame();
        }

        // Takes root and its children out of the scene: an asset, which only Instantiate uses.
        public static void MakePrefab(GameObject root)
        {
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) t.gameObject.asset = true;
            components.RemoveAll(c => c.gameObject.asset);
            behaviours.RemoveAll(b => b.gameObject.asset);
        }

        public static void Reset()
        {
            Forget();
            sceneToLoad = null;
            quit = false;
            frame = 0;
            fixedTime = 0;
            Time.timeScale = 1;
            Time.now = Time.sinceLoad = 0;
            Time.deltaTime = Time.unscaledDeltaTime = 0;
            Input.Reset();
            Physics.Reset();
        }

        static void Forget()
        {
            components.Clear();
            behaviours.Clear();
            routines.Clear();
            invokes.Clear();
            destroys.Clear();
            Physics.touching.Clear();
        }

        internal static void Add(Component c)
        {
            components.Add(c);
            if (c is MonoBehaviour b) behaviours.Add(b);
        }

        static bool Receives(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        static void Message(string name)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && Receives(b)) Call(b, name, null, out _);
        }

        // Methods by name, private or public, taking nothing or one argument; cached per type.
        static readonly Dictionary<(Type, string), List<(MethodInfo method, Type parameter)>> methods = new Dictionary<(Type, string), List<(MethodInfo, Type)>>();

        internal static bool Call(MonoBehaviour b, string name, object value, out object result)
        {
            Type type = b.GetType();
            if (!methods.TryGetValue((type, name), out var found))
            {
                found = new List<(MethodInfo, Type)>();
                for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        ParameterInfo[] p = m.GetParameters();
                        if (m.Name == name && p.Length <= 1) found.Add((m, p.Length == 1 ? p[0].ParameterType : null));
                    }
                methods[(type, name)] = found;
            }
            (MethodInfo method, Type parameter) pick = default;
            foreach (var m in found)
            {
                if (m.parameter != null && value != null && !m.parameter.IsInstanceOfType(value)) continue;
                if (pick.method == null || (m.parameter != null) == (value != null)) pick = m;
            }
            result = null;
            if (pick.method == null) return false;
            result = pick.method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, pick.parameter == null ? null : new[] { value }, null);
            return true;
        }

        // The coroutine runs at once up to its first yield.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (!owner.gameObject.activeInHierarchy)
                throw new InvalidOperationException("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
            var c = new Coroutine { owner = owner, routine = routine, name = name };
            routines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (Coroutine c in routines)
                if (ReferenceEquals(c.owner, owner) && (name == null || c.name == name)) c.done = true;
        }

        // Coroutines end with their behaviour's object.
        internal static void StopInactive()
        {
            foreach (Coroutine c in routines)
                if (!c.owner.gameObject.activeInHierarchy) c.done = true;
        }

        static void Step(Coroutine c)
        {
            if (!c.routine.MoveNext())
            {
                c.done = true;
                return;
            }
            c.wait = c.routine.Current;
            c.frame = frame;
            c.since = tick;
            if (c.wait is WaitForSeconds w) c.at = Time.now + w.seconds;
        }

        static void Resume(Phase phase)
        {
            tick++;
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed) c.done = true;
                else if (Ready(c, phase)) Step(c);
            }
            routines.RemoveAll(c => c.done);
        }

        static bool Ready(Coroutine c, Phase phase)
        {
            if (c.wait is WaitForFixedUpdate) return phase == Phase.Fixed && c.since < tick;
            if (c.wait is WaitForEndOfFrame) return phase == Phase.End && c.since < tick;
            if (phase != Phase.Update || c.frame == frame) return false;
            if (c.wait is WaitForSeconds) return Time.now >= c.at - epsilon;
            if (c.wait is WaitWhile w) return !w.predicate();
            return true;
        }

        internal static void Invoke(MonoBehaviour owner, string name, float time) =>
            invokes.Add(new Delayed { owner = owner, name = name, at = Time.now + time, since = tick });

        internal static void CancelInvoke(MonoBehaviour owner, string name) =>
            invokes.RemoveAll(d => ReferenceEquals(d.owner, owner) && d.name == name);

        static void RunInvokes()
        {
            invokes.RemoveAll(d => d.owner.destroyed);
            // A method that is not found throws here, where Unity logs this message as an error
            // and runs on.
            foreach (Delayed d in invokes.OrderBy(d => d.at).ToArray())
                if (d.since < tick && Time.now >= d.at - epsilon && invokes.Remove(d) && !d.owner.destroyed
                    && !Call(d.owner, d.name, null, out _))
                    throw new MissingMethodException("Trying to Invoke method: " + d.owner.GetType().Name + "." + d.name + " couldn't be called.");
        }

        internal static void DestroyLater(Object obj, float t)
        {
            if (!(obj is null)) destroys.Add((obj, Time.now + t));
        }

        // A GameObject takes its components and children with it; a Transform is never destroyed alone.
        internal static void DestroyNow(Object obj)
        {
            // No OnDisable or OnDestroy message is sent here, where Unity calls OnDestroy on the
            // destroyed behaviours that had been active.
            if (obj is null || obj.destroyed || obj is Transform) return;
            if (obj is GameObject g)
            {
                foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in g.components) c.destroyed = true;
                g.transform.parent?.children.Remove(g.transform);
            }
            else if (obj is Component c) c.gameObject.components.Remove(c);
            obj.destroyed = dirty = true;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string name;
        internal object wait;
        internal int frame;
        internal long since;
        internal double at;
        internal bool done;
    }

    // Resumes after the given seconds of scaled time.
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate { }

    public sealed class WaitForEndOfFrame { }

    public sealed class WaitWhile
    {
        internal readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
