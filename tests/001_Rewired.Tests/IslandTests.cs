using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class IslandTests
{
    static int Gold(GameSession s) { return s.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD); }

    static IslandMapStruct First(GameSession s, IslandMapStruct.IslandType type)
    {
        return s.currentMap.islands.First(i => i.islandType == type);
    }

    /// <summary>
    /// Lands on the island as the world map does: the island scene is loaded through the host.
    /// </summary>
    static LocalMapScene Visit(GameSession session, IslandMapStruct island)
    {
        session.islandId = island.islandId;
        island.visited = true;
        SceneManager.LoadScene("MapScene");
        EngineHost.RunFrames(30);
        Assert.Null(EngineHost.LastException);
        return LocalMapScene.instance;
    }

    // Clicks the building's icon and lets the menu slide in.
    static void Open(string type)
    {
        LocalMapScene.instance.islandRenderer.getTileWithType(type).GetComponentInChildren<BuildingInteractionIcon>().OnMouseDown();
        EngineHost.RunFrames(30);
    }

    static List<T> Elements<T>(GamepadMultiRowMenu menu) where T : Component
    {
        return menu.rows.SelectMany(r => r.elements).Select(e => e.GetComponent<T>()).Where(e => e != null).ToList();
    }

    // The menu's option captions and text rows.
    static List<string> Rows()
    {
        var menu = BuildingInteractionMenu.activeMenu;
        System.Console.WriteLine("DBG " + string.Join("|", Elements<BuildingOptionUI>(menu.menu).Select(o => o.caption.text + o.GetInstanceID() + o.gameObject.activeSelf)) + " // " + string.Join("|", menu.otherElements.Select(o => o == null ? "null" : o.name + o.GetInstanceID() + o.activeSelf + (o.GetComponentInChildren<TextMeshProUGUI>() == null))));
        return Elements<BuildingOptionUI>(menu.menu).Select(o => o.caption.text)
            .Concat(menu.otherElements.Select(o => o.GetComponentInChildren<TextMeshProUGUI>().text)).ToList();
    }

    // Presses the option's button and lets the menu close and its action run.
    static void Choose(string caption)
    {
        Elements<BuildingOptionUI>(BuildingInteractionMenu.activeMenu.menu).First(o => o.caption.text == caption).GetComponent<Button>().onClick.Invoke();
        EngineHost.RunFrames(30);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void VisitingAnIslandLaysOutItsBuildingsWithBridgesAndFliesTheShipInToTheFirst()
    {
        var session = TestScene.Session();
        var island = session.currentMap.islands.First(i => i.tiles.Count >= 4);
        session.getPlayerShip().docked = false;
        var scene = Visit(session, island);

        var strip = scene.islandRenderer.islandList;
        Assert.Equal(island.tiles, strip.Select(b => b.GetComponentInChildren<BuildingInteractionIcon>().islandTile));
        // 96 wide buildings overlapping by 2, each joined to the next by a 32 wide bridge.
        for (int i = 1; i < strip.Count; i++)
            Assert.Equal(124f, strip[i].transform.position.x - strip[i - 1].transform.position.x, 3);
        Assert.Equal(strip.Last().transform.position.x + 46, scene.islandRenderer.rightBorder, 3);

        Assert.True(EngineHost.RunUntil(() => session.getPlayerShip().docked, 600));
        // Docked with three quarters of its half width left of the first building's edge.
        Assert.Equal(strip[0].transform.position.x - 48 - 24, scene.dockingShip.transform.position.x, 3);

        // Crew walk from the ship through every building's path to the last one.
        var path = scene.islandRenderer.waypointConnector.GetPathTo(scene.dockingShip.gameObject, strip.Last(), false);
        Assert.Equal(1 + 2 * strip.Count, path.Count);
        GameObject arrived = null;
        var walker = scene.crewRenderer.CreateHuman(path, path[0].transform.position, null, w => arrived = w);
        Assert.True(EngineHost.RunUntil(() => arrived != null, 1200));
        Assert.InRange(walker.transform.position.x - path.Last().transform.position.x, -2f, 2f);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void TheBuildingMenuStaffsCompletesQuestsUpgradesNavigatesAndDemolishes()
    {
        var session = TestScene.Session();
        var island = First(session, IslandMapStruct.IslandType.Forest);
        island.ownership = IslandMapStruct.Ownership.ByPlayer;
        TestScene.Build<StorageTileStruct>(island, "ixnenex_storage");
        var hut = TestScene.Build<LumberjackTileStruct>(island, "ixnenex_lumberjack");
        hut.peopleAssigned = 0;
        var quest = QuestGenerator.GenerateFetchQuest(session.currentMap.capitalIsland.islandId, 0, island.islandId, hut.tileId,
            QuestGenerator.COMPLEXITY.BASIC, new[] { new ResourceContainer.StoredItem("res_stone", 3) });
        session.AddQuest(quest);
        var ship = session.getPlayerShip();
        ship.crew = ship.maxCrew;
        ship.mainShipContainer.Add("res_stone", 3 + 4, 20);
        ship.mainShipContainer.Add("res_wood", 10, 20);
        int crew = ship.crew, gold = Gold(session);
        Visit(session, island);

        // Unstaffed, only staffing is offered; one crew member always stays aboard.
        Open("ixnenex_lumberjack");
        Assert.Equal(new[] { "send_one_worker", "send_all_necessary_workers", "demolish_building", "cancel_interaction" }, Rows().Take(4));
        Assert.Contains("island_needs_x_crew", Rows());
        Choose("send_one_worker");
        Assert.Equal(1, hut.peopleAssigned);
        Open("ixnenex_lumberjack");
        Choose("send_all_necessary_workers");
        Assert.Equal(2, hut.peopleAssigned);
        Assert.Equal(crew - 2, ship.crew);

        // Staffed: the delivery quest completes here, then the hut is upgraded for twice its cost.
        Open("ixnenex_lumberjack");
        Assert.Equal("complete_quest", Rows()[0]);
        Choose("complete_quest");
        Assert.DoesNotContain(quest, session.questList);
        Assert.Equal(gold + quest.goldReward, Gold(session));
        Assert.Equal(quest.ticketReward, session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET));
        Open("ixnenex_lumberjack");
        Choose("upgrade_to_level");
        Assert.Equal(1, hut.buildingLevel);
        Assert.Equal(0, ship.mainShipContainer.CountAmount("res_wood"));
        Assert.Equal(0, ship.mainShipContainer.CountAmount("res_stone"));

        // The quick-navigation list opens the menu of the chosen building.
        GameObject.Find("NavigationButton").GetComponent<Button>().onClick.Invoke();
        EngineHost.RunFrames(30);
        var nav = Object.FindObjectOfType<NavigationMenu>();
        nav.menu.GetButtonObject(0, 0).GetComponent<MultirowMenuButton>().buttonPressed(0, 0);
        EngineHost.RunFrames(30);
        Assert.Equal("ixnenex_forest", BuildingInteractionMenu.activeMenu.header.text);
        BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
        EngineHost.RunFrames(30);

        // Demolishing asks first, then the island is drawn again without the building.
        Open("ixnenex_storage");
        Choose("demolish_building");
        ModalMenu.currentMenu.PressLeft();
        Assert.True(EngineHost.RunUntil(() => LocalMapScene.instance != null && LocalMapScene.instance.islandRenderer.islandList.Count == 2, 300));
        Assert.Equal(new[] { "ixnenex_forest", "ixnenex_lumberjack" }, island.tiles.Select(t => t.buildingType));
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void AnIslandIsBoughtFromTheBottomBarThenABuildingPickedInTheBuildMenuIsPaidAndFliesIn()
    {
        var session = TestScene.Session();
        var island = First(session, IslandMapStruct.IslandType.Lake);
        session.resources.ChangeMoneyBy(ResourceGatheringSceneControls.ISLAND_PRICE);
        session.getPlayerShip().mainShipContainer.Add("res_wood", 2, 20);
        var scene = Visit(session, island);
        var manage = scene.sceneControls.bottomActionMenu.manageIslandButton;
        Assert.True(manage.gameObject.activeSelf);

        manage.onClick.Invoke();
        EngineHost.RunFrames(30);
        ModalMenu.currentMenu.PressLeft();
        EngineHost.RunFrames(30);
        Assert.Equal(IslandMapStruct.Ownership.ByPlayer, island.ownership);
        Assert.Equal(150, Gold(session));

        manage.onClick.Invoke();
        EngineHost.RunFrames(30);
        var buttons = Elements<BuildTileButton>(scene.sceneControls.buildTileMenu.buildingMenu);
        // Buildings of other island types are not listed; those missing a prerequisite are, greyed.
        Assert.DoesNotContain(buttons, b => b.building_key == "ixnenex_lumberjack");
        Assert.All(buttons, b => Assert.Equal(b.reason.reason == BuildingRequirements.CheckResult.reasonType.OK, b.GetComponent<Button>().interactable));
        buttons.First(b => b.building_key == "ixnenex_storage").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(100, Gold(session));
        Assert.Equal(0, session.getPlayerShip().mainShipContainer.CountAmount("res_wood"));
        Assert.Equal("ixnenex_storage", island.tiles[1].buildingType);
        Assert.IsType<StorageTileStruct>(island.tiles[1]);

        // The new building rises into place beside a new bridge, and its icon fades in.
        var built = scene.islandRenderer.islandList[1];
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
        Visit(session, island);

        Open("ixnenex_forest");
        Choose("scout_gather_resources");
        Assert.True(session.dailyActionTaken);
        Assert.Contains(IslandTileStruct.GATHERING_HAPPENED_FLAG, island.tiles[0].buildingFlags);
        Assert.True(EngineHost.RunUntil(() => ToastPanel.activeToastPanel.gameObject.activeSelf, 3000));
        int scouted = hold.CountAmount("res_wood");
        Assert.InRange(scouted, 2, 5 + session.captain.gameSkills.availableSkills[GameSkills.GATHERER_SKILL_ID].level);

        // Scouted once: now the forest wants axes, and a new day.
        Open("ixnenex_forest");
        Assert.Equal(new[] { "module_missing" }, Rows().Where(r => r != "cancel_interaction"));
        BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
        ship.InstallAddon(0, ShipData.SHIP_ADDON.AXES);
        EngineHost.RunFrames(30);
        Open("ixnenex_forest");
        Assert.Equal(new[] { "come_back_tomorrow" }, Rows().Where(r => r != "cancel_interaction"));
        BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
        session.dailyActionTaken = false;
        EngineHost.RunFrames(30);

        // Four trips of one or two logs each; the axes wear.
        Open("ixnenex_forest");
        Choose("start_lumberjacking");
        Assert.True(session.dailyActionTaken);
        Assert.True(ship.addonSlots[0].durability < 1f);
        ToastPanel.activeToastPanel.gameObject.SetActive(false);
        Assert.True(EngineHost.RunUntil(() => ToastPanel.activeToastPanel.gameObject.activeSelf, 6000));
        Assert.InRange(hold.CountAmount("res_wood") - scouted, 4, 8);
        Assert.Null(EngineHost.LastException);
    }
}
