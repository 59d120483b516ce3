/*
 * Coordinates the scene's input, camera and menus. Control passes between a ground character and a
 * boat through CurrentControlTarget, which moves input focus and the camera target and sets the
 * boat's Empty flag. Start selects the ground character and subscribes to window, boat-switch and
 * fishing events on the ObserverEngine singleton, and OnDestroy unsubscribes them. Window requests
 * are routed to the matching menu and handed to MenuManager, while the Start button toggles the
 * pause menu each frame. The latest instance is published as current.
 */
using DG.Tweening;
using Rewired;
using UnityEngine;

public class SceneControls : MonoBehaviour
{
    public Player inputHandler;
    public GroundPlayer playerOnTheGround;

    public BoatPlayer boat;

    public GameEngine engine;

    public PauseMenu pauseMenu;
    public NorviVan.UI.InventoryWindow inventoryWindow;
    public NorviVan.UI.BuildingMenu buildingMenu;
    public NorviVan.UI.TeardownOverlay teardownMenu;

    public NorviVan.UI.QuestWindow questMenu;

    public ItemDB itemDB;

    /// <summary>
    /// Assigned in Awake, so the last object to wake wins.
    /// </summary>
    public static SceneControls current;

    public enum ControlTarget {
        GroundPlayer,
        Boat
    }
    ControlTarget controlTarget = ControlTarget.GroundPlayer;

    /// <summary>
    /// Throws before Start has chosen a character, since lastControlledCharacter is null until
    /// then.
    /// </summary>
    public GameObject CurrentCharacter { 
        get => lastControlledCharacter.gameObject;
    }
    CommonPlayerInput lastControlledCharacter = null;

    void SetControlledCharacter(CommonPlayerInput target) {
        var camera = Camera.main.GetComponent<CameraControl>();

        camera.SetTarget(target.gameObject, true);

        // Passes the previous character so focus moves from it to the new one; it is null on the
        // first call from Start.
        NorviVan.InputFocusManager.currentManager.SwitchTop(lastControlledCharacter, target);

        // Clears the interaction limit set while the boat is being tweened in.
        target.LimitInteraction = false;

        lastControlledCharacter = target;
    }
    public ControlTarget CurrentControlTarget {
        get => controlTarget;
        set
        {
            var camera = Camera.main.GetComponent<CameraControl>();
            
            // The ground character is hidden while the boat is driven and shown again on return,
            // and boat.Empty records whether the boat is unoccupied.
            if(value == ControlTarget.Boat) {
                playerOnTheGround.gameObject.SetActive(false);
                SetControlledCharacter(boat.GetComponent<CommonPlayerInput>());
                boat.Empty = false;
            }
            else if(value == ControlTarget.GroundPlayer) {
                playerOnTheGround.gameObject.SetActive(true);
                SetControlledCharacter(playerOnTheGround.GetComponent<CommonPlayerInput>());
             
                boat.Empty = true;
            }

            // Stored after the switch, so code reached from SetControlledCharacter still reads the
            // old target.
            controlTarget = value;
        }
    }

    void OnEnable() {
        inputHandler = ReInput.players.GetPlayer(0);
    }

    void Awake() {
        inputHandler = ReInput.players.GetPlayer(0);
        var inputFocus = GetComponent<NorviVan.InputFocusManager>();
        // Shares the same Rewired player with the InputFocusManager, which must be on this object.
        inputFocus.player = inputHandler;

        current = this;
    }
    private void Start() {
        
        // Sets the default only if no character was assigned before Start.
        if(lastControlledCharacter == null) {
            CurrentControlTarget = ControlTarget.GroundPlayer;
        }

        // Listeners are added here and removed in OnDestroy.
        SingletonTemplate<ObserverEngine>.instance.AddListener<WindowRequestEvent>(OnWindowRequest);
        SingletonTemplate<ObserverEngine>.instance.AddListener<NorviVan.BoatSwitcher.BoatSwitchEvent>(OnBoatSwitch);
        SingletonTemplate<ObserverEngine>.instance.AddListener<FishingIO.Event>(OnFishingEvent);    
    }

    private void OnDestroy() {
        // The null-conditional skips removal when the singleton instance is null.
        SingletonTemplate<ObserverEngine>.instance?.RemoveListener<WindowRequestEvent>(OnWindowRequest);
        SingletonTemplate<ObserverEngine>.instance?.RemoveListener<NorviVan.BoatSwitcher.BoatSwitchEvent>(OnBoatSwitch);
        SingletonTemplate<ObserverEngine>.instance?.RemoveListener<FishingIO.Event>(OnFishingEvent);
    }

    public enum MenuId {
        PauseMenu,
        InventoryMenu,
        BuildingMenu,
        TeardownMenu,
        QuestMenu
    }
    public class WindowRequestEvent
    {
        public MenuId menu;
        public NorviVan.UI.MenuManager.OpenEventKind action;
        public WindowRequestEvent(MenuId menu, NorviVan.UI.MenuManager.OpenEventKind action)
        {
            this.menu = menu;
            this.action = action;
        }
    }

    private void Update() {
        // Each press of the Rewired action named Start flips the pause menu.
        if(inputHandler.GetButtonDown("Start")) {
            pauseMenu.GetComponent<SimpleMenu>().Toggle();
        }
    }

    void SwitchBetweenBoatAndGround(Vector3 position) {
        var camera = Camera.main.GetComponent<CameraControl>();
        // Moving to the boat: when it is within 100 units on x, the switch happens immediately.
        if(CurrentControlTarget == ControlTarget.GroundPlayer) {
            var anchorPoint = playerOnTheGround.transform.position.x;
            //too close, switch immediately
            if(Mathf.Abs(anchorPoint - boat.transform.position.x) < 100) {
                CurrentControlTarget = ControlTarget.Boat;
                return;
            }
            //else perform the tweening
            playerOnTheGround.GetComponent<CommonPlayerInput>().LimitInteraction = true;
            // Otherwise the boat is placed at most 100 units from the character on x and tweened
            // to the character's x over 0.8 s, and control passes when the tween completes. For
            // example, a character at 500 and a boat at 900 start the boat at 600.
            var goalPoint = Mathf.Clamp(boat.transform.position.x, anchorPoint - 100, anchorPoint + 100);
            ShortcutExtensions.DOMoveX(boat.transform, playerOnTheGround.transform.position.x, 0.8f, false).
                From(goalPoint, true, false).
                OnComplete(() => {CurrentControlTarget = ControlTarget.Boat;});
        }
        else {
            // Leaving the boat drops the character at the event's position before it is
            // reactivated.
            playerOnTheGround.transform.position = position;
            CurrentControlTarget = ControlTarget.GroundPlayer;
        }
    }

    public void OnWindowRequest(object sender, WindowRequestEvent ev)
    {
        NorviVan.UI.IMenu menu = null;
        // Each menu id maps to its component; the inventory first receives the boat's Inventory
        // items and the item database.
        switch(ev.menu) {
            case MenuId.PauseMenu:
                menu = pauseMenu.GetComponent<NorviVan.UI.IMenu>();
                break;
            case MenuId.InventoryMenu:
                inventoryWindow.SetData(boat.GetComponent<NorviVan.Inventory>().items, itemDB);
                menu = inventoryWindow.GetComponent<NorviVan.UI.IMenu>();
                break;
            case MenuId.BuildingMenu:
                menu = buildingMenu.GetComponent<NorviVan.UI.IMenu>();
                break;
            case MenuId.TeardownMenu:
                menu = teardownMenu.GetComponent<NorviVan.UI.IMenu>();
                break;
            case MenuId.QuestMenu:
                // The quest menu toggles itself and bypasses MenuManager.
                questMenu.Toggle();
                return;
        }

        NorviVan.UI.MenuManager.ProcessOpenRequest(menu, ev.action);
    }

    #region Event Processors
    public void OnBoatSwitch(object sender, NorviVan.BoatSwitcher.BoatSwitchEvent ev)
    {
        SwitchBetweenBoatAndGround(ev.position);
    }
	public void OnFishingEvent(object sender, FishingIO.Event ev)
	{
		// Only Finished events act, returning the camera to the boat.
		if(ev.type == FishingIO.Event.Type.Finished) {
            Camera.main.GetComponent<CameraControl>().SetTarget(boat.gameObject, true);
        }
	}
	#endregion
}
