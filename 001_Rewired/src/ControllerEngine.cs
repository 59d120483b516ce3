using Rewired;
using UnityEngine;

/// <summary>
/// Keeps track of each player's current control method (mouse and keyboard or gamepad), switching
/// to the device the player used last. It survives scene loads.
/// </summary>
public class ControllerEngine : SingletonTemplate<ControllerEngine>
{
    public const int MAX_PLAYER_AMOUNT = 1;

    public enum CONTROL_TYPE
    {
        UNDETERMINED,
        MOUSE_AND_KEYBOARD,
        GAMEPAD
    }

    public CONTROL_TYPE[] activeControllerType { get; private set; }
    private Player[] players;

    protected override void Awake()
    {
        activeControllerType = new CONTROL_TYPE[MAX_PLAYER_AMOUNT];
        players = new Player[MAX_PLAYER_AMOUNT];
        for (int i = 0; i < MAX_PLAYER_AMOUNT; ++i)
        {
            activeControllerType[i] = CONTROL_TYPE.UNDETERMINED;
            players[i] = ReInput.players.GetPlayer(i);
        }
        base.Awake();
    }

    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        for (int i = 0; i < MAX_PLAYER_AMOUNT; ++i)
        {
            // Without any use yet, a player with a gamepad counts as a gamepad player, else as a
            // keyboard player; the mouse counts as the keyboard.
            Controller controller = players[i].controllers.GetLastActiveController();
            if (controller == null)
            {
                controller = players[i].controllers.joystickCount > 0 ? (Controller)players[i].controllers.Joysticks[0] : players[i].controllers.Keyboard;
            }
            if (controller == null)
            {
                continue;
            }
            activeControllerType[i] = controller.type == ControllerType.Joystick ? CONTROL_TYPE.GAMEPAD : CONTROL_TYPE.MOUSE_AND_KEYBOARD;
        }
    }
}
