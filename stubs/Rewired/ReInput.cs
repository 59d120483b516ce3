// Stand-in for Rewired's ReInput (plug-in not available): players, devices, actions and touches of the plain input device.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        /// <summary>
        /// These helpers answer from first use with no Rewired Input Manager in the scene, whereas
        /// Rewired logs an error when it is used before it is initialized.
        /// </summary>
        public static readonly PlayerHelper players = new PlayerHelper();
        public static readonly ControllerHelper controllers = new ControllerHelper();
        public static readonly MappingHelper mapping = new MappingHelper();
        public static readonly TouchInputHelper touch = new TouchInputHelper();

        public sealed class PlayerHelper
        {
            public Player GetPlayer(int playerId) => InputHub.GetPlayer(playerId);
        }

        public sealed class ControllerHelper
        {
            public IList<Joystick> Joysticks => InputHub.joysticks.AsReadOnly();
            public Mouse Mouse => InputHub.mouse;
            public Keyboard Keyboard => InputHub.keyboard;

            public bool IsJoystickAssigned(Joystick joystick)
            {
                foreach (Player p in InputHub.players.Values)
                    if (p.controllers.ContainsController(joystick)) return true;
                return false;
            }
        }

        public sealed class MappingHelper
        {
            // Null for an action never defined, pressed or read.
            public InputAction GetAction(string name)
            {
                int id;
                return InputHub.actionIds.TryGetValue(name, out id) ? new InputAction(id, name) : null;
            }
        }

        public sealed class TouchInputHelper
        {
            public int touchCount => InputHub.touches.Count;
            public Touch GetTouch(int index) => InputHub.touches[index];
        }
    }

    public sealed class InputAction
    {
        public readonly int id;
        public readonly string name;
        internal InputAction(int id, string name) { this.id = id; this.name = name; }
    }
}
