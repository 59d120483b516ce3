/*
 * Plays campaign quests end to end through the island scene: each test lands with TestScene.Visit,
 * opens a building's menu, picks an option by its caption key and accepts the offer. It then
 * checks quest steps, flags, gold, the ship's hold and faction standing on the session. Afford
 * tops up the hold and purse to cover a cost list before anything is built. Accept clicks the
 * offer's first button and runs frames, and NewGameTests' tutorial test calls it too. Every test
 * ends by asserting EngineHost.LastException is null, so an engine error raised during any frame
 * fails it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class QuestTests
{
    // Gives the ship and purse what these costs ask for.
    static void Afford(GameSession s, ResourceCostHint.ResourceCostRecord[] costs)
    {
        foreach (var c in costs)
            if (c.rType == ResourceCostHint.ResourceCostRecord.resType.item)
                s.getPlayerShip().mainShipContainer.Add(c.id, c.amount, 100);
            else
                s.resources.ChangeMoneyBy(c.amount);
    }

    // Presses the quest offer's accept button.
    internal static void Accept()
    {
        // The button at row 0, column 0 accepts; frames then run so the quest window's result
        // settles.
        LocalMapScene.instance.questWindow.menu.GetButtonObject(0, 0).GetComponent<Button>().onClick.Invoke();
        EngineHost.RunFrames(30);
    }

    [Fact]
    public void AshsSupplyQuestIsTakenAtTheGuildItsStepsPassAsTheIslandIsBoughtAndBuiltOnAndTheDeliveryEndsIt()
    {
        var session = TestScene.Campaign();
        var map = session.currentMap;
        // A guild on an island whose first tile is biome 0.
        var guild = map.islands.First(i => i.tiles[0].biome == 0 && i.HasTile("ixnenex_tradeguild"));
        TestScene.Visit(guild);
        TestScene.Open("ixnenex_tradeguild");
        Assert.Contains("quest_5_name_menu", TestScene.Options());
        TestScene.Choose("quest_5_name_menu");
        Assert.Equal("ash_build_building_quest_name", LocalMapScene.instance.questWindow.questData.questName.text);
        Accept();
        var quest = session.GetQuest("sck");
        Assert.True(session.hasFlag("0"));
        TestScene.Open("ixnenex_tradeguild");
        // Once accepted, the guild stops offering the quest.
        Assert.DoesNotContain("quest_5_name_menu", TestScene.Options());

        // Buying a sand island (up for sale) and building on it pass the steps one by one.
        var sand = map.islands.First(i => i.HasTile("ixnenex_sandpit"));
        // Ownership None puts the island up for sale, and gold is raised by exactly ISLAND_PRICE.
        sand.ownership = IslandMapStruct.Ownership.None;
        session.resources.ChangeMoneyBy(ResourceGatheringSceneControls.ISLAND_PRICE);
        var scene = TestScene.Visit(sand);
        scene.sceneControls.bottomActionMenu.manageIslandButton.onClick.Invoke();
        EngineHost.RunFrames(30);
        // The manage button opens a modal; its left button buys the island, passing step 1.
        ModalMenu.currentMenu.PressLeft();
        EngineHost.RunFrames(30);
        Assert.Equal(1, quest.currentStep);
        // Each of the three buildings passes one step, ending on step 4 with the guild as target.
        foreach (var building in new[] { "ixnenex_sand_digging", "ixnenex_forge", "ixnenex_tool_workshop" })
        {
            Afford(session, BuildingRequirements.POSSIBLE_BUILDINGS[building].costs);
            scene.sceneControls.Build(building);
        }
        Assert.Equal(4, quest.currentStep);
        Assert.Equal(guild.islandId, quest.GetTargetIslandId());

        // Ash takes the bottles at her guild and pays.
        session.getPlayerShip().mainShipContainer.Add("res_bottle", 10, 20);
        int gold = session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
        TestScene.Visit(guild);
        TestScene.Open("ixnenex_tradeguild");
        TestScene.Choose("complete_quest");
        Assert.Null(session.GetQuest("sck"));
        Assert.Equal(0, session.getPlayerShip().mainShipContainer.CountAmount("res_bottle"));
        // Delivering the bottles pays 2000 gold, takes all ten, raises the captain to level 2 and
        // sets the quest achievement.
        Assert.Equal(gold + 2000, session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
        Assert.Equal(2, session.captain.captainExp.getLevel());
        Assert.True(GoalTests.Achieved("achievement_quest_completed"));
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void OrasWorkshopAppearsWhereHerQuestLeadsAndRebuildingItAfterBringingHerEndsTheQuest()
    {
        var session = TestScene.Campaign();
        TestScene.Visit(session.currentMap.islands.First(i => i.HasTile("ixnenex_ship_workshop")));
        TestScene.Open("ixnenex_ship_workshop");
        TestScene.Choose("quest_8_name_menu");
        Accept();
        var quest = session.GetQuest("yv1");
        // The quest's target island is the city where the workshop tile was added last, on the
        // quest's target tile.
        var city = session.currentMap.islands[quest.targetIslandId];
        var workshop = Assert.IsType<OrasWorkshopTileStruct>(city.tiles.Last());
        Assert.Equal(quest.GetTargetTileId(), workshop.tileId);

        TestScene.Visit(city);
        TestScene.Open("ixnenex_ora_workshop");
        // Delivering Ora passes step 1.
        TestScene.Choose("deliver_ora");
        Assert.Equal(1, quest.currentStep);
        Afford(session, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_ORA_WORKSHOP.COMPLETION_COSTS);
        // Gold is read after Afford, so the +400 check measures only what finishing the quest
        // changes.
        int gold = session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
        TestScene.Open("ixnenex_ora_workshop");
        TestScene.Choose("build_building");
        Assert.True(workshop.isBuilt);
        Assert.Null(session.GetQuest("yv1"));
        Assert.True(session.hasFlag("9"));
        Assert.Equal(gold + 400, session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
        // The rebuild uses up all the wood in the hold.
        Assert.Equal(0, session.getPlayerShip().mainShipContainer.CountAmount("res_wood"));
        TestScene.Open("ixnenex_ora_workshop");
        // The rebuilt workshop's first option is a ship upgrade.
        Assert.Equal("start_ship_upgrade", TestScene.Options()[0]);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void MailboxesBuiltAtGuildsForTheMailboxQuestAndDonatedGoodsRaiseTheGuildsReputationAndRank()
    {
        GameSession session;
        System.Collections.Generic.List<IslandMapStruct> guilds;
        // Regenerates campaigns until two islands on biome 1 have guild tiles also on biome 1; a
        // missing guild gives null and is skipped.
        do // a map with at least two red guilds
        {
            session = TestScene.Campaign();
            guilds = session.currentMap.islands.Where(i => i.tiles[0].biome == 1 && i.GetFirstTileWithType("ixnenex_tradeguild", false)?.biome == 1).Take(2).ToList();
        } while (guilds.Count < 2);
        // Ends the tutorial and adds flag "6" before the post office is visited.
        session.SetStep(GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY);
        session.flagList.Add("6");
        TestScene.Visit(session.currentMap.islands.First(i => i.HasTile("ixnenex_postoffice")));
        TestScene.Open("ixnenex_postoffice");
        TestScene.Choose("mailbox_install_quest");
        Accept();
        var quest = session.GetQuest("mbx");
        var faction = session.currentMap.factions.availableFactions["ixnenex_tradeguild_1"];

        // Each mailbox costs iron and lumber and brings 200 reputation; the second completes the
        // first biome's step and the guilds' first rank.
        foreach (var guild in guilds)
        {
            var scene = TestScene.Visit(guild);
            TestScene.Open("ixnenex_tradeguild");
            // Each mailbox is paid with five iron ingots and five lumber.
            Afford(session, new[] { new ResourceCostHint.ResourceCostRecord(5, ResourceCostHint.ResourceCostRecord.resType.item, "res_iron_ingot"),
                new ResourceCostHint.ResourceCostRecord(5, ResourceCostHint.ResourceCostRecord.resType.item, "res_lumber") });
            TestScene.Choose("build_mailbox");
            Assert.True(((TradeGuildTileStruct)guild.GetFirstTileWithType("ixnenex_tradeguild")).hasMailbox);
            Assert.True(scene.islandRenderer.getTileWithType("ixnenex_tradeguild").GetComponent<TradeGuild>().mailbox.activeSelf);
            Assert.True(FactionPanel.activeFactionPanel.gameObject.activeSelf);
            Assert.Equal(0, session.getPlayerShip().mainShipContainer.CountAmount("res_lumber"));
        }
        Assert.Equal(1, quest.currentStep);
        Assert.Equal(1, faction.relationshipLevel);
        // After the second mailbox the guild is at rank 1 with its score at 0.
        Assert.Equal(0, faction.relationshipScore);

        // Goods put in the donation box count one point each.
        session.getPlayerShip().mainShipContainer.Add("res_wood", 20, 20);
        TestScene.Open("ixnenex_tradeguild");
        TestScene.Choose("donate_goods");
        var box = LocalMapScene.instance.sceneControls.containerControls;
        var hold = session.getPlayerShip().mainShipContainer;
        // Finds the hold slot with the wood; the donation panel's buttons are indexed the same
        // way.
        int slot = Enumerable.Range(0, hold.storageCapacity).First(i => hold.GetItemAt(i) != null && hold.GetItemAt(i).key == "res_wood");
        box.panels[0].GetComponentsInChildren<Button>()[slot].onClick.Invoke();
        box.closeButton.onClick.Invoke();
        EngineHost.RunFrames(30);
        // Twenty wood gives twenty reputation points and empties the hold of wood.
        Assert.Equal(20, faction.relationshipScore);
        Assert.Equal(0, hold.CountAmount("res_wood"));

        // At the new rank the guild's next task is a harder delivery, paying two tickets.
        TestScene.Visit(guilds[0]);
        TestScene.Open("ixnenex_tradeguild");
        TestScene.Choose("take_guild_task");
        // The rank 1 guild task pays two tickets.
        Assert.Equal("2", LocalMapScene.instance.questWindow.questData.ticketReward.text);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void AshsLetterArrivesOnLandingWithTheMailMarkerAndReadingItOpensHerMedicineQuest()
    {
        var session = TestScene.Campaign();
        var map = session.currentMap;
        // Sixteen islands without the wise men are marked visited and the crew limit raised before
        // the landing.
        foreach (var island in map.islands.Where(i => !i.HasTile("ixnenex_wisemen")).Take(16))
            island.visited = true;
        session.getPlayerShip().maxCrew = 20;
        var scene = TestScene.Visit(map.islands.First(i => i.HasTile("ixnenex_postoffice")));
        // Ora's letter about a larger ship comes with the wreck appearing.
        Assert.Equal(new[] { 0, 9 }, session.playerMail.Select(m => m.key));
        Assert.Equal(ShipWreckChickenTileStruct.ISLAND_STATUS.SHIPWRECKED, ((ShipWreckChickenTileStruct)map.getIslandsWithBuilding("ixnenex_shipwreck")[0].tiles[0]).status);
        var marker = scene.islandRenderer.getTileWithType("ixnenex_postoffice").GetComponent<MailChecker>().newMailSprite;

        // Letters are read one at a time; the marker goes once none is left unread.
        var letter = scene.sceneControls.tutorialIntroMenu;
        foreach (var text in new[] { "ash_visit_me_letter", "ora_shipwreck_mail" })
        {
            Assert.True(marker.gameObject.activeSelf);
            TestScene.Open("ixnenex_postoffice");
            TestScene.Choose("check_mail");
            // RunUntil gives up after 300 frames and returns whether the text appeared.
            Assert.True(EngineHost.RunUntil(() => letter.message.text == text, 300));
            letter.Close();
            EngineHost.RunFrames(30);
        }
        Assert.True(session.playerMail.All(m => m.wasRead));
        // Reading both letters sets flag "4" and hides the marker.
        Assert.True(session.hasFlag("4"));
        Assert.False(marker.gameObject.activeSelf);

        // Ash's medicine quest is now offered by the red guilds; it first leads to the wise men.
        TestScene.Visit(map.islands.First(i => i.tiles[0].biome == 1 && i.HasTile("ixnenex_tradeguild")));
        TestScene.Open("ixnenex_tradeguild");
        TestScene.Choose("quest_4_name_menu");
        Accept();
        // Accepting Ash's quest sets flag "5".
        Assert.True(session.hasFlag("5"));
        TestScene.Visit(map.islands.First(i => i.HasTile("ixnenex_wisemen")));
        TestScene.Open("ixnenex_wisemen");
        TestScene.Choose("visit_island_generic");
        // Visiting the wise men passes step 1 of the quest and sets flag "1".
        Assert.Equal(1, session.GetQuest("med").currentStep);
        Assert.True(session.hasFlag("1"));
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void TheTutorialLetterLeadsToAGuildIslandWhoseTradePostSellsWood()
    {
        // A map with guild islands holding trade posts: the offer loops until it finds one.
        var session = TestScene.Campaign();
        // The tutorial is set to the step where the post office offers the letter.
        session.SetStep(GameSession.TUTORIAL_STEP.GET_GUILD_TASK_WAIT);
        TestScene.Visit(session.currentMap.islands.First(i => i.HasTile("ixnenex_postoffice")));
        TestScene.Open("ixnenex_postoffice");
        TestScene.Choose("letter_delivery_task");
        Accept();
        var target = session.currentMap.islands[session.questList[0].GetTargetIslandId()];
        // The letter's target tile is a trade guild, and that island's trade post must sell wood.
        Assert.Equal("ixnenex_tradeguild", target.tiles[session.questList[0].GetTargetTileId()].buildingType);
        Assert.Contains(((TradePostTileStruct)target.GetFirstTileWithType("ixnenex_tradepost")).tradeableItems, i => i.key == "res_wood");
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void TheWrecksPeopleComeAboardWithTheRescueQuestAndLandingThemBringsTheEgg()
    {
        var session = TestScene.Campaign();
        var map = session.currentMap;
        var wreck = map.getIslandsWithBuilding("ixnenex_shipwreck")[0];
        var site = (ShipWreckChickenTileStruct)wreck.tiles[0];
        // The wreck is set to SHIPWRECKED and the crew limit to 21 before landing.
        site.status = ShipWreckChickenTileStruct.ISLAND_STATUS.SHIPWRECKED;
        session.getPlayerShip().maxCrew = 21;
        TestScene.Visit(wreck);
        TestScene.Open("ixnenex_shipwreck");
        TestScene.Choose("quest_15_name");
        Accept();
        Assert.Equal(ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN, site.status);
        // Accepting moves the wreck to WAITING_FOR_CHICKEN; flag "SE" is only set once the people
        // are landed.
        Assert.False(session.hasFlag("SE"));

        var haven = map.islands[session.GetQuest("swq").GetTargetIslandId()];
        TestScene.Visit(haven);
        // Opens whatever building is on the target island's first tile.
        TestScene.Open(haven.tiles[0].buildingType);
        TestScene.Choose("complete_quest");
        Assert.True(session.hasFlag("SE"));
        Assert.Null(EngineHost.LastException);
    }
}
