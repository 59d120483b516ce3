/*
 * Shared input base for the ground and boat characters. It binds to Rewired player 0 and, when
 * enabled, points the main camera's CameraControl at its GameObject. Each Update it turns menu
 * buttons into WindowRequestEvents sent through ObserverEngine. Subclasses override Awake and
 * Update and call the base versions first. InputDisable and InputEnable toggle this component and
 * the Interactor and broadcast MainUiEnableEvent.
 */
using UnityEngine;
using NorviVan;

public class CommonPlayerInput : MonoBehaviour, InputFocusManager.IInputConsumer
{
    [HideInInspector]
    public Rewired.Player inputHandler;

    public CameraConfigScr cameraConfig;

    public bool LimitInteraction = false;

    /// <summary>
    /// The GameObject name is the consumer id, so two consumers with the same name share an id.
    /// </summary>
    public string GetId()
    {
        return this.gameObject.name;
    }

    protected virtual void Awake() {
        inputHandler = global::Rewired.ReInput.players.GetPlayer(0);
    }

    void OnEnable() {
        inputHandler = global::Rewired.ReInput.players.GetPlayer(0);
        // Needs a main camera carrying CameraControl. Without cameraConfig, the camera keeps its
        // current config.
        var cameraControl = Camera.main.GetComponent<CameraControl>();
        if(cameraConfig != null) {
            cameraControl.config = cameraConfig.value;
        }
        cameraControl.SetTarget(this.gameObject, true);
    }

    protected virtual void Update()
    {
        if(inputHandler.GetButtonDown((int)InputIds.Buttons.Pause)) {
            // Pause is not gated by LimitInteraction, and unlike the other menus it is requested
            // through Util.RunNext.
            Util.RunNext(this, () => {
                ObserverEngine.SendEventG(this, new SceneControls.WindowRequestEvent(SceneControls.MenuId.PauseMenu, NorviVan.UI.MenuManager.OpenEventKind.Show));
            });
        }

        if(!LimitInteraction) {
            if(inputHandler.GetButtonDown((int)InputIds.Buttons.Inventory)) {
                ObserverEngine.SendEventG(this, new SceneControls.WindowRequestEvent(SceneControls.MenuId.InventoryMenu, NorviVan.UI.MenuManager.OpenEventKind.Show));
            }

            // The building and teardown menus open only if the current session has the
            // "building_enabled" upgrade.
            if(inputHandler.GetButtonDown((int)InputIds.Buttons.Building) && Profile.GetSession().upgrades.HasUpgrade("building_enabled")) {
                ObserverEngine.SendEventG(this, new SceneControls.WindowRequestEvent(SceneControls.MenuId.BuildingMenu, NorviVan.UI.MenuManager.OpenEventKind.Show));
            }
            
            if(inputHandler.GetButtonDown((int)InputIds.Buttons.Teardown) && Profile.GetSession().upgrades.HasUpgrade("building_enabled")) {
                ObserverEngine.SendEventG(this, new SceneControls.WindowRequestEvent(SceneControls.MenuId.TeardownMenu, NorviVan.UI.MenuManager.OpenEventKind.Show));
            }

            if(inputHandler.GetButtonDown((int)InputIds.Buttons.QuestsJournal)) {
                ObserverEngine.SendEventG(this, new SceneControls.WindowRequestEvent(SceneControls.MenuId.QuestMenu, NorviVan.UI.MenuManager.OpenEventKind.Show));
            }
        }
    }

    public struct MainUiEnableEvent {
        public bool enable;
    }

    /// <summary>
    /// Needs an Interactor on the same object. Turning this component off also stops its Update,
    /// including the Pause check.
    /// </summary>
    public virtual void InputDisable() {
        this.enabled = false;
        ObserverEngine.SendEventG(this, new MainUiEnableEvent {
            enable = false
        });
        GetComponent<Interactor>().enabled = false;
    }

    /// <summary>
    /// firstTime is not used; enabling is the same every time.
    /// </summary>
    public void InputEnable(bool firstTime) {
        this.enabled = true;
        ObserverEngine.SendEventG(this, new MainUiEnableEvent {
            enable = true
        });
        GetComponent<Interactor>().enabled = true;
    }
}
