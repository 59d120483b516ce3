// Stand-in for UnityEngine.Events (engine not available): UnityEvent with runtime listeners, plus the
// persistent (inspector-set) listeners a host wires through EngineHost.AddPersistentListener.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        List<Delegate> m_Persistent = new List<Delegate>();
        [NonSerialized] List<Delegate> m_Calls = new List<Delegate>();

        public int GetPersistentEventCount() => m_Persistent.Count;
        // Persistent listeners stay, as in Unity.
        public void RemoveAllListeners() => m_Calls.Clear();
        internal void AddPersistent(Delegate call) => m_Persistent.Add(call);
        protected void Add(Delegate call) => m_Calls.Add(call);
        protected void Remove(Delegate call) => m_Calls.RemoveAll(d => d.Equals(call));
        // Listeners added or removed during an Invoke take effect from the next Invoke.
        protected Delegate[] Calls()
        {
            var all = new List<Delegate>(m_Persistent);
            all.AddRange(m_Calls);
            return all.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (UnityAction a in Calls()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) { foreach (Delegate d in Calls()) if (d is UnityAction<T0> a) a(arg0); else ((UnityAction)d)(); }
    }
}
