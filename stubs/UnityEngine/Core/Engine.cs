// Stand-in for the Unity player loop (UnityEngine): the host API (scenes, assets, frame stepping) and message dispatch for running the game off-engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal sealed class Msgs
        {
            internal MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy, OnGUI;
        }

        sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double due;
            internal float repeat;
            internal bool done;
        }

        sealed class SceneLoad
        {
            internal int index;
            internal AsyncOperation op;
            internal int frames;
        }

        internal const int WaitFrame = 0, WaitSeconds = 1, WaitFixed = 2, WaitEndOfFrame = 3, WaitRoutine = 4, WaitAsync = 5;

        internal static readonly List<Object> objects = new List<Object>();
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, double>> destroyLater = new List<KeyValuePair<Object, double>>();
        static readonly List<Action> posted = new List<Action>();
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static readonly List<SceneLoad> loads = new List<SceneLoad>();
        static readonly Dictionary<Type, Msgs> msgCache = new Dictionary<Type, Msgs>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methodCache = new Dictionary<(Type, string, bool), MethodInfo>();

        internal static double time, unscaledTime, fixedTime;
        internal static float deltaTime, unscaledDeltaTime, timeScale = 1f, fixedDeltaTime = 0.02f;
        internal static bool inFixed;
        /// <summary>
        /// Screen size stays at 1080 by 1920 until SetScreen changes it, where Unity reports the
        /// actual display.
        /// </summary>
        internal static int frameCount, activeScene = -1, screenWidth = 1080, screenHeight = 1920;
        static int tick;
        static bool dirty;

        public static float FrameTime { get; set; } = 1f / 60f;
        public static List<string> Logs { get; } = new List<string>();
        public static List<Exception> Errors { get; } = new List<Exception>();
        public static int TouchCount { get; set; }
        public static event Action Resetting;
        public static event Action FixedStepped;
        public static event Action Updated;

        internal static double Now => inFixed ? fixedTime : time;

        public static void Reset(string dataPath = null)
        {
            foreach (var o in objects)
            {
                o.destroyed = true;
            }
            foreach (var c in coroutines)
            {
                c.done = true;
            }
            foreach (var list in new IList[] { objects, gameObjects, behaviours, toDestroy, pendingStart, coroutines, invokes, destroyLater, posted, scenes, loads, Logs, Errors })
            {
                list.Clear();
            }
            prefabs.Clear();
            time = unscaledTime = fixedTime = 0;
            deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            FrameTime = 1f / 60f;
            inFixed = false;
            frameCount = 0;
            activeScene = -1;
            Application.Reset(dataPath);
            PlayerPrefs.Reload();
            Resources.Clear();
            SetScreen(1080, 1920);
            TouchCount = 0;
            Raise(Resetting);
        }

        public static void SetScreen(int width, int height)
        {
            screenWidth = width;
            screenHeight = height;
        }

        public static void RegisterScene(string name, Action build) => scenes.Add(new KeyValuePair<string, Action>(name, build));
        public static void RegisterPrefab(string resourcesPath, GameObject asset) => prefabs[resourcesPath] = asset;

        public static GameObject CreateAsset(string name)
        {
            var go = new GameObject(name);
            go.asset = true;
            return go;
        }

        public static void StartScene(int index = 0) => LoadNow(index);
        public static void Post(Action a) => posted.Add(a);

        public static void Run(float seconds)
        {
            double end = unscaledTime + seconds - 1e-6;
            while (unscaledTime < end)
            {
                Step();
            }
        }

        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            double end = unscaledTime + maxSeconds - 1e-6;
            while (!done())
            {
                if (unscaledTime >= end)
                {
                    return false;
                }
                Step();
            }
            return true;
        }

        public static void Step()
        {
            frameCount++;
            // Each frame lasts exactly FrameTime, with no wall-clock measurement and no
            // Time.maximumDeltaTime cap as in Unity. With FrameTime 1 and fixedDeltaTime 0.02 the
            // loop below runs 50 FixedUpdates in one step, where Unity's default cap of a third of
            // a second would allow about 17.
            unscaledDeltaTime = FrameTime;
            deltaTime = FrameTime * timeScale;
            unscaledTime += unscaledDeltaTime;
            time += deltaTime;
            var actions = posted.ToArray();
            posted.Clear();
            foreach (var a in actions)
            {
                Raise(a);
            }
            Starts();
            while (fixedTime + fixedDeltaTime <= time + 1e-6)
            {
                fixedTime += fixedDeltaTime;
                inFixed = true;
                // Only FixedUpdate, the FixedStepped event and fixed-update waits run here: no
                // physics is simulated and no collision or trigger messages are sent, unlike
                // Unity's fixed loop.
                Send(m => m.FixedUpdate);
                Raise(FixedStepped);
                Resume(WaitFixed);
                inFixed = false;
            }
            Starts();
            Send(m => m.Update);
            RunInvokes();
            Resume(WaitFrame);
            Raise(Updated);
            Send(m => m.LateUpdate);
            // OnGUI is sent once per frame with no event, where Unity calls it at least for layout
            // and repaint and again for each input event.
            Send(m => m.OnGUI);
            Resume(WaitEndOfFrame);
            Destroys();
            Loads();
        }

        static void Send(Func<Msgs, MethodInfo> pick)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (b.started && b.enabledCalled && !b.destroyed)
                {
                    Call(b, pick(b.msgs), null);
                }
            }
        }

        static void Starts()
        {
            while (pendingStart.Count > 0)
            {
                var list = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var b in list)
                {
                    if (!b.started && b.enabledCalled && !b.destroyed)
                    {
                        b.started = true;
                        Call(b, b.msgs.Start, null);
                    }
                }
            }
        }

        // ---- messages ----

        internal static void Call(object target, MethodInfo m, object[] args)
        {
            if (m == null)
            {
                return;
            }
            try
            {
                var r = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                // Any message returning an IEnumerator is started as a coroutine, including Awake,
                // Update, FixedUpdate and LateUpdate, which Unity refuses with a "can not be a
                // coroutine" script error.
                if (r is IEnumerator e && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(e);
                }
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }

        static void Raise(Action ev)
        {
            if (ev == null)
            {
                return;
            }
            foreach (Action a in ev.GetInvocationList())
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
        }

        // The instance method `name` with no parameter, or (withArg) with one parameter if there is such.
        internal static MethodInfo Method(Type type, string name, bool withArg)
        {
            var key = (type, name, withArg);
            if (methodCache.TryGetValue(key, out var m))
            {
                return m;
            }
            for (var t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    int n = mi.GetParameters().Length;
                    if (n == 0 && m == null)
                    {
                        m = mi;
                    }
                    else if (n == 1 && withArg)
                    {
                        m = mi;
                        break;
                    }
                }
            }
            methodCache[key] = m;
            return m;
        }

        internal static Msgs MsgsOf(Type t)
        {
            if (!msgCache.TryGetValue(t, out var m))
            {
                msgCache[t] = m = new Msgs
                {
                    Awake = Method(t, "Awake", false), OnEnable = Method(t, "OnEnable", false), Start = Method(t, "Start", false),
                    Update = Method(t, "Update", false), FixedUpdate = Method(t, "FixedUpdate", false), LateUpdate = Method(t, "LateUpdate", false),
                    OnDisable = Method(t, "OnDisable", false), OnDestroy = Method(t, "OnDestroy", false), OnGUI = Method(t, "OnGUI", false)
                };
            }
            return m;
        }

        // ---- objects ----

        internal static void Attach(GameObject go, Component c)
        {
            c.m_go = go;
            go.components.Add(c);
            if (c is Behaviour b)
            {
                b.msgs = MsgsOf(c.GetType());
                behaviours.Add(b);
            }
        }

        internal static void Refresh(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (var c in go.components.ToArray())
            {
                if (c is Behaviour b)
                {
                    UpdateBehaviour(b);
                }
            }
            foreach (var t in go.m_transform.children.ToArray())
            {
                Refresh(t.m_go);
            }
        }

        // Sends Awake/OnEnable/OnDisable as the behaviour's live state requires; stops its coroutines when its object is inactive.
        internal static void UpdateBehaviour(Behaviour b)
        {
            if (b.destroyed)
            {
                return;
            }
            bool live = b.m_go.IsLive;
            if (live && !b.awoken)
            {
                b.awoken = true;
                Call(b, b.msgs.Awake, null);
                if (b.destroyed)
                {
                    return;
                }
                live = b.m_go.IsLive;
            }
            bool want = live && b.m_enabled;
            if (want && !b.enabledCalled)
            {
                b.enabledCalled = true;
                if (!b.started)
                {
                    pendingStart.Add(b);
                }
                Call(b, b.msgs.OnEnable, null);
            }
            else if (!want)
            {
                Disable(b);
            }
            if (!live && b is MonoBehaviour mb)
            {
                StopCoroutines(mb);
            }
        }

        static void Disable(Behaviour b)
        {
            if (b.enabledCalled)
            {
                b.enabledCalled = false;
                Call(b, b.msgs.OnDisable, null);
            }
        }

        internal static List<Object> FindAll(Type type)
        {
            var r = new List<Object>();
            foreach (var go in gameObjects)
            {
                if (go.destroyed || go.Root.asset || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    r.Add(go);
                }
                foreach (var c in go.components)
                {
                    if (!c.destroyed && type.IsInstanceOfType(c))
                    {
                        r.Add(c);
                    }
                }
            }
            return r;
        }

        internal static void DestroyLater(Object o, float t) => destroyLater.Add(new KeyValuePair<Object, double>(o, time + t));

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed)
            {
                return;
            }
            dirty = true;
            if (o is GameObject go)
            {
                var all = new List<GameObject>();
                Subtree(go, all);
                foreach (var g in all)
                {
                    foreach (var c in g.components.ToArray())
                    {
                        if (c is Behaviour b)
                        {
                            Disable(b);
                        }
                    }
                }
                foreach (var g in all)
                {
                    foreach (var c in g.components.ToArray())
                    {
                        if (c is Behaviour b && b.awoken && !b.destroyed)
                        {
                            Call(b, b.msgs.OnDestroy, null);
                        }
                    }
                }
                go.m_transform.Link(null);
                foreach (var g in all)
                {
                    g.destroyed = true;
                    foreach (var c in g.components)
                    {
                        Kill(c);
                    }
                }
            }
            else if (o is Transform)
            {
                o.destroyQueued = false;
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject '" + o.name + "' instead.");
            }
            else if (o is Component c)
            {
                if (c is Behaviour b)
                {
                    Disable(b);
                    if (b.awoken)
                    {
                        Call(b, b.msgs.OnDestroy, null);
                    }
                }
                c.m_go.components.Remove(c);
                Kill(c);
            }
            else
            {
                if (o is ScriptableObject)
                {
                    Call(o, Method(o.GetType(), "OnDisable", false), null);
                    Call(o, Method(o.GetType(), "OnDestroy", false), null);
                }
                o.destroyed = true;
            }
        }

        static void Subtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var t in go.m_transform.children)
            {
                Subtree(t.m_go, into);
            }
        }

        static void Kill(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                CancelInvoke(mb);
            }
        }

        static void Destroys()
        {
            for (int i = destroyLater.Count - 1; i >= 0; i--)
            {
                if (time + 1e-6 >= destroyLater[i].Value)
                {
                    Object.Destroy(destroyLater[i].Key);
                    destroyLater.RemoveAt(i);
                }
            }
            while (toDestroy.Count > 0)
            {
                var list = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (var o in list)
                {
                    DestroyNow(o);
                }
            }
            coroutines.RemoveAll(c => c.done);
            if (dirty)
            {
                dirty = false;
                objects.RemoveAll(o => o.destroyed);
                gameObjects.RemoveAll(o => o.destroyed);
                behaviours.RemoveAll(o => o.destroyed);
            }
        }

        // ---- scenes ----

        internal static int SceneCount => scenes.Count;
        internal static string SceneName(int index) => index >= 0 && index < scenes.Count ? scenes[index].Key : null;
        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.Key == name);

        internal static bool RequestLoad(int index, AsyncOperation op)
        {
            if (index < 0 || index >= scenes.Count)
            {
                Debug.LogError("Scene " + index + " couldn't be loaded because it has not been added to the build settings.");
                return false;
            }
            loads.Add(new SceneLoad { index = index, op = op });
            return true;
        }

        static void Loads()
        {
            foreach (var l in loads.ToArray())
            {
                // An async load finishes on its fourth frame, with progress set to 0.3, 0.6 and
                // 0.9 on the three frames before it, whereas Unity's timing and progress follow
                // the actual loading work.
                if (l.op != null && ++l.frames < 4)
                {
                    l.op.progress = Math.Min(0.9f, l.frames * 0.3f);
                    continue;
                }
                loads.Remove(l);
                LoadNow(l.index);
                if (l.op != null)
                {
                    l.op.progress = 1f;
                    l.op.isDone = true;
                }
            }
        }

        static void LoadNow(int index)
        {
            foreach (var go in gameObjects.ToArray())
            {
                if (!go.destroyed && go.m_transform.m_parent is null && !go.asset && !go.dontDestroy)
                {
                    DestroyNow(go);
                }
            }
            activeScene = index;
            Raise(scenes[index].Value);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (owner.destroyed || !owner.m_go.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    Finish(co);
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                co.setTick = tick;
                co.setFrame = frameCount;
                co.on = null;
                if (yielded is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                if (yielded is Coroutine other)
                {
                    if (other.done)
                    {
                        continue;
                    }
                    co.wait = WaitRoutine;
                    co.on = other;
                    other.waiters.Add(co);
                    return;
                }
                if (yielded is AsyncOperation op)
                {
                    if (op.isDone)
                    {
                        continue;
                    }
                    co.wait = WaitAsync;
                    co.on = op;
                    return;
                }
                if (yielded is WaitForSeconds w)
                {
                    co.wait = WaitSeconds;
                    co.until = Now + w.seconds;
                    return;
                }
                co.wait = yielded is WaitForFixedUpdate ? WaitFixed : yielded is WaitForEndOfFrame ? WaitEndOfFrame : WaitFrame;
                return;
            }
        }

        internal static void Finish(Coroutine co)
        {
            if (co.done)
            {
                return;
            }
            co.done = true;
            co.stack.Clear();
            foreach (var w in co.waiters.ToArray())
            {
                if (!w.done && ReferenceEquals(w.on, co))
                {
                    Advance(w);
                }
            }
            co.waiters.Clear();
        }

        static void Resume(int phase)
        {
            tick++;
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.setTick >= tick)
                {
                    continue;
                }
                bool ready;
                switch (co.wait)
                {
                    case WaitFrame:
                        ready = phase == WaitFrame && co.setFrame < frameCount;
                        break;
                    case WaitSeconds:
                        ready = phase == WaitFrame && co.setFrame < frameCount && time + 1e-6 >= co.until;
                        break;
                    case WaitRoutine:
                        ready = phase == WaitFrame && ((Coroutine)co.on).done;
                        break;
                    case WaitAsync:
                        ready = phase == WaitFrame && ((AsyncOperation)co.on).isDone;
                        break;
                    default:
                        ready = phase == co.wait;
                        break;
                }
                if (ready)
                {
                    Advance(co);
                }
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            if (coroutines.Count == 0)
            {
                return;
            }
            foreach (var co in coroutines.ToArray())
            {
                if (!co.done && ReferenceEquals(co.owner, owner))
                {
                    Finish(co);
                }
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
            => invokes.Add(new Invocation { owner = owner, method = method, due = time + delay, repeat = repeat });

        internal static void CancelInvoke(MonoBehaviour owner)
        {
            foreach (var i in invokes)
            {
                if (ReferenceEquals(i.owner, owner))
                {
                    i.done = true;
                }
            }
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.done || time + 1e-6 < i.due)
                {
                    continue;
                }
                if (i.repeat > 0f)
                {
                    i.due += i.repeat;
                }
                else
                {
                    i.done = true;
                }
                var m = Method(i.owner.GetType(), i.method, false);
                if (m == null)
                {
                    i.done = true;
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                    continue;
                }
                Call(i.owner, m, null);
            }
            invokes.RemoveAll(i => i.done);
        }
    }
}
