/*
 * Tracks which kind of input device each player uses and announces changes through ObserverEngine.
 * Update polls player 0 each frame. PollForControllerChange first tries to hand a pressed,
 * unassigned joystick to a player who has none, and shows the cursor on mouse activity. It then
 * asks GetController for the current device; when that differs from lastController, it records the
 * new control type and sends a ControllerChangedEvent. All per-player arrays are sized by
 * MAX_PLAYER_AMOUNT and indexed by player number, so pnum must stay below it.
 */
using UnityEngine;
using Rewired;
using UnityEngine.UI;

/*
 * Controller engine singleton will keep track of the current control method it does not handle changes in the controller itself.
 * This class is responsible for handling switches in between the control types such as keyboard and gamepad.
 */
public class ControllerEngine : SingletonTemplate<ControllerEngine>
{

    public const int MAX_PLAYER_AMOUNT = 1;
    public const bool automaticallyAssignControllerIfNone = true;

    public ControllerEngine.CONTROL_TYPE[] activeControllerType { get; private set; }
    public ControllerEngine.GAMEPAD_TYPE[] activeGamepadType { get; private set; }
    private Controller[] lastController;
    public Player[] players;
    public enum CONTROL_TYPE
    {
        UNDETERMINED,
        MOUSE_AND_KEYBOARD,
        GAMEPAD
    }
    public enum GAMEPAD_TYPE
    {
        XBOX,
        PS4,
        SWITCH,
        SWITCH_LEFT_JOYCON_ONLY,
        SWITCH_RIGHT_JOYCON_ONLY,
        OTHER
    }

    public class ControllerChangedEvent
    {
        public CONTROL_TYPE newControlType;
        public GAMEPAD_TYPE newGamepadType;
        public int playerNum;

        public ControllerChangedEvent(int _playerNum, CONTROL_TYPE _controlType, GAMEPAD_TYPE _gamepadType)
        {
            playerNum = _playerNum;
            newControlType = _controlType;
            newGamepadType = _gamepadType;
        }


    }

    protected override void Awake()
    {
        // In fullscreen the cursor is confined to the game window; windowed, it can leave freely.
        if (Screen.fullScreen)
        {
            Cursor.lockState = CursorLockMode.Confined;
        }
        else
        {
            Cursor.lockState = CursorLockMode.None;
        }



        activeControllerType = new CONTROL_TYPE[MAX_PLAYER_AMOUNT];
        activeGamepadType = new GAMEPAD_TYPE[MAX_PLAYER_AMOUNT];
        players = new Player[MAX_PLAYER_AMOUNT];
        lastController = new Controller[MAX_PLAYER_AMOUNT];
        // lastController starts out null, so the first poll that finds any controller sends an
        // event.
        for (int i = 0; i < activeControllerType.Length; ++i)
        {
            activeControllerType[i] = CONTROL_TYPE.UNDETERMINED;
            activeGamepadType[i] = GAMEPAD_TYPE.OTHER;
            players[i] = ReInput.players.GetPlayer(i);
        }
        // base.Awake runs after the arrays are built; it keeps the first instance and destroys any
        // later duplicate.
        base.Awake();
    }

    // Start is called before the first frame update
    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        PollForControllerChange(0);
    }

    public bool ShowMouseHints()
    {
        return Profile.GetData().settings.ForceMouseOnlyMode;
    }

    private GAMEPAD_TYPE GetDefaultGamepadType()
    {
        return GAMEPAD_TYPE.OTHER;
    }

    private CONTROL_TYPE GetControllerType(Controller controller)
    {
        if (controller == null)
        {
            return CONTROL_TYPE.UNDETERMINED;
        }
        // Mouse and keyboard share one type, and any type other than these and Joystick yields
        // UNDETERMINED.
        if (controller.type == ControllerType.Keyboard || controller.type == ControllerType.Mouse)
        {
            return CONTROL_TYPE.MOUSE_AND_KEYBOARD;
        }
        else if (controller.type == ControllerType.Joystick)
        {
            return CONTROL_TYPE.GAMEPAD;
        }
        return CONTROL_TYPE.UNDETERMINED;
    }

  

    public void PollForControllerChange(int pnum)
    {
        Player player = players[pnum];
        // Auto-assignment is tried only while this player has no joystick and at least one is
        // connected, and it also needs a button press.
        if (player.controllers.joystickCount == 0 && ReInput.controllers.Joysticks.Count > 0)
        {
            if (AssignFreeController(pnum))
            {

                Cursor.visible = false;
                AssignNewControlType(pnum, CONTROL_TYPE.GAMEPAD);
            }
        }
        if (player.controllers.hasMouse)
        {
            var mouse = player.controllers.Mouse;
            // Any mouse button, or a move larger than 1, shows the cursor without changing the
            // control type.
            if (mouse.GetAnyButton() || mouse.screenPositionDelta.magnitude > 1)
            {
                Cursor.visible = true;
            }
        }

        var controller = GetController(player);

        // Comparison is by controller object, so switching between two gamepads also sends an
        // event even though the type stays GAMEPAD.
        if (controller != lastController[pnum])
        {
            lastController[pnum] = controller;

            GetControllerType(controller);
            AssignNewControlType(pnum, GetControllerType(controller));
        }



    }

    public static Rewired.Controller GetController(Player player)
    {
        Controller cont = player.controllers.GetLastActiveController();
        // When nothing has been used yet, this falls back to the first joystick, then the
        // keyboard.
        if (cont == null)
        {
            if (player.controllers.joystickCount > 0)
            {
                cont = player.controllers.Joysticks[0];
            }
            else
            {
                cont = player.controllers.Keyboard;
            }
        }
        // A mouse result becomes the keyboard, so alternating mouse and keyboard never counts as a
        // change.
        if (cont != null && cont.type == ControllerType.Mouse)
        {
            cont = player.controllers.Keyboard;
        }
        return cont;

    }

    public static Rewired.Controller GetController(int player)
    {
        return GetController(ReInput.players.GetPlayer(player));
    }

    public void AssignNewControlType(int pnum, CONTROL_TYPE newControlType)
    {
        if (newControlType == CONTROL_TYPE.GAMEPAD)
        {
            Cursor.visible = false;
        }
        else
        {
            Cursor.visible = true;
        }

        activeControllerType[pnum] = newControlType;

        // Gamepad type is refreshed only for gamepads and is always OTHER; for keyboard, the event
        // carries whatever gamepad type was stored before.
        if (newControlType == CONTROL_TYPE.GAMEPAD)
        {
            activeGamepadType[pnum] = GetDefaultGamepadType();
        }

        ControllerChangedEvent evt = new ControllerChangedEvent(pnum, activeControllerType[pnum], activeGamepadType[pnum]);
        ObserverEngine.instance.SendEvent(this, evt);
    }

    /*if some free controller is pressed assign this to her.
     * Return whether player has controller assigned.*/
    public bool AssignFreeController(int pnum)
    {
        // Stops at the first pressed joystick that is either free, in which case it is added to
        // this player, or already owned by this player; pressed joysticks held by other players
        // are skipped.
        foreach (Joystick joy in ReInput.controllers.Joysticks)
        {
            if (joy.GetAnyButton())
            {

                if (!ReInput.controllers.IsJoystickAssigned(joy))
                {
                    ReInput.players.GetPlayer(pnum).controllers.AddController(joy, true);
                    return true;
                }
                else 
                {
                    if (players[pnum] != null && players[pnum].controllers.ContainsController(joy)) 
                    {
                        return true;
                    }
                }

            }
        }

        return false;
    }

}
