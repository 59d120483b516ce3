// Stand-in for Rewired's Player (plug-in not available): reads the actions the host pressed and the devices it holds.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public sealed class Player
    {
        internal readonly Buttons actions = new Buttons();
        public readonly ControllerHelper controllers;

        internal Player(int id)
        {
            controllers = new ControllerHelper();
            // Only player 0 starts with the keyboard and mouse, and no player gets a joystick
            // until AddController, whereas Rewired assigns the keyboard, mouse and joysticks at
            // start as its Input Manager settings say.
            if (id == 0) { controllers.list.Add(InputHub.keyboard); controllers.list.Add(InputHub.mouse); }
        }

        Btn A(int id) => actions.Find(id);
        Btn A(string name) => actions.Find(InputHub.ActionId(name));

        public bool GetButton(int actionId) => A(actionId).value > 0;
        public bool GetButton(string actionName) => A(actionName).value > 0;
        public bool GetButtonDown(int actionId) => A(actionId).Down;
        public bool GetButtonDown(string actionName) => A(actionName).Down;
        public bool GetButtonUp(int actionId) => A(actionId).Up;
        public bool GetButtonRepeating(int actionId) { Btn b = A(actionId); return b.Down || b.repPos && b.value > 0; }
        public bool GetNegativeButtonRepeating(int actionId) { Btn b = A(actionId); return b.value < 0 && (!(b.prev < 0) || b.repNeg); }
        public bool GetAnyButton() => actions.Any(false, null) || controllers.AnyElement(false);
        public bool GetAnyButtonDown() => actions.Any(true, null) || controllers.AnyElement(true);
        public float GetAxis(int actionId) => A(actionId).value;
        public float GetAxis(string actionName) => A(actionName).value;
        public Vector2 GetAxis2D(int xAxisActionId, int yAxisActionId) => new Vector2(GetAxis(xAxisActionId), GetAxis(yAxisActionId));

        public sealed class ControllerHelper
        {
            internal readonly List<Controller> list = new List<Controller>();
            public readonly MapHelper maps;

            internal ControllerHelper() { maps = new MapHelper(this); }

            public int joystickCount => Joysticks.Count;
            public bool hasMouse => list.Contains(InputHub.mouse);
            public Mouse Mouse => InputHub.mouse;
            public Keyboard Keyboard => InputHub.keyboard;
            public IList<Joystick> Joysticks => list.FindAll(c => c is Joystick).ConvertAll(c => (Joystick)c);

            // The controller of this player used last, null before any was used.
            public Controller GetLastActiveController()
            {
                Controller last = null;
                foreach (Controller c in list)
                    if (c.lastActive > 0 && (last == null || c.lastActive > last.lastActive)) last = c;
                return last;
            }

            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (removeFromOtherPlayers)
                    foreach (Player p in InputHub.players.Values) p.controllers.list.Remove(controller);
                if (!list.Contains(controller)) list.Add(controller);
            }

            public bool ContainsController(Controller controller) => list.Contains(controller);

            internal bool AnyElement(bool down)
            {
                foreach (Controller c in list)
                    if (c.elements.Any(down, null)) return true;
                return false;
            }

            public sealed class MapHelper
            {
                readonly ControllerHelper owner;
                internal MapHelper(ControllerHelper owner) { this.owner = owner; }

                /// <summary>
                /// skipDisabledMaps is ignored in this stub, unlike Rewired, which passes over
                /// disabled maps when it is true.
                /// </summary>
                public ActionElementMap GetFirstElementMapWithAction(Controller controller, int actionId, bool skipDisabledMaps)
                    => owner.list.Contains(controller) ? controller.map.Find(actionId) : null;

                public ActionElementMap GetFirstElementMapWithAction(int actionId, bool skipDisabledMaps)
                {
                    foreach (Controller c in owner.list)
                        if (c.map.Find(actionId) != null) return c.map.Find(actionId);
                    return null;
                }
            }
        }
    }
}
