// Stand-in only: the frame loop and object registry that stand in for Unity's player loop (simulated clock).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>
        /// Every frame adds exactly this many seconds to the clock. In Unity the frame time follows
        /// the real frame rate.
        /// </summary>
        public static float FrameTime = 1f / 30f;

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<(Object obj, double at)> _destroyQueue = new List<(Object, double)>();
        private static readonly List<AsyncOperation> _operations = new List<AsyncOperation>();
        private static readonly HashSet<Object> _dying = new HashSet<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool _inFrame, _endOfFrame;
        internal static string _pendingScene;

        // The first frame that has not begun yet.
        internal static int NextFrame => _inFrame ? Time._frameCount + 1 : Time._frameCount;

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        // Steps frames until that much game time has passed.
        public static void Run(float seconds)
        {
            double end = Time._time + seconds - 1e-6;
            while (Time._time < end) Frame();
        }

        public static bool RunUntil(Func<bool> done, float maxSeconds = 60f)
        {
            double end = Time._time + maxSeconds - 1e-6;
            while (!done())
            {
                if (Time._time >= end) return false;
                Frame();
            }
            return true;
        }

        // Destroys every object and clears the tables, the log and the clock.
        public static void Reset()
        {
            _pendingScene = null;
            _destroyQueue.Clear();
            _operations.Clear();
            foreach (GameObject go in _objects.ToArray())
                if (go._transform._parent is null) DestroyNow(go);
            _objects.Clear();
            _coroutines.Clear();
            _dying.Clear();
            Resources.Clear();
            SceneManager.Clear();
            PlayerPrefs.DeleteAll();
            Input.Reset();
            Application.OpenedUrls.Clear();
            Time._time = 0;
            Time._frameCount = 0;
            _inFrame = _endOfFrame = false;
            Debug.Clear();
        }

        /// <summary>
        /// A frame here runs only Start, Update, coroutines, LateUpdate, end-of-frame coroutines,
        /// pending destroys and a queued scene switch. Unity's player loop also runs physics,
        /// FixedUpdate, rendering and more.
        /// </summary>
        private static void Frame()
        {
            _inFrame = true;
            _endOfFrame = false;
            try
            {
                Input.BeginFrame();
                CompleteOperations();
                StartPhase();
                MessagePhase("Update");
                ResumeCoroutines(false);
                MessagePhase("LateUpdate");
                _endOfFrame = true;
                ResumeCoroutines(true);
                ProcessDestroys();
                if (_pendingScene is not null)
                {
                    string scene = _pendingScene;
                    _pendingScene = null;
                    SceneManager.Switch(scene);
                }
            }
            finally
            {
                Time._time += FrameTime;
                Time._frameCount++;
                _inFrame = _endOfFrame = false;
            }
        }

        // ---- registry ----

        internal static void Register(GameObject go) => _objects.Add(go);

        internal static void MoveToEnd(GameObject go)
        {
            if (_objects.Remove(go)) _objects.Add(go);
        }

        // Every object in a scene (kept ones too), in creation order; no assets.
        internal static List<GameObject> SceneObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in _objects)
                if (!go._asset && !go._destroyed) list.Add(go);
            return list;
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go._components.ToArray())
                    if (!c._destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        private static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in _objects.ToArray())
            {
                if (!go.Running) continue;
                foreach (Component c in go._components)
                    if (c is MonoBehaviour mb) list.Add(mb);
            }
            return list;
        }

        private static bool Live(MonoBehaviour mb) => !mb._destroyed && mb.m_Enabled && mb._gameObject.Running;

        private static void StartPhase()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in Behaviours())
                {
                    if (mb._started || !mb._awake || !Live(mb)) continue;
                    mb._started = true;
                    any = true;
                    Send(mb, "Start");
                }
                if (!any) break;
            }
        }

        private static void MessagePhase(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb._started && Live(mb)) Send(mb, message);
        }

        // ---- messages ----

        private static MethodInfo FindMethod(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t is not null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found is not null) break;
            }
            _methods[(type, name)] = found;
            return found;
        }

        internal static void Send(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMethod(mb.GetType(), message);
            if (m is not null) Call(mb, m, null);
        }

        private static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(mb, args);
                // Here any message method that returns an IEnumerator starts as a coroutine,
                // Update included. Unity runs Start as a coroutine but refuses Update as one.
                if (result is IEnumerator routine && !mb._destroyed && mb._gameObject.Running) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        // SendMessage: a method named methodName taking value, or taking nothing.
        internal static void Deliver(MonoBehaviour mb, string methodName, object value)
        {
            MethodInfo noArg = null, oneArg = null;
            for (Type t = mb.GetType(); t is not null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0) noArg ??= m;
                    else if (ps.Length == 1 && (value is null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) oneArg ??= m;
                }
            }
            if (oneArg is not null && (value is not null || noArg is null)) Call(mb, oneArg, new[] { value });
            else if (noArg is not null) Call(mb, noArg, null);
        }

        // Awake and OnEnable for a component whose object is running.
        internal static void Wake(Component c)
        {
            if (c._destroyed) return;
            if (c is not MonoBehaviour mb)
            {
                c._awake = true;
                c._enableSent = c is Behaviour b && b.m_Enabled;
                return;
            }
            if (!mb._awake)
            {
                mb._awake = true;
                Send(mb, "Awake");
            }
            if (mb.m_Enabled && !mb._enableSent && !mb._destroyed && mb._gameObject.Running)
            {
                mb._enableSent = true;
                Send(mb, "OnEnable");
            }
        }

        // OnDisable for a component whose object stops running; its coroutines end.
        internal static void Sleep(Component c)
        {
            if (c is MonoBehaviour mb) StopCoroutinesOf(mb);
            if (!c._enableSent) return;
            c._enableSent = false;
            if (c is MonoBehaviour m) Send(m, "OnDisable");
        }

        internal static void ActivationChanged(GameObject go, bool now)
        {
            if (go._destroyed || go.Running != now) return;
            foreach (Component c in go._components.ToArray())
            {
                if (c._destroyed || go.Running != now) continue;
                if (now) Wake(c); else Sleep(c);
            }
            foreach (Transform child in go._transform._children.ToArray())
                if (child._gameObject._activeSelf) ActivationChanged(child._gameObject, now);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b._destroyed || b._gameObject is null || !b._gameObject.Running) return;
            if (b.m_Enabled) Wake(b);
            else if (b._enableSent)
            {
                b._enableSent = false;
                if (b is MonoBehaviour mb) Send(mb, "OnDisable");
            }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float t) => _destroyQueue.Add((obj, Time._time + t));

        private static void ProcessDestroys()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                List<Object> due = new List<Object>();
                for (int i = _destroyQueue.Count - 1; i >= 0; i--)
                {
                    if (_destroyQueue[i].at > Time._time + 1e-6) continue;
                    due.Insert(0, _destroyQueue[i].obj);
                    _destroyQueue.RemoveAt(i);
                }
                if (due.Count == 0) break;
                foreach (Object obj in due) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj || _dying.Contains(obj)) return;
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform: Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); break;
                case Component c: DestroyComponent(c); break;
                default: obj._destroyed = true; break;
            }
        }

        private static void DestroyComponent(Component c)
        {
            _dying.Add(c);
            try
            {
                if (c._gameObject.Running) Sleep(c);
                if (c is MonoBehaviour mb)
                {
                    StopCoroutinesOf(mb);
                    if (mb._awake) Send(mb, "OnDestroy");
                }
            }
            finally
            {
                c._destroyed = true;
                c._enableSent = false;
                c._gameObject._components.Remove(c);
                _dying.Remove(c);
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = new List<GameObject>();
            Collect(go, all);
            foreach (GameObject g in all) _dying.Add(g);
            try
            {
                foreach (GameObject g in all)
                    foreach (Component c in g._components.ToArray())
                        if (g.Running) Sleep(c); else if (c is MonoBehaviour mb) StopCoroutinesOf(mb);
                foreach (GameObject g in all)
                    foreach (Component c in g._components.ToArray())
                        if (c is MonoBehaviour mb && mb._awake && !mb._destroyed) Send(mb, "OnDestroy");
            }
            finally
            {
                foreach (GameObject g in all)
                {
                    g._destroyed = true;
                    foreach (Component c in g._components) { c._destroyed = true; c._enableSent = false; }
                    _objects.Remove(g);
                    _dying.Remove(g);
                }
                go._transform._parent?._children.Remove(go._transform);
            }
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go._transform._children.ToArray()) Collect(child._gameObject, all);
        }

        // Scene change: every scene object not kept by DontDestroyOnLoad.
        internal static void DestroyScene()
        {
            foreach (GameObject go in _objects.ToArray())
                if (!go._destroyed && !go._asset && !go._kept && go._transform._parent is null) DestroyNow(go);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            _coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in _coroutines)
                if (ReferenceEquals(c._owner, owner) && ReferenceEquals(c._routine, routine)) c._done = true;
        }

        internal static void StopCoroutine(Coroutine c)
        {
            if (c is not null) c._done = true;
        }

        internal static void StopCoroutinesOf(MonoBehaviour owner)
        {
            foreach (Coroutine c in _coroutines)
                if (ReferenceEquals(c._owner, owner)) c._done = true;
        }

        // Runs the coroutine up to its next yield and notes what it waits for.
        private static void Advance(Coroutine c)
        {
            while (!c._done)
            {
                if (c._stack.Count == 0) { c._done = true; break; }
                IEnumerator top = c._stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c._done = true; break; }
                if (c._done) break;
                if (!moved) { c._stack.Pop(); continue; }
                object y = top.Current;
                c._wait = null;
                c._until = 0;
                c._endOfFrame = false;
                c._frame = NextFrame;
                switch (y)
                {
                    case IEnumerator nested: c._stack.Push(nested); continue;
                    case WaitForSeconds w: c._until = Time._time + w.m_Seconds; return;
                    case WaitForEndOfFrame: c._endOfFrame = true; c._frame = _inFrame && !_endOfFrame ? Time._frameCount : NextFrame; return;
                    case Coroutine other: c._wait = other; return;
                    case AsyncOperation op: c._wait = op; return;
                    // Any other yielded value, null included, resumes on the next frame's ordinary
                    // coroutine pass. No yield instruction gets timing of its own, such as Unity's
                    // wait for the next physics step.
                    default: return;
                }
            }
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c._endOfFrame != endOfFrame) return false;
            if (c._wait is Coroutine other) return other._done;
            if (c._wait is AsyncOperation op) return op.isDone;
            return Time._frameCount >= c._frame && Time._time >= c._until - 1e-5;
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c._done) continue;
                if (c._owner._destroyed || !c._owner._gameObject.Running) { c._done = true; continue; }
                if (Ready(c, endOfFrame)) Advance(c);
            }
            _coroutines.RemoveAll(c => c._done);
        }

        // ---- async operations ----

        internal static void AddOperation(AsyncOperation op) => _operations.Add(op);

        private static void CompleteOperations()
        {
            foreach (AsyncOperation op in _operations.ToArray())
            {
                // An operation finishes at the start of the first frame whose number reaches its
                // done frame. It is counted in simulated frames, not by real loading work as in
                // Unity.
                if (Time._frameCount < op._doneFrame) continue;
                _operations.Remove(op);
                op.Complete();
            }
        }
    }
}
