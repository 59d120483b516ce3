// Jobs 2 and 3: starting a new game from the main menu, and the worlds the map generator makes.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Covers starting games from the main menu and the worlds MapGenerator builds for each mode.
/// </summary>
public class NewGameTests
{
    static bool MapSceneLoaded() { return SceneManager.GetActiveScene().name == "MapScene"; }

    [Fact]
    public void FirstGameFromTheMainMenuIsACampaignInSlotZero()
    {
        // With startedFirstGame still false, Submit skips slot selection and starts a campaign
        // straight away.
        var scene = TestScene.MainMenu();
        TestScene.Input("Submit");
        TestScene.Until(MapSceneLoaded);

        var profile = Profile.getInstance();
        var session = profile.activeSession;
        Assert.Same(profile.sessions[0], session);
        Assert.True(profile.startedFirstGame && session.gameStarted);
        Assert.IsType<MultipleConditions>(session.currentMap.gamemodeSettings.wincondition);
        // A campaign starts with 150 gold and the ship placed on the capital island.
        Assert.Equal(150, TestScene.Gold());
        Assert.Equal(session.currentMap.capitalIsland.islandId, session.islandId);
        Assert.Equal(session.currentMap.capitalIsland.mapPos, session.getPlayerShip().mapPosition);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void SetupMenuStartsTheChosenModeLengthAndTutorialInTheChosenSlot()
    {
        var scene = TestScene.MainMenu();
        var profile = Profile.getInstance();
        // Once startedFirstGame is true, Submit opens slot selection instead of starting a
        // campaign.
        profile.startedFirstGame = true;
        // Slot 2 is held so the test can show that starting in slot 1 leaves it untouched.
        var untouched = profile.sessions[2];
        TestScene.Input("Submit");
        TestScene.Until(() => scene.sessionSelectionMenu.interactable);
        var mode = scene.sessionSelectionMenu.GetComponent<SessionChoiceMenu>().modeSetupMenu;
        Assert.Equal("start_new_game", scene.sessionSelectionMenu.GetButtonObject(0, 1).GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        // One step down picks slot 1, whose button reads "start_new_game".
        TestScene.Input("-Vertical", "Submit");
        TestScene.Until(() => mode.menu.interactable);
        Assert.Equal("objective_campaign_name", mode.modeTypeText.text);

        // ">" of the mode row twice (lighthouse, inns), of the length row once, then the tutorial.
        TestScene.Input("Horizontal", "Submit", "Submit", "-Vertical", "Submit", "-Vertical", "Submit");
        // Two ">" presses from the campaign reach the inns goal; one press on the length row gives
        // 4.
        Assert.Equal("objective_inns_name", mode.modeTypeText.text);
        Assert.Equal("4", mode.modeLengthText.text);
        // Moves down to the start row.
        TestScene.Input("-Vertical", "Submit");
        TestScene.Until(MapSceneLoaded);

        var session = profile.activeSession;
        Assert.Same(profile.sessions[1], session);
        Assert.Same(untouched, profile.sessions[2]);
        var goal = Assert.IsType<SupplyInnsCondition>(session.currentMap.gamemodeSettings.wincondition);
        Assert.Equal(4, goal.targetProgress);
        Assert.True(goal.revealed);
        // 64 islands is 8 by 8, the size EachModesWorldHoldsItsGoalsLandmarks uses for the inns
        // goal.
        Assert.Equal(64, session.currentMap.islands.Count);
        Assert.Equal(GameSession.TUTORIAL_STEP.START_SHOW_INTRO, session.tutorialStep);
        // The flag must be present exactly once, not added twice.
        Assert.Single(session.flagList, f => f == "SD");
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void StartedSlotContinuesInTheSceneItWasLeftIn()
    {
        var scene = TestScene.MainMenu();
        // NavigationScene is registered with no builder, so the test only waits for its name to
        // become active.
        EngineHost.RegisterScene("NavigationScene", null);
        var profile = Profile.getInstance();
        profile.startedFirstGame = true;
        // A started slot is continued rather than sent to the setup menu.
        profile.sessions[2].gameStarted = true;
        scene.SelectSession();
        TestScene.Until(() => scene.sessionSelectionMenu.interactable);
        Assert.Equal("infinite_mode\ngame_gold", scene.sessionSelectionMenu.GetButtonObject(0, 2).GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        // Two steps down from slot 0 reach slot 2.
        TestScene.Input("-Vertical", "-Vertical", "Submit");
        TestScene.Until(() => SceneManager.GetActiveScene().name == "NavigationScene");
        Assert.Same(profile.sessions[2], profile.activeSession);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void SandboxStartsWithTheChosenMapSizeShipGoldUpkeepAndPrices()
    {
        var scene = TestScene.MainMenu();
        Profile.getInstance().startedFirstGame = true;
        scene.SelectSession();
        TestScene.Until(() => scene.sessionSelectionMenu.interactable);
        var mode = scene.sessionSelectionMenu.GetComponent<SessionChoiceMenu>().modeSetupMenu;
        scene.sessionSelectionMenu.GetComponent<SessionChoiceMenu>().SelectSlot(2);
        TestScene.Until(() => mode.menu.interactable);
        // SwapModeBack steps from campaign to sandbox, where the length row becomes a map-size
        // choice set by the two SwapLength calls.
        mode.SwapModeBack();
        mode.SwapLength();
        mode.SwapLength();
        Assert.Equal("map_size_select", mode.modeLengthText.text);
        mode.StartGame();
        var sandbox = mode.sandboxMenu;
        TestScene.Until(() => sandbox.menu.interactable);

        // Ship row "<" (medium ship), gold row ">" (500), upkeep row ">" twice (x4).
        TestScene.Input("Submit", "-Vertical", "Horizontal", "Submit", "-Vertical", "Submit", "Submit");
        // Per the checks below, TogglePrices turns stablePrices off and ToggleFF turns freeFF on.
        sandbox.TogglePrices();
        sandbox.ToggleFF();
        sandbox.ConfirmStart();
        TestScene.Until(MapSceneLoaded);

        var session = Profile.getInstance().activeSession;
        Assert.Same(Profile.getInstance().sessions[2], session);
        Assert.Equal(144, session.currentMap.islands.Count);
        Assert.Equal(Wincondition.ConditionType.NONE, session.currentMap.gamemodeSettings.wincondition.conditionType);
        Assert.Equal(ShipData.SHIP_TYPE.MEDIUM, session.sessionSettings.startingShip);
        Assert.Equal(500, TestScene.Gold());
        Assert.Equal(4, session.sessionSettings.maintenanceCostMultiplier);
        Assert.False(session.sessionSettings.stablePrices);
        Assert.True(session.sessionSettings.freeFF);
        Assert.Contains("SD", session.flagList);
        // A sandbox game starts with its tutorial already over.
        Assert.Equal(GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY, session.tutorialStep);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void AGameWithoutTheTutorialShowsItsGoalAndItsPostOfficeOffersLetterDeliveries()
    {
        var scene = TestScene.MainMenu();
        // MapScene is built with IslandScene.Build so a LocalMapScene exists to land in.
        EngineHost.RegisterScene("MapScene", () => IslandScene.Build());
        Profile.getInstance().startedFirstGame = true;
        TestScene.Input("Submit");
        TestScene.Until(() => scene.sessionSelectionMenu.interactable);
        var mode = scene.sessionSelectionMenu.GetComponent<SessionChoiceMenu>().modeSetupMenu;
        TestScene.Input("-Vertical", "Submit");
        TestScene.Until(() => mode.menu.interactable);
        // "<" of the mode row twice (sandbox, gold), the tutorial left off, then start.
        TestScene.Input("Submit", "Submit", "-Vertical", "-Vertical", "-Vertical");
        Assert.Equal("objective_gold_name", mode.modeTypeText.text);
        // Three steps down skip the tutorial row, leaving replayTutorial false.
        Assert.False(mode.replayTutorial);
        TestScene.Input("Submit");
        TestScene.Until(() => MapSceneLoaded() && LocalMapScene.instance != null);
        // Extra frames let the objective display fill in.
        EngineHost.RunFrames(30);

        var session = Profile.getInstance().activeSession;
        Assert.Equal(GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY, session.tutorialStep);
        // Without the tutorial the objective display shows the goal's getProgress text.
        Assert.Equal(session.currentMap.gamemodeSettings.wincondition.getProgress(session), Object.FindObjectOfType<ObjectiveInfoDisplay>().displayText.text);
        TestScene.Open("ixnenex_postoffice");
        Assert.Contains("letter_delivery_task", TestScene.Options());
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void TheTutorialMovesOnAsEachOfItsTasksIsDoneAndEndsOnTheNextLanding()
    {
        // Each finished tutorial task changes the objective key: refuel, post office, market, then
        // the quest landing.
        var session = TestScene.Campaign();
        var map = session.currentMap;
        TestScene.Visit(map.capitalIsland);
        var objective = Object.FindObjectOfType<ObjectiveInfoDisplay>().displayText;
        Assert.Equal("tutorial_fuel_the_ship_objective", objective.text);
        TestScene.Open("ixnenex_fueldepot");
        TestScene.Choose("action_refuel");
        Assert.Equal("tutorial_visit_post_office", objective.text);
        TestScene.Open("ixnenex_postoffice");
        TestScene.Choose("letter_delivery_task");
        QuestTests.Accept();
        Assert.Equal("tutorial_visit_market", objective.text);
        TestScene.Open("ixnenex_tradepost");
        TestScene.Choose("start_item_purchase");
        Assert.Equal("tutorial_complete_quest_land", objective.text);

        // At the letter's guild the guide speaks of it; delivering it leaves a sale to make.
        var target = map.islands[session.questList[0].GetTargetIslandId()];
        var scene = TestScene.Visit(target);
        objective = Object.FindObjectOfType<ObjectiveInfoDisplay>().displayText;
        Assert.Equal("tutorial_complete_quest", objective.text);
        TestScene.Open("ixnenex_tradeguild");
        var menu = BuildingInteractionMenu.activeMenu;
        // Selecting the row first makes the guide speak; the test waits for that line before
        // choosing it.
        TestScene.Rows<BuildingOptionUI>(menu).First(o => o.caption.text == "complete_quest").OnSelect();
        TestScene.Until(() => menu.fillingText.message.text == "ash_take_letter");
        TestScene.Choose("complete_quest");
        Assert.Equal("tutorial_sell_objective", objective.text);
        // One wood is put in the hold so there is something to sell.
        session.getPlayerShip().mainShipContainer.Add("res_wood", 1, 20);
        TestScene.Open("ixnenex_tradepost");
        TestScene.Choose("start_item_purchase");
        // Clicks slot 0's "1" button in the container panel, which must move the tutorial to
        // TASK_SELL_DONE.
        IslandTests.Slot(scene.sceneControls.containerControls, 0, "1").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(GameSession.TUTORIAL_STEP.TASK_SELL_DONE, session.tutorialStep);

        // The next landing after the sale ends the tutorial, and the objective display then shows
        // the goal's progress.
        TestScene.Visit(map.capitalIsland);
        Assert.Equal(GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY, session.tutorialStep);
        Assert.Equal(map.gamemodeSettings.wincondition.getProgress(session), Object.FindObjectOfType<ObjectiveInfoDisplay>().displayText.text);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void APlainWorldGeneratedAfterACampaignHasNoAbandonedBuilding()
    {
        // Islands are built one per cell, column by column, so an island's id is its cell.
        int cell = TestScene.Campaign().currentMap.islands.First(i => i.tiles.Any(t => t is HouseTileStruct && ((HouseTileStruct)t).abandoned)).islandId;
        GameMap map;
        do // a plain world with a city on the campaign's abandoned cell
            map = MapGenerator.Generate(10, 10, new GameMap.MapSettings { wincondition = new GatherGoldWincondition(15000, true) });
        while (!map.islands[cell].tiles.Any(t => t is TradePostTileStruct || t is HouseTileStruct || t is ShipVendorTileStruct));
        // No trade post, house or ship vendor anywhere may be abandoned.
        Assert.DoesNotContain(map.islands.SelectMany(i => i.tiles), t => t is TradePostTileStruct && ((TradePostTileStruct)t).abandoned
            || t is HouseTileStruct && ((HouseTileStruct)t).abandoned || t is ShipVendorTileStruct && ((ShipVendorTileStruct)t).abandoned);
    }

    [Fact]
    public void EachModesWorldHoldsItsGoalsLandmarks()
    {
        TestScene.Begin();
        Program.Common();
        // Six modes, each with its map size, goal and the landmarks its world must contain.
        var modes = new[] {
            new { size = 10, goal = (Wincondition)new MultipleConditions(4), landmarks = new[] { "ixnenex_lighthouse", "ixnenex_hugefish", "ixnenex_shipwreck", "ixnenex_wisemen", "ixnenex_botanical", "ixnenex_griette_merchant", "ixnenex_griette_builder" } },
            new { size = 8, goal = (Wincondition)new BuildLighthouseWincondition(5, true), landmarks = new[] { "ixnenex_lighthouse" } },
            new { size = 8, goal = (Wincondition)new SupplyInnsCondition(8, true), landmarks = new[] { "ixnenex_inn" } },
            new { size = 8, goal = (Wincondition)new FeedTheMonsterCondition(800, true), landmarks = new[] { "ixnenex_hugefish" } },
            new { size = 8, goal = (Wincondition)new GatherGoldWincondition(15000, true), landmarks = new string[0] },
            new { size = 16, goal = new Wincondition(Wincondition.ConditionType.NONE, 0, true), landmarks = new string[0] },
        };
        foreach (var mode in modes)
        {
            var map = MapGenerator.Generate(mode.size, mode.size, new GameMap.MapSettings { wincondition = mode.goal });
            var types = map.islands.SelectMany(i => i.tiles).Select(t => t.buildingType).ToList();
            // At least size squared islands, each island found at its own id, and exactly one
            // island on the capital's position.
            Assert.True(map.islands.Count >= mode.size * mode.size);
            Assert.All(map.islands, i => Assert.Same(i, map.islands[i.islandId]));
            Assert.Single(map.islands, i => i.mapPos == map.capitalIsland.mapPos);
            Assert.All(mode.landmarks, landmark => Assert.Contains(landmark, types));
            // Only the size 10 campaign world has a shipwreck.
            Assert.Equal(mode.size == 10, types.Contains("ixnenex_shipwreck"));
            // Inn count: the inns goal's targetProgress (8); otherwise 4 for size 10 and 2 for the
            // rest, e.g. 2 for the monster goal at size 8.
            Assert.Equal(mode.goal is SupplyInnsCondition ? mode.goal.targetProgress : mode.size == 10 ? 4 : 2, types.Count(t => t == "ixnenex_inn"));
        }
    }
}
