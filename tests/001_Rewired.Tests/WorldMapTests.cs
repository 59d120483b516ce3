using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

public class WorldMapTests
{
    readonly ITestOutputHelper output;
    public WorldMapTests(ITestOutputHelper o) { output = o; }

    // The world map as the host builds it, once its window is open.
    static MapWindow Navigation()
    {
        SceneManager.LoadScene("NavigationScene");
        Assert.True(EngineHost.RunUntil(() => NavigationSceneControls.instance != null && MenuManager.currentManager.getCurrentMenu() is MapWindow, 120));
        EngineHost.RunFrames(5);
        return NavigationSceneControls.instance.mapWindow;
    }

    // A mouse click on the island's icon, the pointer over the island as the map shows it.
    static void ClickIsland(MapWindow map, int id)
    {
        var icon = map.islands[id];
        EngineHost.MoveMouse(((RectTransform)icon.transform).anchoredPosition + map.mapDisplay.anchoredPosition);
        ExecuteEvents.Execute(icon, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
    }

    [Fact]
    public void SailToAnIslandAndVisitIt()
    {
        var session = TestScene.Session();
        var ship = session.getPlayerShip();
        ship.TotalRefill();
        var map = Navigation();
        var islands = session.currentMap.islands;
        int start = islands.FindIndex(i => i.mapPos == ship.mapPosition);
        // Docked at the capital: its card lists its buildings and the visit button is up.
        Assert.Equal(islands[start].name, map.islandInfoDisplay.islandNameText.text);
        Assert.Equal(islands[start].tiles.Count, map.islandInfoDisplay.entryContainer.Cast<Transform>().Count(t => t.gameObject.activeSelf));
        Assert.True(map.visitButton.gameObject.activeSelf);

        int target = Enumerable.Range(0, islands.Count).Where(i => i != start).OrderBy(i => Vector2.Distance(islands[i].mapPos, ship.mapPosition)).First();
        output.WriteLine("dist " + Vector2.Distance(islands[target].mapPos, ship.mapPosition) + " " + EngineHost.LastException);
        ClickIsland(map, target);
        Assert.True(EngineHost.RunUntil(() => map.islandInfoDisplay.islandNameText.text == islands[target].name && map.visitButton.gameObject.activeSelf, 2000));
        output.WriteLine("at " + ship.mapPosition + " fuel " + ship.currentFuel + " " + EngineHost.LastException);
        Assert.True(ship.currentFuel < ship.maxFuel);
        Assert.True(session.timer.WeekPercentageComplete() > 0f);
        EngineHost.Press("Submit");
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "MapScene", 200));
        Assert.Equal(target, session.islandId);
        Assert.True(islands[target].visited);
    }

    [Fact]
    public void AtTheCaravanOfficeSellAShipAndPlotARouteThatBuysAndStoresWhileTheShipSails()
    {
        var session = TestScene.Session();
        var islands = session.currentMap.islands;
        var ship = session.getPlayerShip();
        int home = islands.FindIndex(i => i.islandType == IslandMapStruct.IslandType.Forest);
        var post = (TradePostTileStruct)islands.Where(i => i.HasTile("ixnenex_tradepost")).OrderBy(i => Vector2.Distance(i.mapPos, islands[home].mapPos)).First().GetFirstTileWithType("ixnenex_tradepost");
        islands[home].ownership = IslandMapStruct.Ownership.ByPlayer;
        var storage = TestScene.Build<StorageTileStruct>(islands[home], "ixnenex_storage");
        var office = TestScene.Build<ShippingOfficeTileStruct>(islands[home], "ixnenex_caravan_office");
        office.AddShip(ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.TINY));
        office.AddShip(ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.TINY));
        ShipFleetMenu fleet = null;
        EngineHost.RegisterScene("CaravanOffice", () =>
        {
            var canvas = NavigationScene.Canvas();
            fleet = NavigationScene.Fleet(canvas.transform, canvas);
            var modal = Program.Node("ModalMenu", canvas.transform, typeof(UnityEngine.UI.Image)).AddComponent<ModalMenu>();
            modal.menu = Program.Rows(Program.Node("Dialog", modal.transform), null, modal.PressLeft, modal.PressRight);
            modal.message = modal.leftLabel = modal.rightLabel = TestScene.Text("Message", modal.transform);
            canvas.gameObject.SetActive(true);
        });
        SceneManager.LoadScene("CaravanOffice");
        EngineHost.RunFrames(2);
        fleet.Show(office);
        Assert.True(EngineHost.RunUntil(() => fleet.menu.interactable, 60));

        // The second ship is sold for 40 % of its price.
        int gold = session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
        var price = office.availableShipList[1].shipPrice;
        fleet.menuContainer.GetComponentsInChildren<ShipFleetMenuButton>()[1].sellButton.onClick.Invoke();
        EngineHost.RunFrames(30);
        ModalMenu.currentMenu.PressLeft();
        EngineHost.RunFrames(30);
        Assert.Equal(gold + Mathf.RoundToInt(price * 0.4f), session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
        Assert.Single(office.availableShipList);
        Assert.Single(fleet.menuContainer.GetComponentsInChildren<ShipFleetMenuButton>());

        // The route: buy a good the nearest trade post sells, then unload it at home, and repeat.
        var caravan = office.availableShipList[0];
        fleet.menuContainer.GetComponentInChildren<ShipFleetMenuButton>().plotRouteButton.onClick.Invoke();
        var map = fleet.map;
        var route = map.caravanMenu;
        Assert.True(EngineHost.RunUntil(() => route.gameObject.activeSelf && route.menu.interactable, 60));
        route.ChooseNextStop();
        ClickIsland(map, post.islandId);
        string good = post.tileItems.currentItems.First(i => i != null).key;
        while (!route.routeText.text.Contains(good))
            route.NextDetail();
        route.ChooseNextStop();
        ClickIsland(map, home);
        route.NextAction();
        route.NextAction();
        route.ToggleRepeat();
        output.WriteLine(route.routeText.text);
        var points = caravan.activeCaravanRoute.routePoints;
        Assert.Equal(new[] { ShipRoute.PointType.BUY, ShipRoute.PointType.UNLOAD }, points.Select(p => p.pointType));
        Assert.True(caravan.activeCaravanRoute.repeating);
        route.Close();
        Assert.True(EngineHost.RunUntil(() => MenuManager.currentManager.getCurrentMenu() == (MenuManager.Menu)fleet.menu, 120));

        // The caravan sails only while the player's ship does: here the clock is fast-forwarded.
        int stock = post.tileItems.CountAmount(good);
        gold = session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
        Profile.getInstance().settings.showWeeklySummary = false;
        ship.maxFuel = 100;
        ship.TotalRefill();
        Navigation().FFEnable();
        Assert.True(EngineHost.RunUntil(() => storage.inventory.CountAmount(good) > 0, 3000));
        int bought = storage.inventory.CountAmount(good);
        output.WriteLine("bought " + bought + " day " + session.timer.day + " " + EngineHost.LastException);
        Assert.Equal(stock - bought, post.tileItems.CountAmount(good));
        Assert.True(session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) < gold);
        Assert.True(session.caravanFuelConsumed > 0f);
    }
}
