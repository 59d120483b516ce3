/*
 * Drives the world-map navigation scene through the test host to check sailing and visiting,
 * island cards, caravan fleets and routes, sea events, the octopus ambush, running out of fuel,
 * fast-forward and quick navigation. Each test starts a fresh session with TestScene.Session,
 * opens the navigation scene, then feeds input or invokes UI handlers and advances frames with
 * EngineHost, usually through RunUntil with a frame limit that the assert turns into a failure.
 * ClickIsland, Meet, Ambush and Talk are the shared steps: a synthesized island click, teleporting
 * the ship until an event of a kind is nearby, triggering the octopus, and reading its dialog.
 * Random.InitState seeds fix which events appear, so tests that hunt for a crate or storm rely on
 * them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

public class WorldMapTests
{
    // A mouse click on the island's icon, the pointer over the island as the map shows it.
    static void ClickIsland(MapWindow map, int id)
    {
        var icon = map.islands[id];
        // The icon's anchored position is relative to the map display, so the display's own offset
        // is added to get where the icon is drawn; an icon at (100, 50) on a display shifted to
        // (-40, 0) puts the mouse at (60, 50).
        EngineHost.MoveMouse(((RectTransform)icon.transform).anchoredPosition + map.mapDisplay.anchoredPosition);
        // The click goes straight to the icon's pointer-click handlers with no raycast, so the
        // moved mouse only matters to code that reads the pointer position.
        ExecuteEvents.Execute(icon, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
    }

    [Fact]
    public void SailToAnIslandAndVisitIt()
    {
        var session = TestScene.Session();
        var ship = session.getPlayerShip();
        ship.TotalRefill();
        var map = TestScene.Navigation().mapWindow;
        var islands = session.currentMap.islands;
        // Exact vector equality finds the island the ship lies at; if none matched, FindIndex
        // would give -1 and the next line would throw.
        int start = islands.FindIndex(i => i.mapPos == ship.mapPosition);
        // Docked at the capital: its card lists its buildings and the visit button is up.
        Assert.Equal(islands[start].name, map.islandInfoDisplay.islandNameText.text);
        // Inactive children of the card are left out of the count, so the check is one visible
        // entry per tile.
        Assert.Equal(islands[start].tiles.Count, map.islandInfoDisplay.entryContainer.Cast<Transform>().Count(t => t.gameObject.activeSelf));
        Assert.True(map.visitButton.gameObject.activeSelf);
        // An island of the player's lists the upgrade costs of its buildings too.
        islands[start].ownership = IslandMapStruct.Ownership.ByPlayer;
        TestScene.Build<StorageTileStruct>(islands[start], "ixnenex_storage");
        // The card is drawn again after the ownership change and the new storage, so it reflects
        // both.
        map.DisplayIslandInfo(start, true);
        int upgradable = islands[start].tiles.Count(t => BuildingRequirements.POSSIBLE_BUILDINGS.ContainsKey(t.buildingType)
            && t.buildingLevel < BuildingRequirements.POSSIBLE_BUILDINGS[t.buildingType].maxLevel);
        // Without this, a card with no cost displays and no upgradable tiles would pass the
        // equality below.
        Assert.NotEqual(0, upgradable);
        Assert.Equal(upgradable, map.islandInfoDisplay.GetComponentsInChildren<ResourceCostDisplays>().Length);

        // The nearest other island keeps the voyage within the 2000-frame limit of the wait below.
        int target = Enumerable.Range(0, islands.Count).Where(i => i != start).OrderBy(i => Vector2.Distance(islands[i].mapPos, ship.mapPosition)).First();
        ClickIsland(map, target);
        Assert.True(EngineHost.RunUntil(() => map.islandInfoDisplay.islandNameText.text == islands[target].name && map.visitButton.gameObject.activeSelf, 2000));
        // Spent fuel and an advanced week show the ship sailed there rather than being placed.
        Assert.True(ship.currentFuel < ship.maxFuel);
        Assert.True(session.timer.WeekPercentageComplete() > 0f);
        // Submit on arrival uses the visit button that the wait above required to be shown.
        EngineHost.Press("Submit");
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "MapScene", 200));
        Assert.Equal(target, session.islandId);
        Assert.True(islands[target].visited);
    }

    [Fact]
    public void AClickOnTheBackdropOfTheOpenShipInfoClosesItButNotWhileItSlidesInOrOnItsContent()
    {
        TestScene.Session();
        var info = TestScene.Navigation().shipInfoMenu;
        // Both inputs go in one call, so the backdrop click lands while the panel is still sliding
        // in and must not close it.
        TestScene.Input("R1Special", "mouse ShipInfo");
        TestScene.Until(() => info.menu.interactable);
        // A click on the panel's content, not its backdrop, leaves it open.
        TestScene.Input("mouse Stats");
        Assert.True(info.isOpen);
        TestScene.Input("mouse ShipInfo");
        Assert.False(info.isOpen);
        // The panel deactivates some frames after isOpen turns false.
        TestScene.Until(() => !info.gameObject.activeSelf);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void AtTheCaravanOfficeSellAShipAndPlotARouteThatBuysAndStoresWhileTheShipSails()
    {
        var session = TestScene.Session();
        var islands = session.currentMap.islands;
        var ship = session.getPlayerShip();
        // Home is the first forest island; the trade post used is the one nearest to it.
        int home = islands.FindIndex(i => i.islandType == IslandMapStruct.IslandType.Forest);
        var post = (TradePostTileStruct)islands.Where(i => i.HasTile("ixnenex_tradepost")).OrderBy(i => Vector2.Distance(i.mapPos, islands[home].mapPos)).First().GetFirstTileWithType("ixnenex_tradepost");
        islands[home].ownership = IslandMapStruct.Ownership.ByPlayer;
        var storage = TestScene.Build<StorageTileStruct>(islands[home], "ixnenex_storage");
        var office = TestScene.Build<ShippingOfficeTileStruct>(islands[home], "ixnenex_caravan_office");
        office.AddShip(ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.TINY));
        // Two ships, so one can be sold and one is left to plot a route for.
        office.AddShip(ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.TINY));
        // The player walks up to the office on the island and asks for the fleet.
        var fleet = TestScene.Visit(islands[home]).shipFleetMenu;
        TestScene.Open("ixnenex_caravan_office");
        TestScene.Choose("navigate_caravans");
        Assert.True(EngineHost.RunUntil(() => fleet.menu.interactable, 60));
        Assert.Null(EngineHost.LastException);

        // The second ship is sold for 40 % of its price.
        int gold = TestScene.Gold();
        var price = office.availableShipList[1].shipPrice;
        // The second button matches the second ship in availableShipList, whose price was read
        // above.
        fleet.menuContainer.GetComponentsInChildren<ShipFleetMenuButton>()[1].sellButton.onClick.Invoke();
        EngineHost.RunFrames(30);
        ModalMenu.currentMenu.PressLeft();
        EngineHost.RunFrames(30);
        // The sale pays 40 % rounded to whole gold; a ship priced 1000 adds 400.
        Assert.Equal(gold + Mathf.RoundToInt(price * 0.4f), TestScene.Gold());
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
        // The first non-empty stack in the post's stock picks a good it surely holds.
        string good = post.tileItems.currentItems.First(i => i != null).key;
        // NextDetail steps through the stop's goods until the route text names the chosen one,
        // giving up after five steps.
        for (int i = 0; i < 5 && !route.routeText.text.Contains(good); i++)
            route.NextDetail();
        route.ChooseNextStop();
        ClickIsland(map, home);
        // Two NextAction steps bring the home stop's action to UNLOAD, which the assert below
        // checks.
        route.NextAction();
        route.NextAction();
        route.ToggleRepeat();
        var points = caravan.activeCaravanRoute.routePoints;
        Assert.Equal(new[] { ShipRoute.PointType.BUY, ShipRoute.PointType.UNLOAD }, points.Select(p => p.pointType).ToArray());
        Assert.True(caravan.activeCaravanRoute.repeating);
        route.Close();
        // Closing the route editor hands control back to the fleet menu.
        Assert.True(EngineHost.RunUntil(() => MenuManager.currentManager.getCurrentMenu() == (MenuManager.Menu)fleet.menu, 120));

        // The caravan sails only while the player's ship does: here the clock is fast-forwarded.
        // It buys the listed amount, however much more the post holds.
        post.tileItems.Add(good, 40, ResourceLoader.GetMaxStackSize(good));
        // Extra money keeps the purchase from being limited by gold.
        session.resources.ChangeMoneyBy(2000);
        int stock = post.tileItems.CountAmount(good);
        post.refreshDay = -1; // no restock meanwhile
        gold = TestScene.Gold();
        Profile.getInstance().settings.showWeeklySummary = false;
        // A large tank lets the player's ship keep sailing, and so the caravan keep moving,
        // through the long fast-forward.
        ship.maxFuel = 100;
        ship.TotalRefill();
        TestScene.Navigation().mapWindow.FFEnable();
        Assert.True(EngineHost.RunUntil(() => storage.inventory.CountAmount(good) > 0, 3000));
        int bought = storage.inventory.CountAmount(good);
        // The stored amount equals what the route's BUY point lists.
        Assert.Equal(((ShipRoute.TradeRoutePoint)points[0]).resourcesInvolved.CountAmount(good), bought);
        Assert.Equal(stock - bought, post.tileItems.CountAmount(good));
        Assert.True(TestScene.Gold() < gold);
        Assert.True(session.caravanFuelConsumed > 0f);
    }

    // Sails the ship (by teleporting it about the map) until an event of this kind is around, then
    // right next to it.
    static T Meet<T>(MapWindow map, System.Func<T, bool> kind) where T : MapRandomEvent
    {
        T found = null;
        // Two spots far apart: alternating between them moves the ship so new events can appear
        // around it.
        var spots = new[] { new Vector2(300, 300), new Vector2(900, 900) };
        // Up to 20 tries of 100 frames each; if nothing turns up, found stays null and the parking
        // line below throws, failing the test.
        for (int i = 0; found == null && i < 20; i++)
        {
            map.shipImage.rectTransform.anchoredPosition = spots[i % 2];
            EngineHost.RunFrames(100);
            // Finished events are skipped, so one already used up is never returned.
            found = map.eventFactory.GetComponentsInChildren<T>().FirstOrDefault(e => !e.finished && kind(e));
        }
        // The ship is parked 20 units right of the event's icon, close enough for the map to offer
        // the interaction after two frames.
        map.shipImage.rectTransform.anchoredPosition = ((RectTransform)found.transform).anchoredPosition + new Vector2(20, 0);
        EngineHost.RunFrames(2);
        return found;
    }

    [Fact]
    public void HoldingTheButtonAtACrateLoadsItsGoodsIntoTheHold()
    {
        // The seed fixes the spawned events so that a wood crate is among them.
        Random.InitState(3);
        var session = TestScene.Session();
        session.getPlayerShip().TotalRefill();
        var map = TestScene.Navigation().mapWindow;
        var crate = Meet<ResourceGatherEvent>(map, e => e.res_key == "res_wood");
        int charge = crate.charge;
        var button = map.eventInteractButton.GetComponent<EventInteractionButton>();
        Assert.True(button.gameObject.activeSelf);
        // The mouse held on the button, as a line of the host's input holds it.
        Program.Press("mouse eventInteractButton");
        // The limit allows 60 frames per unit of charge.
        Assert.True(EngineHost.RunUntil(() => crate.finished, 60 * charge));
        Program.LetGo();
        // Each unit of the crate's charge ends up as one wood in the hold.
        Assert.Equal(charge, session.getPlayerShip().mainShipContainer.CountAmount("res_wood"));
        Assert.False(button.gameObject.activeSelf);
        EngineHost.RunFrames(2);
        Assert.False(crate.gameObject.activeSelf);
    }

    [Fact]
    public void AStormSlowsTheShipAndChargesTheCatcherWhichWearsAndScrapRepairsIt()
    {
        // The seed fixes the events so that a storm, a scrap crate and a wind are met in turn.
        Random.InitState(5);
        var session = TestScene.Session();
        var ship = session.getPlayerShip();
        ship.TotalRefill();
        ship.InstallAddon(0, ShipData.SHIP_ADDON.LIGHTNING_CATCHER);
        var map = TestScene.Navigation().mapWindow;
        var storm = Meet<StormEvent>(map, e => true);
        // Inside the storm the ship moves at a quarter of its speed.
        Assert.Equal(0.25f, map.speedFactor);
        var button = map.eventInteractButton.GetComponent<EventInteractionButton>();
        int batteries = ship.mainShipContainer.CountAmount("res_battery");
        button.OnBtnDown();
        EngineHost.RunFrames(40);
        Assert.Equal(batteries + 1, ship.mainShipContainer.CountAmount("res_battery"));
        // The catcher starts at full durability 1, so one charged battery leaves it one wear step
        // lower.
        Assert.Equal(1f - storm.module_wearoff_per_piece, ship.addonSlots[0].durability, 4);
        // Sailing off before the storm is spent gives the speed back.
        map.shipImage.rectTransform.anchoredPosition += new Vector2(0, 120);
        EngineHost.RunFrames(2);
        Assert.Equal(1f, map.speedFactor);
        Assert.False(button.gameObject.activeSelf);

        var scrap = Meet<ResourceGatherEvent>(map, e => e.res_key == "res_scrap");
        button.OnBtnDown();
        EngineHost.RunFrames(40);
        // One piece of scrap repairs it by 1 / its repair cost, and none goes into the hold.
        float repair = 1f / ShipData.MODULE_PURCHASE_REQUIREMENTS[ShipData.SHIP_ADDON.LIGHTNING_CATCHER].scrapRepairCost;
        Assert.Equal(1f - storm.module_wearoff_per_piece + repair, ship.addonSlots[0].durability, 4);
        Assert.Equal(0, ship.mainShipContainer.CountAmount("res_scrap"));

        var wind = Meet<WindEvent>(map, e => true);
        // A wind gives a speed bonus within its own bounds and starts the timer that limits the
        // bonus.
        Assert.InRange(map.bonusShipSpeedIncreasePercentage, wind.minBoost, wind.maxBoost);
        Assert.True(map.shipIcreasePercentageTime > 0f);
    }

    // Sails until the octopus, due in a moment, ambushes the ship and its scene opens.
    static EventScene Ambush(GameSession session)
    {
        session.getPlayerShip().TotalRefill();
        // An encounter value of 0.2 makes the octopus due almost at once, and holding the axis
        // right keeps the ship sailing until the event scene loads; the axis is released
        // afterwards so later steps do not keep steering.
        session.nextOctoEncounter = 0.2f;
        TestScene.Navigation();
        EngineHost.SetAxis("Horizontal", 1f);
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "EventScene", 400));
        EngineHost.SetAxis("Horizontal", 0f);
        return Object.FindObjectOfType<EventScene>();
    }

    // Reads the octopus's line to its end, then closes it with Submit.
    static void Talk(EventScene scene)
    {
        // The close button appears once the line is fully shown; the 30-frame pause before Submit
        // lets the scene accept it.
        Assert.True(EngineHost.RunUntil(() => scene.tutorialIntroMenu.closeButton.activeInHierarchy, 1200));
        EngineHost.RunFrames(30);
        EngineHost.Press("Submit");
        Assert.True(EngineHost.RunUntil(() => !scene.tutorialIntroMenu.closeButton.activeInHierarchy, 60));
    }

    [Fact]
    public void TheOctopusAmbushLeadsToAFightWonForGoldAndBackToTheMap()
    {
        var session = TestScene.Session();
        int gold = TestScene.Gold();
        var scene = Ambush(session);
        // First meeting: two lines of dialog, then the fight.
        Talk(scene);
        Talk(scene);
        Assert.True(EngineHost.RunUntil(() => scene.octoBattle.battlePanel.activeSelf, 300));
        // Submit every 120 frames keeps attacking until the battle panel hides at the fight's end.
        while (scene.octoBattle.battlePanel.activeSelf)
        {
            EngineHost.Press("Submit");
            EngineHost.RunFrames(120);
        }
        Talk(scene);
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "NavigationScene", 600));
        // Winning the first meeting pays 500 gold, sets the OE flag and turns off further
        // encounters with -1.
        Assert.Equal(gold + 500, TestScene.Gold());
        Assert.True(session.hasFlag("OE"));
        Assert.Equal(-1f, session.nextOctoEncounter);
    }

    [Fact]
    public void LosingToTheOctopusOnALaterMeetingCostsATenthOfTheGold()
    {
        var session = TestScene.Session();
        // With the OE flag the meeting counts as a later one, so only one dialog line precedes the
        // fight.
        session.flagList.Add("OE");
        session.resources.ChangeMoneyBy(855);
        var scene = Ambush(session);
        // Setting both damage bounds to 100 makes the octopus's hit fixed, so one exchange loses
        // the fight.
        scene.octoBattle.octopusMinDamage = scene.octoBattle.octopusMaxDamage = 100;
        Talk(scene);
        Assert.True(EngineHost.RunUntil(() => scene.octoBattle.battlePanel.activeSelf, 300));
        scene.octoBattle.attackButton.onClick.Invoke();
        // The attack button locks after a single use until the octopus has answered.
        Assert.False(scene.octoBattle.attackButton.interactable);
        Talk(scene);
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "NavigationScene", 600));
        // The session's gold plus 855 comes to 1005 here; a tenth of it, 100.5, comes off as 100.
        Assert.Equal(1005 - 100, TestScene.Gold());
    }

    [Fact]
    public void RunningDryBurnsStoredBatteriesThenOffersAPaidTowIntoTheNearestVisitedDepotEvenIntoDebt()
    {
        var session = TestScene.Session();
        var ship = session.getPlayerShip();
        var islands = session.currentMap.islands;
        var depots = islands.Where(i => i.HasTile("ixnenex_fueldepot")).ToList();
        depots.ForEach(i => i.visited = true);
        // A tank all but empty makes the next sailing frames draw on the hold's batteries.
        ship.currentFuel = 0.01f;
        int batteries = ship.mainShipContainer.CountAmount("res_battery");
        var map = TestScene.Navigation().mapWindow;
        EngineHost.SetAxis("Horizontal", 1f);
        EngineHost.RunFrames(10);
        // Two batteries are burned, lifting the fuel above 1.9.
        Assert.Equal(batteries - 2, ship.mainShipContainer.CountAmount("res_battery"));
        Assert.True(ship.currentFuel > 1.9f);

        // With the batteries gone and the tank empty again, the map offers a tow instead.
        ship.mainShipContainer.RemoveItem("res_battery", batteries);
        ship.currentFuel = 0.01f;
        EngineHost.RunFrames(10);
        EngineHost.SetAxis("Horizontal", 0f);
        Assert.True(map.towButton.gameObject.activeSelf);
        var depot = depots.OrderBy(i => Vector2.Distance(i.mapPos, ship.mapPosition)).First();
        // The fee (10 plus a tenth of the gold) leaves the player with 5 gold in debt: the game
        // is lost, unless the bank bails the player out, as here with 500 gold.
        session.resources.ChangeMoneyBy(5 - 150);
        EngineHost.Press("XSpecial");
        EngineHost.RunFrames(2);
        Assert.Equal(-5 + 500, TestScene.Gold());
        EngineHost.RunFrames(30);
        // Leaving the defeat menu goes on with the tow, which lands in the island scene.
        Object.FindObjectOfType<DefeatMenu>().BackToMenu();
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "MapScene", 3000));
        // The tow lands at the visited depot nearest to where the ship stopped, with an empty
        // tank.
        Assert.Equal(depot.islandId, session.islandId);
        Assert.Equal(0f, ship.currentFuel);
    }

    [Fact]
    public void FastForwardBurnsFourfoldFuelUnlessFreeAndTheSeenMapIsSavedWithTheSession()
    {
        var session = TestScene.Session();
        var ship = session.getPlayerShip();
        ship.TotalRefill();
        var map = TestScene.Navigation().mapWindow;
        float perSecond = ship.getFuelConsumptionPerSecond(Profile.getInstance());
        float week = session.timer.WeekPercentageComplete();
        map.FFEnable();
        EngineHost.RunFrames(60);
        // The asserted fuel shows 60 frames of fast-forward burning four seconds' worth at the
        // normal rate.
        Assert.Equal(ship.maxFuel - 4 * perSecond, ship.currentFuel, 2);
        session.sessionSettings.freeFF = true;
        EngineHost.RunFrames(60);
        map.FFDisable();
        // With freeFF set, the second 60 frames leave the fuel where it was.
        Assert.Equal(ship.maxFuel - 4 * perSecond, ship.currentFuel, 2);
        // Both stretches, 120 frames in all, move the game clock 8 seconds, four times the two
        // seconds of frames.
        Assert.Equal(8f, (session.timer.WeekPercentageComplete() - week) * InGameTimer.DAYS_IN_A_WEEK * InGameTimer.SECONDS_IN_A_DAY, 1);

        // The fog lifted around the ship, not in the far corner, and stays so in the saved game.
        int x = (int)(ship.mapPosition.x / 198), y = (int)(ship.mapPosition.y / 198);
        var seen = session.currentMap.revealMap;
        Assert.True(seen.IsRevealed(x, y));
        Assert.False(seen.IsRevealed(x < 3 ? 5 : 0, y < 3 ? 5 : 0));
        Profile.getInstance().Save(true);
        var loaded = TestScene.Reload().sessions[0].currentMap.revealMap;
        // All 36 cells of a 6 by 6 grid must match between the live map and the reloaded one.
        for (int i = 0; i < 6; i++)
            for (int j = 0; j < 6; j++)
                Assert.Equal(seen.IsRevealed(i, j), loaded.IsRevealed(i, j));
    }

    [Fact]
    public void ACaravanSellsOncePerDayUntilItsGoodsAreGoneThenWaitsForItsWeekday()
    {
        var session = TestScene.Session(true);
        var islands = session.currentMap.islands;
        var home = TestScene.OwnForest(session);
        var office = TestScene.Build<ShippingOfficeTileStruct>(home, "ixnenex_caravan_office");
        var post = (TradePostTileStruct)islands.First(i => i.HasTile("ixnenex_tradepost")).GetFirstTileWithType("ixnenex_tradepost");
        var caravan = ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.TINY);
        office.AddShip(caravan);
        // The caravan starts at the post, so its first SELL point can act at once.
        caravan.mapPosition = islands[post.islandId].mapPos;
        string good = post.tradeableItems[0].key;
        // Ten units aboard, and ten listed for sale at the SELL point.
        caravan.mainShipContainer.Add(good, 10, 20);
        var goods = new ResourceContainer(1);
        goods.Add(good, 10, 20);
        caravan.activeCaravanRoute = new ShipRoute();
        caravan.activeCaravanRoute.routePoints.Add(new ShipRoute.TradeRoutePoint(post.islandId, ShipRoute.PointType.SELL, goods));
        caravan.activeCaravanRoute.routePoints.Add(new ShipRoute.WaitPoint(post.islandId, 3));
        caravan.activeCaravanRoute.routePoints.Add(new ShipRoute.RoutePoint(home.islandId, ShipRoute.PointType.UNLOAD));
        int price = post.getPrice(good);
        // The post holds money for exactly four units.
        post.moneyleft = 4 * price;
        int gold = TestScene.Gold();
        var map = TestScene.Navigation().mapWindow;

        // The post can pay for four: the caravan stays, and sells no more that day however
        // rich the post gets.
        map.AdvanceMoveTime(0.1f);
        Assert.Equal(6, caravan.mainShipContainer.CountAmount(good));
        // Earnings are four prices less the post's tax ratio, rounded; at price 20 and a ratio of
        // 0.2 that is 64.
        int earned = Mathf.RoundToInt(4 * price * (1 - post.getTaxRatio(session)));
        Assert.Equal(gold + earned, TestScene.Gold());
        post.moneyleft = 100 * price;
        map.AdvanceMoveTime(0.1f);
        Assert.Equal(6, caravan.mainShipContainer.CountAmount(good));
        // The route stays on the SELL point, since goods are left and no more sales happen that
        // day.
        Assert.Equal(0, caravan.activeCaravanRoute.currentPointTarget);

        // Next day the rest goes, then the caravan waits at the post for the week's fourth day.
        session.timer.AdvanceByDay();
        session.timer.Advance(0.1f);
        map.AdvanceMoveTime(0.1f);
        // On the next day the remaining six are sold and the route moves on to the wait point.
        Assert.Equal(0, caravan.mainShipContainer.CountAmount(good));
        Assert.Equal(1, caravan.activeCaravanRoute.currentPointTarget);
        // The wait point holds the caravan until the timer's day reaches 3, the week's fourth day
        // counted from 0.
        while (session.timer.day != 3)
        {
            map.AdvanceMoveTime(0.5f);
            Assert.Equal(1, caravan.activeCaravanRoute.currentPointTarget);
        }
        map.AdvanceMoveTime(0.1f);
        // Once the wait is over, the route targets the unload stop at home.
        Assert.Equal(2, caravan.activeCaravanRoute.currentPointTarget);
    }

    [Fact]
    public void QuickNavigationListsVisitedIslandsNearestFirstAndSetsSailForOne()
    {
        var session = TestScene.Session();
        var ship = session.getPlayerShip();
        ship.TotalRefill();
        var byDistance = session.currentMap.islands.OrderBy(i => Vector2.Distance(i.mapPos, ship.mapPosition)).ToList();
        // The nearest island at index 0 is the one the ship starts at, so index 1 is the nearest
        // other island, marked visited to appear in the list.
        var target = byDistance[1];
        target.visited = true;
        var map = TestScene.Navigation().mapWindow;
        EngineHost.Press("XSpecial");
        Assert.True(EngineHost.RunUntil(() => map.mapNavMenu.menu.interactable, 60));
        var entries = map.mapNavMenu.targetParent.GetComponentsInChildren<MultirowMenuButton>();
        // Entries are the visited islands, nearest first, followed by a cancel entry.
        Assert.Equal(byDistance.Where(i => i.visited).Select(i => i.name).Concat(new[] { "cancel_interaction" }).ToArray(),
            entries.Select(e => e.GetComponentInChildren<TMPro.TextMeshProUGUI>().text).ToArray());
        // The clicked entry's index is the target's position among visited islands, matching the
        // list's order.
        ExecuteEvents.Execute(entries[byDistance.Where(i => i.visited).ToList().IndexOf(target)].gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        Assert.True(EngineHost.RunUntil(() => map.islandInfoDisplay.islandNameText.text == target.name && map.visitButton.gameObject.activeSelf, 2000));
        // The quick navigation button is shown again once the voyage has ended.
        Assert.True(map.quickNavButton.activeSelf);

        // The ship's info panel lists its modules.
        ship.InstallAddon(0, ShipData.SHIP_ADDON.SAILS);
        EngineHost.Press("R1Special");
        EngineHost.RunFrames(2);
        Assert.True(NavigationSceneControls.instance.shipInfoMenu.isOpen);
        Assert.Contains(ShipData.MODULE_PURCHASE_REQUIREMENTS[ShipData.SHIP_ADDON.SAILS].name, NavigationSceneControls.instance.shipInfoMenu.modulesText.text);
    }
}
