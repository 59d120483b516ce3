// Stand-in for Rewired's controllers, maps and dev attributes (plug-in not available).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick }
    public enum AxisRange { Full, Positive, Negative }

    public interface IControllerTemplate { }
    public interface IControllerTemplateAxis { }

    public class Controller
    {
        internal readonly Buttons elements = new Buttons();
        internal readonly ControllerMap map;
        internal int lastActive;
        public readonly ControllerType type;

        internal Controller(ControllerType type, Guid hardwareGuid)
        {
            this.type = type;
            // One map per controller here, unlike Rewired, where a controller holds maps per
            // category and layout.
            map = new ControllerMap(type, hardwareGuid);
        }

        // Its own buttons, or an action the host sent from this device.
        public bool GetAnyButton() => elements.Any(false, null) || InputHub.ActionsFrom(this, false);
    }

    public sealed class Joystick : Controller
    {
        internal Joystick(Guid hardwareGuid) : base(ControllerType.Joystick, hardwareGuid) { }
    }

    public sealed class Keyboard : Controller
    {
        internal Keyboard() : base(ControllerType.Keyboard, Guid.Empty) { }
        public bool GetKey(KeyCode key) => elements.Find((int)key).value > 0;
        public bool GetKeyDown(KeyCode key) => elements.Find((int)key).Down;
    }

    public sealed class Mouse : Controller
    {
        internal Vector2 position, lastPosition;
        internal Mouse() : base(ControllerType.Mouse, Guid.Empty) { }
        public Vector2 screenPosition => position;
        public Vector2 screenPositionDelta => position - lastPosition;
    }

    public sealed class ControllerMap
    {
        internal readonly List<ActionElementMap> bindings = new List<ActionElementMap>();
        public readonly Guid hardwareGuid;
        public readonly ControllerType controllerType;

        internal ControllerMap(ControllerType type, Guid hardwareGuid) { controllerType = type; this.hardwareGuid = hardwareGuid; }
        internal ActionElementMap Find(int actionId) => bindings.Find(b => b.actionId == actionId);
    }

    // One binding: an action on one element (button, key or axis) of a controller.
    public sealed class ActionElementMap
    {
        internal readonly int actionId;
        public readonly ControllerMap controllerMap;
        public readonly int elementIdentifierId;
        public readonly string elementIdentifierName;

        internal ActionElementMap(ControllerMap map, int actionId, int elementId, string elementName)
        {
            controllerMap = map; this.actionId = actionId; elementIdentifierId = elementId; elementIdentifierName = elementName;
        }
    }
}

namespace Rewired.Dev
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class PlayerIdFieldInfoAttribute : Attribute { public string friendlyName; }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ActionIdFieldInfoAttribute : Attribute { public string categoryName, friendlyName; }
}

namespace Rewired.Utils.Classes.Data
{
    // The namespace is imported by the game; nothing from it is used.
    internal static class NamespaceMarker { }
}
