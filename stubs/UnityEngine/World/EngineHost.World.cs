// Stand-in for what Unity's physics, animation and rendering passes do each frame (engine not available): the WORLD part of EngineHost.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        static readonly Dictionary<string, string> s_AnimatorTransitions = new Dictionary<string, string>();
        internal static readonly Dictionary<string, KeyValuePair<float, string>> s_AnimationEvents = new Dictionary<string, KeyValuePair<float, string>>();
        static readonly bool s_WorldHooked = HookWorld();

        static bool HookWorld()
        {
            FixedStepped += Physics2D.Step;
            Updated += () => Animator.Advance(s_AnimatorTransitions);
            FrameEnded += Renderer.CheckVisibility;
            Resetting += () => { Physics2D.Clear(); s_AnimatorTransitions.Clear(); s_AnimationEvents.Clear(); };
            return true;
        }

        // What the animator controllers would do: a trigger of this name takes an Animator to this state.
        public static void AddAnimatorTransition(string trigger, string state) { s_AnimatorTransitions[trigger] = state; }
        // What a clip's event would do: once this parameter (a trigger, or a bool turned on) starts the clip, the
        // Animator's object is sent this message after time seconds.
        public static void AddAnimationEvent(string parameter, float time, string message)
            => s_AnimationEvents[parameter] = new KeyValuePair<float, string>(time, message);

        // Physics and rendering messages go to every script of an active object, enabled or not.
        internal static void SendWorldMessage(GameObject go, string message, object arg)
        {
            if (go != null && go.activeInHierarchy) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
