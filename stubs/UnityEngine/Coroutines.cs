// Stand-in for the Unity engine: coroutines and yield instructions, run by the frame loop in
// Host.Step. yield null waits a frame, WaitForSeconds waits game time, WaitForEndOfFrame waits for
// the end of the frame; a yielded IEnumerator runs nested, a yielded Coroutine or AsyncOperation
// is waited for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Scheduler.Ready has no case for this type, so it falls to the same rule as yield null. The
    /// coroutine resumes in the next frame's coroutine pass, whereas in Unity it resumes after the
    /// next physics step.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>An IEnumerator that keeps the coroutine waiting while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    /// <summary>An operation that finishes later; a coroutine yielding it waits until isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        private bool m_IsDone;
        private float m_Progress;

        public AsyncOperation() { }

        internal AsyncOperation(bool done) { SetDone(done); }

        public bool isDone { get { return m_IsDone; } }
        public float progress { get { return m_Progress; } }
        public int priority { get; set; }
        /// <summary>
        /// This is a plain event, so a handler added after SetDone(true) has run is never called.
        /// Unity calls such a handler at once when the operation is already done.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void SetDone(bool done)
        {
            m_IsDone = done;
            m_Progress = done ? 1f : m_Progress;
            if (done && completed != null) completed(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal object m_Wait;
        internal int m_WaitFrame;
        internal float m_ResumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }
    }

    /// <summary>Runs coroutines and Invoke timers for Host.Step.</summary>
    internal static class Scheduler
    {
        private sealed class InvokeEntry
        {
            public MonoBehaviour target;
            public string method;
            public float time;
            public float repeat;
            public int frame;
            public bool cancelled;
        }

        private static readonly List<Coroutine> s_Running = new List<Coroutine>();
        private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

        internal static void Start(Coroutine c)
        {
            s_Running.Add(c);
            Advance(c);
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (ReferenceEquals(c.m_Owner, owner) && match(c)) Finish(c);
            }
        }

        private static void Finish(Coroutine c)
        {
            c.m_Done = true;
            c.m_Stack.Clear();
            s_Running.Remove(c);
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        private static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.m_Done) return;
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) Finish(c);
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null && !c.m_Stack.Contains(nested))
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                c.m_Wait = current;
                c.m_WaitFrame = Time.frameCount;
                WaitForSeconds wait = current as WaitForSeconds;
                if (wait != null) c.m_ResumeTime = Time.time + wait.m_Seconds;
                return;
            }
        }

        private static bool Ready(Coroutine c)
        {
            object wait = c.m_Wait;
            if (wait is WaitForEndOfFrame) return false;
            Coroutine other = wait as Coroutine;
            if (other != null) return other.m_Done;
            AsyncOperation op = wait as AsyncOperation;
            if (op != null) return op.isDone;
            if (c.m_WaitFrame >= Time.frameCount) return false;
            if (wait is WaitForSeconds) return Time.time >= c.m_ResumeTime;
            return true;
        }

        /// <summary>Resumes the coroutines whose wait is over (after Update).</summary>
        internal static void RunCoroutines()
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Done) continue;
                if (Object.IsNull(c.m_Owner))
                {
                    Finish(c);
                    continue;
                }
                if (Ready(c)) Advance(c);
            }
        }

        /// <summary>Resumes the coroutines waiting for the end of the frame.</summary>
        internal static void RunEndOfFrame()
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (!c.m_Done && c.m_Wait is WaitForEndOfFrame && !Object.IsNull(c.m_Owner)) Advance(c);
            }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + time, repeat = repeat, frame = Time.frameCount });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            foreach (InvokeEntry e in s_Invokes)
            {
                if (ReferenceEquals(e.target, target) && (method == null || e.method == method)) e.cancelled = true;
            }
            s_Invokes.RemoveAll(e => e.cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return s_Invokes.Exists(e => !e.cancelled && ReferenceEquals(e.target, target) && (method == null || e.method == method));
        }

        /// <summary>Calls the Invoke/InvokeRepeating methods whose time has come.</summary>
        internal static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.cancelled || e.frame >= Time.frameCount || Time.time < e.time) continue;
                if (Object.IsNull(e.target))
                {
                    e.cancelled = true;
                    continue;
                }
                if (e.repeat > 0f) e.time += e.repeat;
                else e.cancelled = true;
                System.Reflection.MethodInfo m = Messages.FindMessage(e.target.GetType(), e.method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
                else Messages.Invoke(m, e.target, null);
            }
            s_Invokes.RemoveAll(e => e.cancelled);
        }
    }
}
