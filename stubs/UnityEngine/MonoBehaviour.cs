// Stand-in for the engine's MonoBehaviour and its frame loop: Awake/OnEnable at AddComponent, Start
// before the first Update, Update/LateUpdate each frame, coroutines, Invoke, and async continuations
// brought back onto the loop. It is not the engine; EngineLoop.Tick runs one frame.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableCalled;
        internal List<Coroutine> coroutines = new List<Coroutine>();
        internal List<EngineLoop.Invocation> invocations = new List<EngineLoop.Invocation>();

        public bool useGUILayout = true;

        internal void OnAdded()
        {
            EngineLoop.Register(this);
            if (gameObject.activeInHierarchy) { Awaken(); if (enabled) CallEnable(); }
        }
        internal void OnCloned()
        {
            awoken = started = enableCalled = false;
            coroutines = new List<Coroutine>();
            invocations = new List<EngineLoop.Invocation>();
            OnAdded();
        }
        void Awaken()
        {
            if (awoken) return;
            awoken = true;
            Call("Awake");
        }
        void CallEnable()
        {
            if (enableCalled || destroyed) return;
            enableCalled = true;
            Call("OnEnable");
        }
        void CallDisable()
        {
            if (!enableCalled) return;
            enableCalled = false;
            Call("OnDisable");
        }
        internal void OnBecameActive() { Awaken(); if (enabled) CallEnable(); }
        internal void OnBecameInactive() { StopAllCoroutines(); CallDisable(); }
        internal override void OnEnabledChanged(bool value)
        {
            if (!gameObject.activeInHierarchy) return;
            if (value) { Awaken(); CallEnable(); } else CallDisable();
        }
        internal override void DestroyNow()
        {
            if (destroyed) return;
            CallDisable();
            CallDestroy();
            StopAllCoroutines();
            invocations.Clear();
            base.DestroyNow();
        }
        bool destroyCalled;
        internal void CallDestroy() { if (awoken && !destroyCalled) { destroyCalled = true; Call("OnDestroy"); } }
        internal void Call(string method) { EngineLoop.Call(this, method); }
        internal void CallByName(string method, object arg) { EngineLoop.Call(this, method, arg); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            // Nothing checks that the object is active, so a coroutine starts even on an inactive
            // GameObject, unlike Unity, which logs an error and does not start it.
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = EngineLoop.FindMethod(GetType(), methodName);
            // When no method has that name, m is null and this throws a NullReferenceException,
            // unlike Unity, which logs an error and starts nothing.
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            var co = StartCoroutine(routine);
            co.methodName = methodName;
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) { routine.done = true; coroutines.Remove(routine); } }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in coroutines.Where(c => c.root == routine).ToArray()) StopCoroutine(co);
        }
        public void StopCoroutine(string methodName)
        {
            foreach (var co in coroutines.Where(c => c.methodName == methodName).ToArray()) StopCoroutine(co);
        }
        public void StopAllCoroutines()
        {
            foreach (var co in coroutines.ToArray()) co.done = true;
            coroutines.Clear();
        }

        public void Invoke(string methodName, float time) { invocations.Add(new EngineLoop.Invocation(methodName, Time.time + time, -1f)); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { invocations.Add(new EngineLoop.Invocation(methodName, Time.time + time, repeatRate)); }
        public void CancelInvoke() { invocations.Clear(); }
        public void CancelInvoke(string methodName) { invocations.RemoveAll(i => i.method == methodName); }
        public bool IsInvoking() { return invocations.Count > 0; }
        public bool IsInvoking(string methodName) { return invocations.Any(i => i.method == methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitingOn;
        float resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; stack.Push(routine); }

        internal bool Ready()
        {
            switch (waitingOn)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= resumeAt;
                case Coroutine c: return c.done;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        // Runs the routine up to its next yield.
        internal void Step()
        {
            while (!done && stack.Count > 0)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(); return; }
                if (done) return;
                if (!moved) { stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                waitingOn = y;
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                return;
            }
            Finish();
        }

        void Finish()
        {
            done = true;
            owner.coroutines.Remove(this);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        /// <summary>
        /// Progress is only ever 0 or 1 here, unlike Unity, which reports values in between while
        /// the operation runs.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    /// <summary>
    /// The engine's frame loop, as the host drives it: one Tick is one frame.
    /// </summary>
    public static class EngineLoop
    {
        internal sealed class Invocation
        {
            internal readonly string method;
            internal float at;
            internal readonly float repeat;
            internal Invocation(string method, float at, float repeat) { this.method = method; this.at = at; this.repeat = repeat; }
        }

        sealed class LoopContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) { queue.Enqueue((d, state)); }
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread.ManagedThreadId == mainThread) d(state); else { var done = new ManualResetEventSlim(); Post(s => { d(s); done.Set(); }, state); done.Wait(); }
            }
            public override SynchronizationContext CreateCopy() { return this; }
        }

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, float at)> toDestroy = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static LoopContext context = new LoopContext();
        static int mainThread;

        /// <summary>
        /// Makes the calling thread the engine's main thread: async continuations come back to it.
        /// Each frame and each input begins with it, so the main thread runs under the loop's context
        /// whatever context its caller set, as in the engine.
        /// </summary>
        public static void Begin()
        {
            mainThread = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(context);
        }

        /// <summary>Drops every object and resets the clock, as a fresh start of the engine.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.all.ToArray()) if (!go.transform.root.gameObject.isAsset) go.DestroyNow();
            behaviours.Clear();
            toDestroy.Clear();
            context = new LoopContext();
            Time.Reset();
            Begin();
        }

        /// <summary>Ends the game as the engine does: OnApplicationQuit on every live behaviour, then PlayerPrefs are saved.</summary>
        public static void Quit()
        {
            foreach (var mb in Live()) mb.Call("OnApplicationQuit");
            DrainPosted();
            PlayerPrefs.Save();
        }

        internal static void Register(MonoBehaviour mb) { behaviours.Add(mb); }
        internal static void ScheduleDestroy(Object obj, float delay) { toDestroy.Add((obj, Time.time + delay)); }

        /// <summary>Runs one frame of deltaTime seconds.</summary>
        public static void Tick(float deltaTime)
        {
            Begin();
            Time.Advance(deltaTime);
            DrainPosted();
            foreach (var mb in Live())
            {
                if (mb.started || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                mb.Call("Start");
            }
            foreach (var mb in Live()) if (mb.started && mb.isActiveAndEnabled) mb.Call("Update");
            foreach (var mb in Live())
            {
                foreach (var inv in mb.invocations.ToArray())
                {
                    if (Time.time < inv.at || !mb.invocations.Contains(inv)) continue;
                    if (inv.repeat >= 0f) inv.at += Math.Max(inv.repeat, 0.0001f); else mb.invocations.Remove(inv);
                    mb.Call(inv.method);
                }
                foreach (var co in mb.coroutines.ToArray())
                    if (!co.done && co.Ready()) co.Step();
            }
            foreach (var mb in Live()) if (mb.started && mb.isActiveAndEnabled) mb.Call("LateUpdate");
            DrainPosted();
            foreach (var entry in toDestroy.Where(d => d.at <= Time.time).ToArray())
            {
                toDestroy.Remove(entry);
                entry.obj.DestroyNow();
            }
            behaviours.RemoveAll(b => b.destroyed);
            Time.frameCount++;
        }

        /// <summary>Runs frames, paced in real time, until the condition holds or the frame limit passes; returns the condition.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 1000, float deltaTime = 1f / 30f)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                Tick(deltaTime);
                if (!condition()) Thread.Sleep((int)(deltaTime * 1000));
            }
            return condition();
        }

        static void DrainPosted()
        {
            int n = context.queue.Count;
            while (n-- > 0 && context.queue.TryDequeue(out var item))
            {
                try { item.Item1(item.Item2); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        static IEnumerable<MonoBehaviour> Live() { return behaviours.ToArray().Where(b => !b.destroyed); }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                methods[(type, name)] = m;
                return m;
            }
        }

        internal static void Call(MonoBehaviour mb, string name, object arg = null)
        {
            var m = FindMethod(mb.GetType(), name);
            if (m == null) return;
            try
            {
                var result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine && name == "Start") mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }
}
