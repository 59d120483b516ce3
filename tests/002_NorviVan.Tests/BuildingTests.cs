/*
 * Exercises building in the host-built test scene: choosing a hut from the building menu and
 * placing it through the overlay, placing several while BuildMultiple is held, and tearing placed
 * buildings down. Each test starts a fresh scene with TestScene.Begin, sets money or upgrades on
 * the session, then drives input through EngineHost frames and checks scene objects, money and the
 * boat's input. Step moves the preview by one grid column per call. Every test ends by checking
 * that EngineHost recorded no exception while the frames ran.
 */
using System.Linq;
using NorviVan;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class BuildingTests
{
    /// <summary>
    /// The axis is set for one frame and zeroed for the next, so each call is one separate move
    /// instead of a held axis; in the tests one call shifts the preview by a 16 px column.
    /// </summary>
    static void Step(int direction)
    {
        EngineHost.SetAxis("Move_Horizontal", direction);
        EngineHost.RunFrame();
        EngineHost.SetAxis("Move_Horizontal", 0);
        EngineHost.RunFrame();
    }

    [Fact]
    public void ChosenBuildingIsPlacedOnTheGridAndPaidFor()
    {
        TestScene.Begin();
        TestScene.Upgrade(UPGRADE_IDS.BUILDING_ENABLED);
        // With 120 money, the hut's price of 50 leaves the 70 checked after placement.
        Profile.GetSession().money = 120;
        var g = TestScene.Game();
        EngineHost.RunFrames(2);
        EngineHost.Press("Build");
        EngineHost.RunFrames(2);

        // The first tab (water) lists the hut with its price.
        var menu = g.controls.buildingMenu;
        Assert.True(menu.gameObject.activeSelf);
        // The menu shows two tabs, and the first row of the first tab is the hut.
        Assert.Equal(2, menu.tabList.transform.childCount);
        var row = menu.itemContainer.transform.GetChild(0).gameObject;
        Assert.Equal("50", row.GetComponent<TextMeshProUGUI>().text);
        // The row is selected through the EventSystem before the submit button fires, so submit
        // acts on that row.
        EventSystem.current.SetSelectedGameObject(row);
        menu.submitButton.onClick.Invoke();
        EngineHost.RunFrame();
        Assert.False(menu.gameObject.activeSelf);

        // The preview snaps under the camera: the 40 px hut is centred on three 16 px columns.
        var overlay = menu.buildingOverlay;
        var preview = Object.FindObjectsOfType<SpriteRenderer>().Single(r => r.name.StartsWith("Preview"));
        Assert.Equal(8f, preview.transform.position.x);
        overlay.Confirm();
        EngineHost.RunFrames(20);
        // Filtering on dynamic picks out the building placed during play rather than any building
        // the scene already holds.
        var built = Object.FindObjectsOfType<Building>().Single(b => b.dynamic);
        Assert.Equal(new Vector3(8, -60, 0), built.transform.position);
        Assert.True(built.dynamic);
        Assert.Equal("hut", built.GetState().buildingId);
        Assert.Equal(70, Profile.GetSession().money);
        Assert.Equal("70", g.mainUI.moneyIndicator.text.text);
        Assert.False(overlay.gameObject.activeSelf);
        Assert.False(preview.gameObject.activeSelf);
        // Once the overlay and the preview close, the boat's own input is enabled again.
        Assert.True(g.boat.GetComponent<BoatPlayerInput>().enabled);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void HoldingBuildMultiplePlacesUntilRoomOrMoneyRunsOut()
    {
        // No BUILDING_ENABLED upgrade here: the overlay is activated directly with the first
        // building, bypassing the menu.
        TestScene.Begin();
        Profile.GetSession().money = 120;
        var g = TestScene.Game();
        EngineHost.RunFrames(2);
        var overlay = g.controls.buildingMenu.buildingOverlay;
        overlay.Activate(overlay.buildingSystem.buildings.items[0]);
        EngineHost.RunFrames(2);
        // Holding BuildMultiple before confirming keeps the overlay open after a placement, which
        // the last checks confirm.
        EngineHost.Hold("BuildMultiple");
        overlay.Confirm();
        EngineHost.RunFrame();
        var preview = Object.FindObjectsOfType<SpriteRenderer>().Single(r => r.name.StartsWith("Preview"));

        // The spot is now taken: the preview turns red and nothing is built or paid.
        Assert.Equal(Color.red, preview.color);
        Assert.False(overlay.confirmButton.interactable);
        // Confirming on the taken spot does nothing: money stays at 70, only the first hut paid
        // for.
        overlay.Confirm();
        Assert.Equal(70, Profile.GetSession().money);

        // Three steps left, one column clear of the first hut (right of it the dock keeps the water free).
        Step(-1);
        Step(-1);
        Step(-1);
        // Three steps of 16 px from x 8: 8 − 3×16 = −40.
        Assert.Equal(-40f, preview.transform.position.x);
        Assert.True(overlay.confirmButton.interactable);
        overlay.Confirm();
        // Three more steps put the second hut another 48 px left, at x −88.
        Step(-1);
        Step(-1);
        Step(-1);
        overlay.Confirm();
        EngineHost.RunFrames(40);
        // Two huts at 50 each: 120 − 2×50 = 20.
        Assert.Equal(2, Object.FindObjectsOfType<Building>().Count(b => b.dynamic));
        Assert.Equal(20, Profile.GetSession().money);
        Assert.True(overlay.gameObject.activeSelf);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void TeardownPicksAnOnScreenBuildingAndRemovesIt()
    {
        TestScene.Begin();
        TestScene.Upgrade(UPGRADE_IDS.BUILDING_ENABLED);
        var g = TestScene.Game();
        var system = g.controls.buildingMenu.buildingSystem;
        var hut = system.buildings.items[0];
        // Three huts at x −100, 0 and 100, so a move left from the right one reaches the middle
        // one first.
        var left = system.SpawnBuilding(hut, new Vector3(-100, 0, 0));
        var middle = system.SpawnBuilding(hut, new Vector3(0, 0, 0));
        var right = system.SpawnBuilding(hut, new Vector3(100, 0, 0));
        EngineHost.RunFrames(2);
        EngineHost.Press("DestroyBuilding");
        EngineHost.RunFrame();

        // The last building found on screen is marked; a move to the left marks the nearest one
        // that way.
        var teardown = g.controls.teardownMenu;
        Assert.True(teardown.gameObject.activeSelf);
        var preview = Object.FindObjectsOfType<SpriteRenderer>().Single(r => r.name.StartsWith("Preview"));
        Assert.Equal(right.transform.position, preview.transform.position);
        Assert.Equal(Color.red, preview.color);
        teardown.OnMove(new AxisEventData(EventSystem.current) { moveVector = Vector2.left });
        Assert.Equal(middle.transform.position, preview.transform.position);
        teardown.Confirm();
        EngineHost.RunFrame();
        // Unity's bool conversion of an object is false once it is destroyed, so this checks that
        // the middle hut is gone.
        Assert.False(middle);
        Assert.False(teardown.gameObject.activeSelf);

        // Opened from the building menu, a click marks the building under the pointer.
        g.controls.buildingMenu.GetComponent<SimpleMenu>().Open();
        EngineHost.RunFrames(2);
        // This opens the teardown menu from the building menu rather than through the
        // DestroyBuilding action.
        g.controls.buildingMenu.DestroyBuildings();
        EngineHost.RunFrame();
        // A point 15 world units above the left hut's position, turned into screen coordinates by
        // the main camera.
        var click = Camera.main.WorldToScreenPoint(left.transform.position + new Vector3(0, 15, 0));
        teardown.OnPointerClick(new PointerEventData(EventSystem.current) { position = click });
        teardown.Confirm();
        EngineHost.RunFrame();
        Assert.False(left);
        // The right hut was marked first but never confirmed, so it survives both teardowns.
        Assert.True(right);
        Assert.True(g.boat.GetComponent<BoatPlayerInput>().enabled);
        Assert.Null(EngineHost.LastException);
    }
}
