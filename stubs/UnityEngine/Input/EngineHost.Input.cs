// Stand-in host controls for input (engine not available): what the player's devices would send.
using System;
using Rewired;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        // Actions of player 0. Press: down during the next frame, up the frame after. Hold/Release: until changed.
        public static void Press(string action) => InputHub.Act(InputHub.ActionId(action), 1, true, false);
        public static void Press(int actionId) => InputHub.Act(actionId, 1, true, false);
        public static void Hold(string action) => InputHub.Act(InputHub.ActionId(action), 1, false, false);
        public static void Hold(int actionId) => InputHub.Act(actionId, 1, false, false);
        public static void Release(string action) => InputHub.Act(InputHub.ActionId(action), 0, false, false);
        public static void Release(int actionId) => InputHub.Act(actionId, 0, false, false);
        // An axis keeps its value (-1..1) until set again; a negative value is the action's negative button.
        public static void SetAxis(string action, float value) => InputHub.Act(InputHub.ActionId(action), value, false, true);
        public static void SetAxis(int actionId, float value) => InputHub.Act(actionId, value, false, true);

        // Gives an action id its name, so presses by name and reads by id (or the reverse) meet.
        public static void DefineAction(int id, string name) => InputHub.DefineAction(id, name);

        // The kind of device the actions above come from (the last used becomes the active controller).
        public static ControllerType InputDevice { get => InputHub.device; set => InputHub.device = value; }
        public static Joystick ConnectJoystick(Guid hardwareGuid) => InputHub.Connect(hardwareGuid);
        // Binds an action to an element of a controller (what the controller maps of a setup hold).
        public static void BindAction(string action, Controller controller, int elementId, string elementName)
            => controller.map.bindings.Add(new ActionElementMap(controller.map, InputHub.ActionId(action), elementId, elementName));

        // A key down during the next frame, up the frame after.
        public static void PressKey(KeyCode key) => InputHub.PressElement(InputHub.keyboard, (int)key);

        public static void MoveMouse(Vector2 screenPosition) { InputHub.mouse.position = screenPosition; InputHub.Touched(InputHub.mouse); }
    }
}
