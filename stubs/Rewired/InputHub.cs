// Stand-in for Rewired's input state (plug-in not available): the devices the host presses, kept per frame.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    // One button or axis: its value this frame and the last, "down"/"up" edges and repeats.
    internal sealed class Btn
    {
        /// <summary>
        /// Fixed in this stub; Rewired takes the repeat delay and rate from each action's Input
        /// Behavior.
        /// </summary>
        const float RepeatDelay = 0.5f, RepeatRate = 0.1f;
        internal static readonly Btn None = new Btn();
        internal float value, prev;
        internal bool once, axis, repPos, repNeg;
        internal Controller source;
        float tPos, tNeg;

        internal bool Down => value > 0 && !(prev > 0);
        internal bool Up => !(value > 0) && prev > 0;
        internal bool IsButton => value > 0 && !axis;

        internal void End(float dt)
        {
            prev = value;
            if (once) { value = 0; once = false; }
            repPos = Step(value > 0 && prev > 0, ref tPos, dt);
            repNeg = Step(value < 0 && prev < 0, ref tNeg, dt);
        }

        // True when the time held crosses the repeat delay or a further repeat interval.
        static bool Step(bool held, ref float t, float dt)
        {
            if (!held) { t = 0; return false; }
            float before = t;
            t += dt;
            return t >= RepeatDelay && (before < RepeatDelay || (int)((t - RepeatDelay) / RepeatRate) > (int)((before - RepeatDelay) / RepeatRate));
        }
    }

    internal sealed class Buttons : Dictionary<int, Btn>
    {
        internal Btn Get(int id) { Btn b; if (!TryGetValue(id, out b)) this[id] = b = new Btn(); return b; }
        internal Btn Find(int id) { Btn b; return TryGetValue(id, out b) ? b : Btn.None; }
        internal bool Any(bool down, Controller from)
        {
            foreach (Btn b in Values)
                if (b.IsButton && (!down || b.Down) && (from == null || b.source == from)) return true;
            return false;
        }
        internal void End(float dt) { foreach (Btn b in Values) b.End(dt); }
    }

    internal static class InputHub
    {
        internal static Dictionary<int, Player> players;
        internal static Keyboard keyboard;
        internal static Mouse mouse;
        internal static List<Joystick> joysticks;
        internal static Dictionary<string, int> actionIds;
        internal static List<Touch> touches;
        internal static ControllerType device;
        static int nextActionId, stamp;

        static InputHub()
        {
            Clear();
            EngineHost.FrameEnded += EndFrame;
            EngineHost.Resetting += Clear;
        }

        static void Clear()
        {
            players = new Dictionary<int, Player>();
            keyboard = new Keyboard();
            mouse = new Mouse();
            joysticks = new List<Joystick>();
            actionIds = new Dictionary<string, int>();
            touches = new List<Touch>();
            device = ControllerType.Keyboard;
            nextActionId = 1000;
            stamp = 0;
        }

        static void EndFrame()
        {
            float dt = EngineHost.FrameTime;
            foreach (Player p in players.Values) p.actions.End(dt);
            keyboard.elements.End(dt);
            mouse.elements.End(dt);
            mouse.lastPosition = mouse.position;
            foreach (Joystick j in joysticks) j.elements.End(dt);
            touches.Clear();
        }

        internal static Player GetPlayer(int id)
        {
            Player p;
            if (!players.TryGetValue(id, out p)) players[id] = p = new Player(id);
            return p;
        }

        // An action name met for the first time gets a free id (host-defined ids stay below 1000).
        internal static int ActionId(string name)
        {
            int id;
            if (actionIds.TryGetValue(name, out id)) return id;
            while (actionIds.ContainsValue(nextActionId)) nextActionId++;
            return actionIds[name] = nextActionId++;
        }

        internal static void DefineAction(int id, string name)
        {
            foreach (var pair in new List<KeyValuePair<string, int>>(actionIds))
                if (pair.Value == id) actionIds.Remove(pair.Key);
            actionIds[name] = id;
        }

        internal static Joystick Connect(System.Guid hardwareGuid)
        {
            var j = new Joystick(hardwareGuid);
            joysticks.Add(j);
            return j;
        }

        internal static void Touched(Controller c) { c.lastActive = ++stamp; }

        // Player 0's action, sent from the device the host has chosen.
        internal static void Act(int id, float value, bool once, bool axis)
        {
            Controller c = device == ControllerType.Mouse ? mouse : device == ControllerType.Keyboard ? (Controller)keyboard
                : joysticks.Count > 0 ? joysticks[0] : Connect(System.Guid.Empty);
            Btn b = GetPlayer(0).actions.Get(id);
            b.value = value; b.once = once; b.axis = axis; b.source = c;
            Touched(c);
        }

        internal static void PressElement(Controller c, int id)
        {
            Btn b = c.elements.Get(id);
            b.value = 1; b.once = true;
            Touched(c);
        }

        internal static bool ActionsFrom(Controller c, bool down)
        {
            foreach (Player p in players.Values)
                if (p.actions.Any(down, c)) return true;
            return false;
        }
    }
}
