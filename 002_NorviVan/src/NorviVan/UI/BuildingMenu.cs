/*
 * Lets the player pick a building to place, then hands it to the placement overlay. The tab list
 * filters the building list by category, and the list's selection decides whether the submit
 * button is usable. The filter and the button state are rebuilt when the tab changes and when the
 * menu opens, since money may have changed in between. Submitting closes this menu and activates
 * the overlay. A separate input closes it and asks for the teardown menu instead.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace NorviVan.UI {

public class BuildingMenu : MonoBehaviour, IMenuEventHandler, ISubmitHandler
{
    public BuildingSystem buildingSystem;
    public BuildingOverlay buildingOverlay;
    public DataItemContainer itemContainer;
    public DataItemContainer tabList;
    public Button submitButton;
    private NonfocusableMenu tabMenu;
    
    IMenu menu;
    public BuildingTabDescription[] tabs;

	Rewired.Player inputHandler;

    void Awake() {
        tabMenu = tabList.GetComponent<NonfocusableMenu>();
    }

    void Start()
    {
        menu = GetComponent<IMenu>();
        // The listeners are added before the tabs are filled and the first one is selected. So if
        // that first selection raises ItemChanged, the building list is already filtered by it.
        tabMenu.ItemChanged.AddListener(RefreshBuildings);
        itemContainer.SelectionTracker.lastSelectedChanged.AddListener(SelectionChanged);
        tabList.SetData(tabs);
        tabMenu.SelectIndex(0, true);
    }

	void OnEnable() {
		inputHandler = Rewired.ReInput.players.GetPlayer(0);
	}   

    void RefreshBuildings() {
        // Null when no tab is selected or the selected item has no BuildingTab. Then every
        // building passes the filter.
        var tab = tabMenu.CurrentSelection?.GetComponent<BuildingTab>()?.Tab;

        var items = new System.Collections.Generic.List<System.Object>();
        foreach (var building in buildingSystem.buildings.items)
        {
            if (tab == null || tab.category == building.category) {
                items.Add(building);
            }
        }
        
        itemContainer.SetData(items);
        // The filtered list replaces the selection, so the button state is recomputed against it.
        SelectionChanged();
    }

    public void OnMenuEvent(MenuEvent ev)
    {
        if (ev.type == MenuEvent.Type.Opened) {
            RefreshBuildings();
        }
    }

    public void OnSubmit() {
        // With nothing selected, this falls back to the first building in the system. The
        // affordability check below still applies to it.
        var building = (BuildingDescription)itemContainer.SelectedData;
        if (building == null) {
            building = buildingSystem.buildings.items[0];
        }

        if (building.cost > Profile.GetSession().money) return;

        // The menu is closed before the overlay activates, so the overlay opens on top of the menu
        // stack.
        menu.Close();
        buildingOverlay.Activate(building);
    }

    
    public void OnSubmit(BaseEventData eventData) {
        OnSubmit();
    }

    // Update is called once per frame
    void Update()
    {
        // Rewired actions 12 and 13 cycle the tabs, and 14 opens teardown.
        if (inputHandler.GetButtonDown(12)) {
            tabMenu.SelectNext();
        }
        if (inputHandler.GetButtonDown(13)) {
            tabMenu.SelectPrev();
        }
        if (inputHandler.GetButtonDown(14)) {
            DestroyBuildings();
        }
    }

    public void DestroyBuildings() {
        menu.Close();
        // Sends a Show request for the teardown menu.
        ObserverEngine.SendEventG<SceneControls.WindowRequestEvent>(this, new SceneControls.WindowRequestEvent(SceneControls.MenuId.TeardownMenu, MenuManager.OpenEventKind.Show));
    }

    void SelectionChanged() {
        var selected = (BuildingDescription)itemContainer.SelectedData;
        bool buildable = false;
        if (selected != null) {
            if (selected.cost <= Profile.GetSession().money) {
                buildable = true;
            }
        }

        // Updates only on a real change, so repeated calls don't restart the fade. An unaffordable
        // or empty selection fades the button image to fully transparent over 0.2 s.
        if (buildable != submitButton.interactable) {
            submitButton.interactable = buildable;
            submitButton.GetComponent<Image>().DOFade(buildable ? 1.0f : 0.0f, 0.2f);
        }
    }
}

}
