// Stand-in for Unity's player loop (not a Unity API): it keeps the live objects, calls the lifecycle
// methods by name as Unity does (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable,
// OnDestroy), runs coroutines, Invoke timers and the Animators' update, destroys at the end of the
// frame and loads scenes.
// A host or a test drives it with Frame/RunFrames/RunSeconds; Reset empties the world between tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameTime = 0.02f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Contact> contacts = new List<Contact>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly MainThreadContext context = new MainThreadContext();
        internal static bool loading;
        static bool running;

        /// <summary>Exceptions thrown by the game's code during engine calls; Unity logs them and goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static int frameCount { get; private set; }

        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); contacts.Clear(); destroyQueue.Clear(); operations.Clear(); Errors.Clear();
            loading = false; running = false; frameCount = 0;
            context.Clear();
            Time.time = 0f;
            SceneManager.ResetState();
            Resources.ResetCache();
            AssetBundle.ResetState();
            Input.Reset();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        public static void RunSeconds(float seconds)
        {
            RunFrames(Mathf.CeilToInt(seconds / FrameTime));
        }

        public static void Frame()
        {
            // Time.time is 0 on the first frame and grows by FrameTime (0.02) each later frame, so
            // 50 frames make one second whatever the real time; Unity's clock follows the real
            // time that has passed.
            if (running) Time.time += FrameTime;
            running = true;
            SynchronizationContext.SetSynchronizationContext(context);
            SceneManager.ProcessPending();
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Behaviour b in behaviours.ToArray())
                {
                    if (b.started || b.destroyed || !b.awoken || !b.isActiveAndEnabled) continue;
                    b.started = true; any = true;
                    // The return value is dropped, so a Start declared as IEnumerator only builds
                    // its iterator and runs none of its body, unlike Unity, which runs such a
                    // Start as a coroutine.
                    Call(b, "Start");
                }
            }
            // FixedUpdate and the trigger step run exactly once per frame here, FrameTime apart;
            // in Unity they run zero or more times per frame, as many times as the fixed timestep
            // fits into the real time that has passed.
            Each("FixedUpdate");
            PhysicsStep();
            Each("Update");
            context.Run();
            RunInvokes();
            ResumeCoroutines();
            foreach (Animator animator in Running().OfType<Animator>()) animator.Tick();
            Each("LateUpdate");
            foreach (AsyncOperation op in operations.ToArray()) op.Tick();
            operations.RemoveAll(op => op.isDone);
            foreach (var entry in destroyQueue.ToArray())
            {
                if (entry.Value > Time.time) continue;
                destroyQueue.Remove(entry);
                DestroyNow(entry.Key);
            }
            SceneManager.ProcessPending();
            Input.EndFrame();
            frameCount++;
        }

        static void Each(string message)
        {
            foreach (Behaviour b in Running()) Call(b, message);
        }

        /// <summary>The started, live and enabled behaviours, each checked as it is reached.</summary>
        static IEnumerable<Behaviour> Running()
        {
            return behaviours.ToArray().Where(b => b.started && !b.destroyed && b.isActiveAndEnabled);
        }

        sealed class Contact
        {
            public Collider trigger, other;
            public bool entered;
        }

        /// <summary>
        /// The physics engine's part, played by the caller: a collider has entered a trigger. From the
        /// next physics step both objects get OnTriggerEnter once, then OnTriggerStay after every
        /// FixedUpdate until EndTrigger, which sends OnTriggerExit.
        /// </summary>
        public static void BeginTrigger(Collider trigger, Collider other)
        {
            contacts.Add(new Contact { trigger = trigger, other = other });
        }

        public static void EndTrigger(Collider trigger, Collider other)
        {
            Contact c = contacts.Find(x => x.trigger == trigger && x.other == other);
            if (c == null) return;
            contacts.Remove(c);
            if (c.entered) Touch(c, "OnTriggerExit");
        }

        static void PhysicsStep()
        {
            foreach (Contact c in contacts.ToArray())
            {
                if (c.trigger == null || c.other == null) { contacts.Remove(c); continue; }
                if (!c.trigger.go.activeInHierarchy || !c.other.go.activeInHierarchy) continue;
                Touch(c, c.entered ? "OnTriggerStay" : "OnTriggerEnter");
                c.entered = true;
            }
        }

        static void Touch(Contact c, string message)
        {
            Send(c.trigger.go, message, c.other);
            Send(c.other.go, message, c.trigger);
        }

        /// <summary>A message to every behaviour on the object, as the engine sends it.</summary>
        internal static void Send(GameObject go, string message, params object[] args)
        {
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToArray()) Call(b, message, args);
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (methods.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == parameters);
            methods[key] = m;
            return m;
        }

        /// <summary>Calls a message on a component by name, as the engine does; an exception is logged.</summary>
        public static object Call(Component target, string message, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), message, args.Length);
            if (m == null) return null;
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            return null;
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogError(e.ToString());
        }

        internal static void Register(GameObject go)
        {
            go.sceneData = SceneManager.CreatingScene;
            objects.Add(go);
        }

        internal static GameObject[] SceneObjects() { return objects.ToArray(); }

        internal static void Added(Component c)
        {
            if (!(c is Behaviour b)) return;
            behaviours.Add(b);
            if (!loading && c.go.activeInHierarchy) Wake(b);
        }

        internal static void RegisterBehaviour(Behaviour b) { behaviours.Add(b); }

        static void Wake(Behaviour b)
        {
            if (b.destroyed || !b.go.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.enableCalled && !b.destroyed && b.go.activeInHierarchy)
            {
                b.enableCalled = true;
                Call(b, "OnEnable");
            }
        }

        internal static void Activate(GameObject go)
        {
            if (loading || go.isAsset) return;
            foreach (GameObject g in go.SelfAndDescendants())
            {
                if (!g.activeInHierarchy) continue;
                foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray()) Wake(b);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (GameObject g in go.SelfAndDescendants())
            {
                if (g.activeInHierarchy) continue;
                foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray()) Disable(b);
            }
        }

        static void Disable(Behaviour b)
        {
            if (b is MonoBehaviour mb) foreach (Coroutine c in mb.coroutines) c.stopped = true;
            if (!b.enableCalled) return;
            b.enableCalled = false;
            Call(b, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (go.isAsset) return;
            bool now = go.activeInHierarchy;
            if (!wasActive && now) Activate(go);
            else if (wasActive && !now) Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.go == null || b.go.isAsset || loading || !b.awoken || !b.go.activeInHierarchy) return;
            if (b.enabled && !b.enableCalled)
            {
                b.enableCalled = true;
                Call(b, "OnEnable");
            }
            else if (!b.enabled && b.enableCalled)
            {
                b.enableCalled = false;
                Call(b, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj is Component c && c.go.isAsset || obj is GameObject g && g.isAsset)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                GameObject[] all = go.SelfAndDescendants().ToArray();
                foreach (GameObject g in all)
                    foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray()) Disable(b);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components.ToArray()) DestroyComponent(c);
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.parentTr?.children.Remove(go.transform);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                if (c is Behaviour b) Disable(b);
                DestroyComponent(c);
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.awoken) Call(b, "OnDestroy");
                behaviours.Remove(b);
            }
            c.destroyed = true;
        }

        static void RunInvokes()
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (!(b is MonoBehaviour mb) || mb.invokes.Count == 0) continue;
                foreach (InvokeTimer timer in mb.invokes.ToArray())
                {
                    if (mb.destroyed || timer.due > Time.time || !mb.invokes.Contains(timer)) continue;
                    if (timer.repeat < 0f) mb.invokes.Remove(timer);
                    else timer.due += Mathf.Max(timer.repeat, FrameTime);
                    Call(mb, timer.methodName);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, methodName);
            owner.coroutines.Add(c);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (true)
            {
                if (c.stopped || c.owner.destroyed)
                {
                    Finish(c);
                    return;
                }
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Report(e);
                    Finish(c);
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.wait = y;
                c.waitFrame = frameCount;
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
            c.owner.coroutines.Remove(c);
        }

        static bool Ready(Coroutine c)
        {
            object w = c.wait;
            if (w is WaitForSeconds) return Time.time >= c.resumeAt - 1e-4f;
            if (w is AsyncOperation op) return op.isDone;
            if (w is Coroutine other) return other.done;
            return frameCount > c.waitFrame;
        }

        static void ResumeCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.stopped || c.owner.destroyed) { Finish(c); continue; }
                if (Ready(c)) Step(c);
            }
        }
    }

    /// <summary>
    /// As Unity's synchronization context: work that .NET hands back to the main thread (such as a
    /// WebClient's completion events) waits for the next frame and runs on the thread that runs frames.
    /// </summary>
    sealed class MainThreadContext : SynchronizationContext
    {
        readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> queue = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();

        /// <summary>
        /// Send is not overridden, so the base SynchronizationContext runs the callback at once on
        /// the calling thread; Unity's context instead queues work sent from another thread for the
        /// main thread and waits until it has run.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state) { queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state)); }

        public void Run()
        {
            while (queue.TryDequeue(out var work))
            {
                try { work.Key(work.Value); }
                catch (Exception e) { EngineLoop.Report(e); }
            }
        }

        public void Clear() { queue.Clear(); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly string methodName;
        internal bool stopped, done;
        internal object wait;
        internal int waitFrame;
        internal float resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner; this.methodName = methodName;
            stack.Push(routine);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// This is always FrameTime, because every frame moves Time.time by that fixed step; Unity
        /// measures deltaTime from the real length of each frame.
        /// </summary>
        public static float deltaTime { get { return EngineLoop.FrameTime; } }
        public static float fixedDeltaTime { get { return EngineLoop.FrameTime; } }
    }
}
