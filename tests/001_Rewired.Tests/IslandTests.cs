/*
 * Plays the island scene through its buildings: layout and docking, the building menu, buying
 * islands and buildings, gathering, the market stall and trade post, fuel, houses, inns and the
 * lighthouse, the mansion and its designer, and failed builds. Each test changes the session's
 * state directly, visits an island, then opens building menus by key and chooses options by
 * caption. It then asserts on the session, the ship's hold and the rendered objects. Frames are
 * run through EngineHost until animations or walks finish, with a frame limit on each wait. Every
 * test ends by checking that no exception was logged.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class IslandTests
{
    static IslandMapStruct First(GameSession s, IslandMapStruct.IslandType type)
    {
        // LINQ First throws if the map has no island of that type.
        return s.currentMap.islands.First(i => i.islandType == type);
    }

    [Fact]
    public void VisitingAnIslandLaysOutItsBuildingsWithBridgesAndFliesTheShipInToTheFirst()
    {
        var session = TestScene.Session();
        // At least four buildings, so the spacing loop checks several gaps.
        var island = session.currentMap.islands.First(i => i.tiles.Count >= 4);
        // Undocked, so the visit plays the ship's flight in.
        session.getPlayerShip().docked = false;
        var scene = TestScene.Visit(island);

        var strip = scene.islandRenderer.islandList;
        // The rendered strip keeps the order of island.tiles.
        Assert.Equal(island.tiles, strip.Select(b => b.GetComponentInChildren<BuildingInteractionIcon>().islandTile));
        // 96 wide buildings overlapping by 2, each joined to the next by a 32 wide bridge.
        for (int i = 1; i < strip.Count; i++)
            Assert.Equal(124f, strip[i].transform.position.x - strip[i - 1].transform.position.x, 3);
        // 46 is half the 96 width less the 2 of overlap.
        Assert.Equal(strip.Last().transform.position.x + 46, scene.islandRenderer.rightBorder, 3);

        Assert.True(EngineHost.RunUntil(() => session.getPlayerShip().docked, 600));
        // Docked with three quarters of its half width left of the first building's edge.
        Assert.Equal(strip[0].transform.position.x - 48 - 24, scene.dockingShip.transform.position.x, 3);

        // Crew walk from the ship through every building's path to the last one.
        var path = scene.islandRenderer.waypointConnector.GetPathTo(scene.dockingShip.gameObject, strip.Last(), false);
        // One waypoint for the ship plus two for each building; with four buildings that is 9.
        Assert.Equal(1 + 2 * strip.Count, path.Count);
        GameObject arrived = null;
        // The last argument is the arrival callback; it stores the walker so the wait below can
        // end.
        var walker = scene.crewRenderer.CreateHuman(path, path[0].transform.position, null, w => arrived = w);
        Assert.True(EngineHost.RunUntil(() => arrived != null, 1200));
        // Arrival is judged to within 2 units of the path's last waypoint.
        Assert.InRange(walker.transform.position.x - path.Last().transform.position.x, -2f, 2f);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void TheBuildingMenuStaffsCompletesQuestsUpgradesNavigatesAndDemolishes()
    {
        var session = TestScene.Session();
        var island = TestScene.OwnForest(session);
        TestScene.Build<StorageTileStruct>(island, "ixnenex_storage");
        var hut = TestScene.Build<LumberjackTileStruct>(island, "ixnenex_lumberjack");
        // Emptied so that only the staffing options appear first.
        hut.peopleAssigned = 0;
        var quest = QuestGenerator.GenerateFetchQuest(session.currentMap.capitalIsland.islandId, 0, island.islandId, hut.tileId,
            QuestGenerator.COMPLEXITY.BASIC, new[] { new ResourceContainer.StoredItem("res_stone", 3) });
        session.AddQuest(quest);
        var ship = session.getPlayerShip();
        ship.crew = ship.maxCrew;
        // Seven stone: 3 for the quest and 4 for the upgrade. With the 10 wood, both counts are
        // zero once both are done.
        ship.mainShipContainer.Add("res_stone", 3 + 4, 20);
        ship.mainShipContainer.Add("res_wood", 10, 20);
        int crew = ship.crew, gold = TestScene.Gold();
        TestScene.Visit(island);

        // Unstaffed, only staffing is offered; one crew member always stays aboard.
        TestScene.Open("ixnenex_lumberjack");
        Assert.Equal(new[] { "send_one_worker", "send_all_necessary_workers", "demolish_building", "cancel_interaction" }, TestScene.Captions().Take(4));
        Assert.Contains("island_needs_x_crew", TestScene.Captions());
        TestScene.Choose("send_one_worker");
        Assert.Equal(1, hut.peopleAssigned);
        TestScene.Open("ixnenex_lumberjack");
        TestScene.Choose("send_all_necessary_workers");
        // Sending all the necessary workers fills the hut to 2, taking one more from the ship.
        Assert.Equal(2, hut.peopleAssigned);
        Assert.Equal(crew - 2, ship.crew);

        // Staffed: the delivery quest completes here, then the hut is upgraded for twice its cost.
        TestScene.Open("ixnenex_lumberjack");
        Assert.Equal("complete_quest", TestScene.Captions()[0]);
        TestScene.Choose("complete_quest");
        Assert.DoesNotContain(quest, session.questList);
        Assert.Equal(gold + quest.goldReward, TestScene.Gold());
        // Guild tickets are compared to the whole reward, so the session starts with none.
        Assert.Equal(quest.ticketReward, session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET));
        TestScene.Open("ixnenex_lumberjack");
        TestScene.Choose("upgrade_to_level");
        Assert.Equal(1, hut.buildingLevel);
        Assert.Equal(0, ship.mainShipContainer.CountAmount("res_wood"));
        Assert.Equal(0, ship.mainShipContainer.CountAmount("res_stone"));

        // The quick-navigation list opens the menu of the chosen building.
        GameObject.Find("NavigationButton").GetComponent<Button>().onClick.Invoke();
        EngineHost.RunFrames(30);
        var nav = Object.FindObjectOfType<NavigationMenu>();
        // Pressing row 0, column 0 of the navigation list opens that building's menu; here it is
        // the forest.
        nav.menu.GetButtonObject(0, 0).GetComponent<MultirowMenuButton>().buttonPressed(0, 0);
        EngineHost.RunFrames(30);
        Assert.Equal("ixnenex_forest", BuildingInteractionMenu.activeMenu.header.text);
        BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
        EngineHost.RunFrames(30);

        // Demolishing asks first, then the island is drawn again without the building.
        TestScene.Open("ixnenex_storage");
        TestScene.Choose("demolish_building");
        // PressLeft confirms the modal question.
        ModalMenu.currentMenu.PressLeft();
        // The scene is rebuilt, so LocalMapScene.instance is checked for null before its building
        // count is read.
        Assert.True(EngineHost.RunUntil(() => LocalMapScene.instance != null && LocalMapScene.instance.islandRenderer.islandList.Count == 2, 300));
        Assert.Equal(new[] { "ixnenex_forest", "ixnenex_lumberjack" }, island.tiles.Select(t => t.buildingType));
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void AnIslandIsBoughtFromTheBottomBarThenABuildingPickedInTheBuildMenuIsPaidAndFliesIn()
    {
        var session = TestScene.Session();
        var island = First(session, IslandMapStruct.IslandType.Lake);
        // The island's price is added on top of the starting 150, so the purchase leaves 150.
        session.resources.ChangeMoneyBy(ResourceGatheringSceneControls.ISLAND_PRICE);
        session.getPlayerShip().mainShipContainer.Add("res_wood", 2, 20);
        var scene = TestScene.Visit(island);
        var manage = scene.sceneControls.bottomActionMenu.manageIslandButton;
        // The manage button is shown on an island not yet owned.
        Assert.True(manage.gameObject.activeSelf);

        manage.onClick.Invoke();
        EngineHost.RunFrames(30);
        ModalMenu.currentMenu.PressLeft();
        EngineHost.RunFrames(30);
        Assert.Equal(IslandMapStruct.Ownership.ByPlayer, island.ownership);
        Assert.Equal(150, TestScene.Gold());

        // Now that the island is owned, the same button opens the build menu.
        manage.onClick.Invoke();
        EngineHost.RunFrames(30);
        // Menu rows also hold elements without a BuildTileButton; these are dropped.
        var buttons = scene.sceneControls.buildTileMenu.buildingMenu.rows.SelectMany(r => r.elements).Select(e => e.GetComponent<BuildTileButton>()).Where(b => b != null).ToList();
        // Buildings of other island types are not listed; those missing a prerequisite are, greyed.
        Assert.DoesNotContain(buttons, b => b.building_key == "ixnenex_lumberjack");
        // A button is interactable exactly when its requirement check gives OK.
        Assert.All(buttons, b => Assert.Equal(b.reason.reason == BuildingRequirements.CheckResult.reasonType.OK, b.GetComponent<Button>().interactable));
        buttons.First(b => b.building_key == "ixnenex_storage").GetComponent<Button>().onClick.Invoke();
        // The storage takes 50 gold (150 to 100) and both pieces of wood.
        Assert.Equal(100, TestScene.Gold());
        Assert.Equal(0, session.getPlayerShip().mainShipContainer.CountAmount("res_wood"));
        // Slot 1, after the lake's own tile.
        Assert.Equal("ixnenex_storage", island.tiles[1].buildingType);
        Assert.IsType<StorageTileStruct>(island.tiles[1]);

        // The new building rises into place beside a new bridge, and its icon fades in.
        var built = scene.islandRenderer.islandList[1];
        // The new building starts 200 below its place; after 150 frames it has risen to 0.
        Assert.Equal(-200f, built.transform.position.y, 3);
        EngineHost.RunFrames(150);
        Assert.Equal(0f, built.transform.position.y, 3);
        Assert.Equal(1f, built.GetComponentInChildren<BuildingInteractionIcon>().GetComponent<SpriteRenderer>().color.a, 3);
        Assert.Equal(scene.islandRenderer.normalMaterial, built.GetComponent<SpriteRenderer>().sharedMaterial);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void AForestIsScoutedOnceThenChoppedWithAxesEachUsingTheDaysActionWhileCrewCarryTheWoodAboard()
    {
        var session = TestScene.Session();
        var island = First(session, IslandMapStruct.IslandType.Forest);
        var ship = session.getPlayerShip();
        var hold = ship.mainShipContainer;
        TestScene.Visit(island);

        TestScene.Open("ixnenex_forest");
        TestScene.Choose("scout_gather_resources");
        // Scouting spends the day's action and flags the forest tile as gathered, so it cannot be
        // scouted again.
        Assert.True(session.dailyActionTaken);
        Assert.Contains(IslandTileStruct.GATHERING_HAPPENED_FLAG, island.tiles[0].buildingFlags);
        // The toast appears once the crew bring the wood back, which may take up to 3000 frames.
        Assert.True(EngineHost.RunUntil(() => ToastPanel.activeToastPanel.gameObject.activeSelf, 3000));
        int scouted = hold.CountAmount("res_wood");
        // The yield ranges from 2 to 5 plus the level of the gatherer skill.
        Assert.InRange(scouted, 2, 5 + session.captain.gameSkills.availableSkills[GameSkills.GATHERER_SKILL_ID].level);

        // Scouted once: now the forest wants axes, and a new day.
        TestScene.Open("ixnenex_forest");
        Assert.Equal(new[] { "module_missing" }, TestScene.Captions().Where(r => r != "cancel_interaction"));
        BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
        ship.InstallAddon(0, ShipData.SHIP_ADDON.AXES);
        EngineHost.RunFrames(30);
        TestScene.Open("ixnenex_forest");
        // With the axes fitted, the only blocker left is the day's action already spent.
        Assert.Equal(new[] { "come_back_tomorrow" }, TestScene.Captions().Where(r => r != "cancel_interaction"));
        BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
        // Clearing the flag stands for a new day.
        session.dailyActionTaken = false;
        EngineHost.RunFrames(30);

        // Four trips of one or two logs each; the axes wear.
        TestScene.Open("ixnenex_forest");
        TestScene.Choose("start_lumberjacking");
        Assert.True(session.dailyActionTaken);
        // Each use of the axes lowers the durability of slot 0 below 1.
        Assert.True(ship.addonSlots[0].durability < 1f);
        // The toast is hidden so that the wait below ends on the next one.
        ToastPanel.activeToastPanel.gameObject.SetActive(false);
        Assert.True(EngineHost.RunUntil(() => ToastPanel.activeToastPanel.gameObject.activeSelf, 6000));
        // Four trips of one or two logs give 4 to 8 logs.
        Assert.InRange(hold.CountAmount("res_wood") - scouted, 4, 8);
        Assert.Null(EngineHost.LastException);
    }

    // Listens on a channel and keeps the keys of the messages sent there.
    class Heard : ObserverEngine.ObserverListener
    {
        public readonly List<string> keys = new List<string>();
        /// <summary>
        /// The listener stays registered on the channel from construction on.
        /// </summary>
        public Heard(string channel) { SingletonTemplate<ObserverEngine>.instance.AddListener(channel, this); }
        public void Receive(ObserverEngine.ObserverMessage message) { keys.Add(message.key); }
    }

    internal static InfoDayDisplay Slot(ContainerControls storage, int side, string amount)
    {
        // Side 0 is the ship's hold and side 1 the other container. A stack is found by its amount
        // label; LINQ First throws if no label matches, and the first match wins if two stacks
        // show the same amount.
        return storage.panels[side].GetComponentsInChildren<InfoDayDisplay>().First(d => d.GetComponentInChildren<TextMeshProUGUI>().text == amount);
    }

    [Fact]
    public void GoodsPutOnTheMarketStallAreCarriedOutAndSoldToTheCrowdAtTheChosenPrice()
    {
        var session = TestScene.Session();
        // A fixed seed makes the crowd's buying repeatable.
        Random.InitState(7);
        var island = First(session, IslandMapStruct.IslandType.Market);
        ((MarketTileStruct)island.tiles[0]).peopleIndicator[session.timer.day] = 1;
        var hold = session.getPlayerShip().mainShipContainer;
        hold.Add("res_wood", 6, 20);
        int gold = TestScene.Gold(), supply = session.economy.bazaarSupply["res_wood"];
        var scene = TestScene.Visit(island);

        // A price refused puts the goods back aboard, and with the stall empty no trade starts.
        TestScene.Open("ixnenex_market");
        TestScene.Choose("start_selling_items");
        var storage = scene.sceneControls.containerControls;
        // Clicking a stack moves all of it onto the stall.
        Slot(storage, 0, "6").GetComponent<Button>().onClick.Invoke();
        storage.closeButton.onClick.Invoke();
        EngineHost.RunFrames(30);
        scene.priceSetter.ValueCancelled();
        EngineHost.RunFrames(5);
        Assert.Equal(6, hold.CountAmount("res_wood"));
        // No trade flag means no trade was started.
        Assert.False(scene.sceneControls.sceneFlags.ContainsKey(MarketProcessor.TRADE_FLAG));

        TestScene.Open("ixnenex_market");
        TestScene.Choose("start_selling_items");
        Slot(storage, 0, "6").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(0, hold.CountAmount("res_wood"));
        storage.closeButton.onClick.Invoke();
        EngineHost.RunFrames(30);
        // The price starts at the bazaar's price, from half to twice it.
        int bazaar = Mathf.RoundToInt(10 * session.economy.GetDemandRatio("res_wood"));
        int price = int.Parse(scene.priceSetter.valueText.text);
        // The price starts a third of the way from half to twice the bazaar price; at 10 that is 5
        // + round(15 / 3) = 10.
        Assert.Equal(bazaar / 2 + Mathf.RoundToInt((bazaar * 2 - bazaar / 2) / 3f), price);
        scene.priceSetter.ValueConfirmed();
        TestScene.Open("ixnenex_market");
        // While a trade runs, selling is not offered again.
        Assert.DoesNotContain("start_selling_items", TestScene.Options());
        BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();

        // The trade flag is cleared when the crowd is done, which may take up to 6000 frames.
        Assert.True(EngineHost.RunUntil(() => !scene.sceneControls.sceneFlags.ContainsKey(MarketProcessor.TRADE_FLAG), 6000));
        // What was not sold went back aboard.
        int sold = 6 - hold.CountAmount("res_wood");
        Assert.InRange(sold, 1, 6);
        // Each good sold brings in the price chosen.
        Assert.Equal(gold + sold * price, TestScene.Gold());
        // Supply grows by what each buyer asked for, one or two, even if one was left.
        Assert.InRange(session.economy.bazaarSupply["res_wood"], supply + sold, supply + sold + 1);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void TradingAtATradePostBuysAtItsPriceAndSellsTaxedWithinItsMoney()
    {
        var session = TestScene.Session();
        var island = session.currentMap.capitalIsland;
        var post = (TradePostTileStruct)island.GetFirstTileWithType("ixnenex_tradepost");
        string good = post.tradeableItems[0].key;
        // A fresh container holding only 3 of the first traded good fixes what the post offers.
        post.tileItems = new ResourceContainer(TradePostTileStruct.CONTAINER_SIZE);
        post.tileItems.Add(good, 3, 20);
        int price = post.getPrice(good), gold = TestScene.Gold(), money = post.moneyleft;
        var scene = TestScene.Visit(island);

        TestScene.Open("ixnenex_tradepost");
        TestScene.Choose("start_item_purchase");
        var storage = scene.sceneControls.containerControls;
        // Clicking the post's stack of 3 buys just one, at the post's price.
        Slot(storage, 1, "3").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(gold - price, TestScene.Gold());
        Assert.Equal(1, session.getPlayerShip().mainShipContainer.CountAmount(good));
        Slot(storage, 0, "1").GetComponent<Button>().onClick.Invoke();
        // Selling pays the price less the post's tax, rounded: at price 20 and a tax ratio of
        // 0.25, that is 15. It comes out of the post's money.
        int income = Mathf.RoundToInt(price * (1 - post.getTaxRatio(session)));
        Assert.Equal(gold - price + income, TestScene.Gold());
        Assert.Equal(money - income, post.moneyleft);
        // The sold good returns to the post's stack, now 2.
        Assert.Equal(2, post.tileItems.CountAmount(good));
        // Goods the post does not trade stay aboard.
        Slot(storage, 0, "10").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(10, session.getPlayerShip().mainShipContainer.CountAmount("res_battery"));
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void TheFuelDepotFillsTheTankForItsPriceAndTheGaugeFollows()
    {
        var session = TestScene.Session();
        var island = session.currentMap.islands.First(i => i.HasTile("ixnenex_fueldepot"));
        var depot = (FuelDepotTileStruct)island.GetFirstTileWithType("ixnenex_fueldepot");
        var ship = session.getPlayerShip();
        // Ten short of full, so a full refuel costs 10 times the price per unit.
        ship.currentFuel = ship.maxFuel - 10;
        int gold = TestScene.Gold();
        TestScene.Visit(island);
        var gauge = Object.FindObjectOfType<FuelInfoDisplay>();

        TestScene.Open("ixnenex_fueldepot");
        Assert.Equal(new[] { "action_refuel", "action_refuel_half" }, TestScene.Options().Take(2));
        TestScene.Choose("action_refuel");
        Assert.Equal(gold - 10 * depot.costPerFuel, TestScene.Gold());
        Assert.Equal(ship.maxFuel, ship.currentFuel);
        // The gauge animates, so frames must pass before it shows full.
        EngineHost.RunFrames(120);
        Assert.Equal(1f, gauge.fillImage.fillAmount, 3);
        Assert.Equal(((int)ship.maxFuel).ToString(), gauge.displayText.text);

        TestScene.Open("ixnenex_fueldepot");
        Assert.Equal("already_full_fuel", TestScene.Options()[0]);
        BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
        EngineHost.RunFrames(30);

        // Stranded without fuel or gold, the captain can only declare bankruptcy.
        ship.currentFuel = 0;
        session.resources.ChangeMoneyBy(-TestScene.Gold());
        // Registered before the choice so that it catches the state message; exactly one key,
        // GAME_DEFEAT, is expected.
        var state = new Heard("GAME_STATE");
        TestScene.Open("ixnenex_fueldepot");
        TestScene.Choose("action_declare_bankrupcy");
        Assert.Equal(new[] { "GAME_DEFEAT" }, state.keys);
    }

    [Fact]
    public void AHouseHiresCrewWhoWalkToTheShipAndOffersATouristTrip()
    {
        var session = TestScene.Session();
        var island = session.currentMap.islands.First(i => i.HasTile("ixnenex_house"));
        var house = (HouseTileStruct)island.GetFirstTileWithType("ixnenex_house");
        var ship = session.getPlayerShip();
        int crew = ship.crew, gold = TestScene.Gold();
        var scene = TestScene.Visit(island);

        TestScene.Open("ixnenex_house");
        TestScene.Choose("action_hire_one");
        Assert.Equal(crew + 1, ship.crew);
        // Hiring one costs the house's hire price.
        Assert.Equal(gold - house.costToHire, TestScene.Gold());
        // The hired one, not the townsfolk standing about.
        var walker = Object.FindObjectsOfType<Customer>().First(c => !Object.FindObjectOfType<StaticMobSpawner>().spawnedMobs.Contains(c.gameObject));
        // The hired walker is deactivated on reaching the ship.
        Assert.True(EngineHost.RunUntil(() => !walker.gameObject.activeSelf, 600));

        TestScene.Choose("take_tourist_onboard");
        // Accepting the quest window adds the house's proposed quest to the session.
        scene.questWindow.Accept();
        EngineHost.RunFrames(30);
        Assert.Contains(HouseProcessor.proposedQuest, session.questList);
        TestScene.Open("ixnenex_house");
        // With the tourist quest taken, the house asks for it to be completed first.
        Assert.Contains("complete_quest_first", TestScene.Captions());
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void BreadAndJuiceGoToTheInnsAndTheLighthouseIsRebuiltStepByStep()
    {
        var session = TestScene.Session();
        var settings = new GameMap.MapSettings();
        settings.wincondition = new MultipleConditions(4);
        // A fresh 10 by 10 map with a four-goal campaign, so that a lighthouse goal exists.
        session.AssignMap(MapGenerator.Generate(10, 10, settings));
        var hold = session.getPlayerShip().mainShipContainer;
        hold.RemoveItem("res_battery", 10);
        hold.Add("res_bread", 20, 50);
        hold.Add("res_apple_juice", 5, 50);
        var island = session.currentMap.islands.First(i => i.HasTile("ixnenex_inn"));
        var inn = (InnTileStruct)island.GetFirstTileWithType("ixnenex_inn");
        inn.breadStored = 5;
        TestScene.Visit(island);

        TestScene.Open("ixnenex_inn");
        TestScene.Choose("provide_bread");
        TestScene.Choose("provide_juice");
        // Bread goes from 5 to 20, taking 15 of the 20 loaves aboard; all 5 juices go.
        Assert.Equal(20, inn.breadStored);
        Assert.Equal(5, inn.juiceStored);
        Assert.Equal(5, hold.CountAmount("res_bread"));
        // After the bread, the menu offers juice and shows the trust level.
        Assert.Equal(new[] { "bring_juice_to_the_inn", "trust_level" }, TestScene.Captions().Where(r => r != "cancel_interaction"));
        BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();

        island = session.currentMap.islands.First(i => i.HasTile("ixnenex_lighthouse"));
        var goal = (BuildLighthouseWincondition)session.GetMajorGoal(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE);
        // 15 wood and 30 sand are used up by the first rebuilding step.
        hold.Add("res_wood", 15, 20);
        hold.Add("res_sand", 30, 20);
        var scene = TestScene.Visit(island);
        TestScene.Open("ixnenex_lighthouse");
        TestScene.Choose("rebuild_lighthouse");
        Assert.Equal(1, goal.progress);
        Assert.Equal(0, hold.CountAmount("res_wood") + hold.CountAmount("res_sand"));
        var tower = scene.islandRenderer.getTileWithType("ixnenex_lighthouse");
        // The tower's sprite changes to the one for the step reached.
        Assert.Equal(tower.GetComponent<OldTower>().upgradeLevels[1], tower.GetComponent<SpriteRenderer>().sprite);
        // The next step wants stone the ship lacks.
        TestScene.Open("ixnenex_lighthouse");
        TestScene.Choose("rebuild_lighthouse");
        // A refused step leaves the goal's progress as it was.
        Assert.Equal(1, goal.progress);
        Assert.Equal("cant_afford_lighthouse_rebuilding", ToastPanel.activeToastPanel.toastText.text);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void TheMansionIslandIsBoughtThenItsGroundsExpandItsStorageTakesGoodsAndItRefuelsFree()
    {
        var session = TestScene.Session();
        var island = First(session, IslandMapStruct.IslandType.Mansion);
        var mansion = (MansionTileStruct)island.tiles[0];
        var ship = session.getPlayerShip();
        // The price plus 15000; buying and expanding use all but the starting 150.
        session.resources.ChangeMoneyBy(ResourceGatheringSceneControls.ISLAND_PRICE + 15000);
        var scene = TestScene.Visit(island);

        TestScene.Open("ixnenex_mansion");
        Assert.Equal(new[] { "purchase_island", "cancel_interaction" }, TestScene.Options());
        TestScene.Choose("purchase_island");
        ModalMenu.currentMenu.PressLeft();
        EngineHost.RunFrames(30);
        Assert.Equal(IslandMapStruct.Ownership.ByPlayer, island.ownership);

        float border = scene.islandRenderer.rightBorder;
        TestScene.Open("ixnenex_mansion");
        TestScene.Choose("expand_mansion");
        Assert.Equal(4, mansion.partsBought);
        // Capacity is 4 plus 4 for each part: 4 + 16 = 20.
        Assert.Equal(4 + 4 * 4, mansion.inventory.storageCapacity);
        Assert.Equal(150, TestScene.Gold());
        // The expansion widens the island by 32.
        Assert.Equal(border + 32, scene.islandRenderer.rightBorder);

        ship.currentFuel = 1;
        TestScene.Open("ixnenex_mansion");
        TestScene.Choose("action_refuel");
        Assert.Equal(ship.maxFuel, ship.currentFuel);
        // The mansion refuels for free: gold stays at 150.
        Assert.Equal(150, TestScene.Gold());

        TestScene.Open("ixnenex_mansion");
        TestScene.Choose("start_item_exchange");
        Slot(scene.sceneControls.containerControls, 0, "10").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(10, mansion.inventory.CountAmount("res_battery"));
        Assert.Equal(0, ship.mainShipContainer.CountAmount("res_battery"));
        scene.sceneControls.containerControls.Close();
        EngineHost.RunFrames(30);

        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void TheHouseDesignerPlacesAndErasesTilesByInputRefusesADesignWithoutTheGoodsAndPaysForTheRest()
    {
        var session = TestScene.Session();
        var island = First(session, IslandMapStruct.IslandType.Mansion);
        // Ownership is set directly, so no purchase is needed.
        island.ownership = IslandMapStruct.Ownership.ByPlayer;
        var mansion = (MansionTileStruct)island.tiles[0];
        var ship = session.getPlayerShip();
        // Four wood: exactly what the two walls use.
        ship.mainShipContainer.Add("res_wood", 4, 20);
        var scene = TestScene.Visit(island);
        TestScene.Open("ixnenex_mansion");
        TestScene.Choose("build_mansion");
        // The wait lets the designer's menu become interactable before input is sent.
        TestScene.Until(() => scene.mansionTileSelector.menu.interactable);

        // Two wooden walls side by side, then on the last tab a lamp, which wants iron the ship lacks.
        Play("Submit", "Submit", "Submit", "Horizontal", "Submit", "L2Special", "L2Special", "L2Special", "L2Special", "Submit", "Submit", "YSpecial");
        Assert.Equal("mansion_not_enough_resources", ModalMenu.currentMenu.message.text);
        // Back in the designer the lamp is erased, and the walls are paid for.
        Play("Submit", "XSpecial", "Submit", "YSpecial");
        Assert.Equal("mansion_changed_confirm_purchase", ModalMenu.currentMenu.message.text);
        Play("Submit");
        // Tiles are stored by the GetHashCode of their names, so the expected value is computed
        // the same way in the same run.
        int wall = "wall_wood".GetHashCode();
        // Walls at positions 0 and 8.
        Assert.Equal(new Dictionary<int, int> { { 0, wall }, { 8, wall } }, mansion.layerTiles[(int)MansionTileStruct.MansionLayer.STRUCTURE_BASICS]);
        // The erased lamp leaves this layer empty.
        Assert.Empty(mansion.layerTiles[(int)MansionTileStruct.MansionLayer.GROUND_DECOR]);
        Assert.Equal(0, ship.mainShipContainer.CountAmount("res_wood"));
        // The scene's controls are enabled again after the purchase.
        Assert.False(scene.sceneControls.disableControls);
        Assert.Null(EngineHost.LastException);
    }

    // Lines of the host's input, each followed by a second, time for two menus to slide.
    static void Play(params string[] lines)
    {
        foreach (var line in lines)
        {
            TestScene.Input(line);
            // 60 frames after each line, about a second.
            EngineHost.RunFrames(60);
        }
    }

    [Fact]
    public void BuildsAndUpgradesThatCannotGoAheadLeaveTheIslandAndPurseAsTheyWere()
    {
        var session = TestScene.Session();
        var island = TestScene.OwnForest(session);
        var storage = TestScene.Build<StorageTileStruct>(island, "ixnenex_storage");
        var scene = TestScene.Visit(island);
        // A single toast text is reused, so each refusal overwrites the last.
        var toast = ToastPanel.activeToastPanel.toastText;

        scene.sceneControls.bottomActionMenu.manageIslandButton.onClick.Invoke();
        EngineHost.RunFrames(30);
        var hut = scene.sceneControls.buildTileMenu.buildingMenu.rows.SelectMany(r => r.elements).First(e => e.GetComponent<BuildTileButton>() != null
            && e.GetComponent<BuildTileButton>().building_key == "ixnenex_lumberjack").GetComponent<Button>();
        hut.onClick.Invoke();
        // Refused for cost: the tiles stay at 2, the forest and the storage.
        Assert.Equal("cant_afford_building", toast.text);
        Assert.Equal(2, island.tiles.Count);
        // With the island full, even an affordable building is refused.
        session.getPlayerShip().mainShipContainer.Add("res_wood", 5, 20);
        session.getPlayerShip().mainShipContainer.Add("res_stone", 2, 20);
        // Filled with ovens up to the session's limit, so only the limit can refuse the hut.
        while (island.tiles.Count < session.GetMaxBuildTiles())
            island.AddTile(BuildingProcessorFactory.CreateTileStruct("ixnenex_oven", 0, island.islandId));
        hut.onClick.Invoke();
        Assert.Equal("cant_build_anymore_buildings_on_this_island", toast.text);
        Assert.Equal(session.GetMaxBuildTiles(), island.tiles.Count);
        scene.sceneControls.buildTileMenu.Close();
        EngineHost.RunFrames(30);

        // The storage's next level wants 100 gold and 4 wood; 5 wood but too little gold stops it.
        session.resources.ChangeMoneyBy(-60);
        TestScene.Open("ixnenex_storage");
        TestScene.Choose("upgrade_to_level");
        Assert.Equal("cant_afford_building_upgrade", toast.text);
        Assert.Equal(0, storage.buildingLevel);
        Assert.Equal(90, TestScene.Gold());
        // The refusal takes none of the wood either.
        Assert.Equal(5, session.getPlayerShip().mainShipContainer.CountAmount("res_wood"));
        Assert.Null(EngineHost.LastException);
    }
}
