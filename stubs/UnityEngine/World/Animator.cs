// Stand-in for UnityEngine's Animator (engine not available): holds its parameters and current state; nothing is animated.
// Its state machine is the transitions the host registers (EngineHost.AddAnimatorTransition), taken in the animation pass,
// and the clip events it registers (EngineHost.AddAnimationEvent), sent when their time has passed.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        List<string> m_Names = new List<string>();
        List<float> m_Values = new List<float>();
        List<string> m_Triggers = new List<string>();
        string m_State = "";

        public float speed { get; set; } = 1f;

        // The events of clips playing, by the time left until each is sent.
        List<KeyValuePair<float, string>> m_Events = new List<KeyValuePair<float, string>>();

        public void SetTrigger(string name) { if (!m_Triggers.Contains(name)) m_Triggers.Add(name); Play(name); }
        public void SetBool(string name, bool value) { SetFloat(name, value ? 1f : 0f); }
        public bool GetBool(string name) { return GetFloat(name) != 0f; }
        public void SetFloat(string name, float value)
        {
            int i = m_Names.IndexOf(name);
            if (value != 0f && GetFloat(name) == 0f) Play(name);
            if (i < 0) { m_Names.Add(name); m_Values.Add(value); } else m_Values[i] = value;
        }
        void Play(string parameter)
        {
            KeyValuePair<float, string> clipEvent;
            if (EngineHost.s_AnimationEvents.TryGetValue(parameter, out clipEvent)) m_Events.Add(clipEvent);
        }
        public float GetFloat(string name) { int i = m_Names.IndexOf(name); return i < 0 ? 0f : m_Values[i]; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(m_State); }

        // Animation pass (after Update): a set trigger with a registered transition is used up and moves the state on;
        // a trigger without one stays set.
        internal static void Advance(Dictionary<string, string> transitions)
        {
            foreach (Animator a in FindObjectsOfType<Animator>())
            {
                if (!a.isActiveAndEnabled) continue;
                for (int e = a.m_Events.Count - 1; e >= 0; e--)
                {
                    KeyValuePair<float, string> clipEvent = a.m_Events[e];
                    a.m_Events[e] = clipEvent = new KeyValuePair<float, string>(clipEvent.Key - Time.deltaTime, clipEvent.Value);
                    if (clipEvent.Key > 0f) continue;
                    a.m_Events.RemoveAt(e);
                    a.gameObject.SendMessage(clipEvent.Value, null, SendMessageOptions.DontRequireReceiver);
                }
                foreach (string t in a.m_Triggers.ToArray())
                {
                    string state;
                    if (!transitions.TryGetValue(t, out state)) continue;
                    a.m_State = state;
                    a.m_Triggers.Remove(t);
                }
            }
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string m_Name;
        internal AnimatorStateInfo(string name) { m_Name = name; }
        public bool IsName(string name) { return name == m_Name; }
    }
}
