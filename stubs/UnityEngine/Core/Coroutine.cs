// Stand-in for UnityEngine's Coroutine and yield instructions (engine not available), stepped by EngineHost's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_Until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0f) m_Until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_Until) return true;
                m_Until = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        enum Wait { Frame, Seconds, EndOfFrame, Fixed, Routine, Operation }

        internal static readonly List<Coroutine> s_All = new List<Coroutine>();
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal string m_Method;
        internal bool m_Done;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        Wait m_Wait;
        int m_Frame;
        double m_Until;
        object m_Target;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { m_Owner = owner, m_Root = routine, m_Method = method };
            c.m_Stack.Push(routine);
            s_All.Add(c);
            c.Step();
            return c;
        }

        internal void Stop() { m_Done = true; }

        internal static void StopWhere(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_All) if (match(c)) c.m_Done = true;
        }

        // Runs the routine until its next yield, entering nested routines at once.
        void Step()
        {
            while (!m_Done)
            {
                if (!Object.Alive(m_Owner)) { m_Done = true; return; }
                if (m_Stack.Count == 0)
                {
                    m_Done = true;
                    foreach (Coroutine waiter in s_All.ToArray())
                        if (!waiter.m_Done && waiter.m_Wait == Wait.Routine && waiter.m_Target == this) waiter.Step();
                    return;
                }
                IEnumerator top = m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { m_Done = true; EngineHost.Report(e); return; }
                if (!more) { m_Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { m_Stack.Push(nested); continue; }
                m_Frame = Time.frameCount + 1;
                m_Target = y;
                if (y is WaitForSeconds w) { m_Wait = Wait.Seconds; m_Until = EngineHost.s_Time + w.m_Seconds; }
                else if (y is WaitForEndOfFrame) m_Wait = Wait.EndOfFrame;
                else if (y is WaitForFixedUpdate) m_Wait = Wait.Fixed;
                else if (y is Coroutine) m_Wait = Wait.Routine;
                else if (y is AsyncOperation) m_Wait = Wait.Operation;
                else m_Wait = Wait.Frame;
                return;
            }
        }

        bool Ready
        {
            get
            {
                switch (m_Wait)
                {
                    case Wait.Frame: return Time.frameCount >= m_Frame;
                    case Wait.Seconds: return Time.frameCount >= m_Frame && EngineHost.s_Time >= m_Until - 1e-6;
                    case Wait.Routine: return ((Coroutine)m_Target).m_Done;
                    case Wait.Operation: return ((AsyncOperation)m_Target).isDone;
                    default: return false;
                }
            }
        }

        // Called by the frame loop: the main pass (after Update), end of frame, and after each fixed step.
        internal static void RunPass(int pass)
        {
            foreach (Coroutine c in s_All.ToArray())
            {
                if (c.m_Done) continue;
                if (!Object.Alive(c.m_Owner)) { c.m_Done = true; continue; }
                bool go = pass == 0 ? c.Ready : pass == 1 ? c.m_Wait == Wait.EndOfFrame : c.m_Wait == Wait.Fixed;
                if (go) c.Step();
            }
            s_All.RemoveAll(c => c.m_Done);
        }
    }
}
