// Stand-in for UnityEngine's Coroutine and yield instructions (engine not available), stepped by EngineHost's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class WaitForSeconds
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    // Waits in real time, as a nested routine that keeps going until the time has passed.
    public class WaitForSecondsRealtime : IEnumerator
    {
        readonly float m_Time;
        float m_Until = -1f;
        public WaitForSecondsRealtime(float time) { m_Time = time; }
        public object Current { get { return null; } }
        public bool MoveNext()
        {
            if (m_Until < 0f) m_Until = Time.realtimeSinceStartup + m_Time;
            if (Time.realtimeSinceStartup < m_Until) return true;
            m_Until = -1f;
            return false;
        }
        public void Reset() { m_Until = -1f; }
    }

    public sealed class Coroutine
    {
        internal static readonly List<Coroutine> s_All = new List<Coroutine>();
        internal MonoBehaviour m_Owner;
        internal bool m_Done;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        int m_Frame;
        double m_Until;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { m_Owner = owner };
            c.m_Stack.Push(routine);
            s_All.Add(c);
            c.Step();
            return c;
        }

        // Runs the routine until its next yield, entering nested routines at once; a yield waits for the next frame,
        // WaitForSeconds also for that much scaled time.
        void Step()
        {
            while (!m_Done)
            {
                if (!Object.Alive(m_Owner) || m_Stack.Count == 0) { m_Done = true; return; }
                IEnumerator top = m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { m_Done = true; EngineHost.Report(e); return; }
                if (!more) { m_Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { m_Stack.Push(nested); continue; }
                m_Frame = Time.frameCount + 1;
                m_Until = y is WaitForSeconds w ? EngineHost.s_Time + w.m_Seconds : 0;
                return;
            }
        }

        // Called by the frame loop after Update.
        internal static void RunPass()
        {
            foreach (Coroutine c in s_All.ToArray())
            {
                if (c.m_Done) continue;
                if (!Object.Alive(c.m_Owner)) { c.m_Done = true; continue; }
                if (Time.frameCount >= c.m_Frame && EngineHost.s_Time >= c.m_Until - 1e-6) c.Step();
            }
            s_All.RemoveAll(c => c.m_Done);
        }
    }
}
