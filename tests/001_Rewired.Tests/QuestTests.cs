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
    static void Accept()
    {
        LocalMapScene.instance.questWindow.menu.GetButtonObject(0, 0).GetComponent<Button>().onClick.Invoke();
        EngineHost.RunFrames(30);
    }

    [Fact]
    public void AshsSupplyQuestIsTakenAtTheGuildItsStepsPassAsTheIslandIsBoughtAndBuiltOnAndTheDeliveryEndsIt()
    {
        var session = TestScene.Campaign();
        var map = session.currentMap;
        var guild = map.islands.First(i => i.tiles[0].biome == 0 && i.HasTile("ixnenex_tradeguild"));
        TestScene.Visit(guild);
        Assert.Null(EngineHost.LastException);
        TestScene.Open("ixnenex_tradeguild");
        Assert.Null(EngineHost.LastException);
        Assert.Contains("quest_5_name_menu", TestScene.Options());
        TestScene.Choose("quest_5_name_menu");
        Assert.Equal("ash_build_building_quest_name", LocalMapScene.instance.questWindow.questData.questName.text);
        Accept();
        var quest = session.GetQuest("sck");
        Assert.True(session.hasFlag("0"));
        TestScene.Open("ixnenex_tradeguild");
        Assert.DoesNotContain("quest_5_name_menu", TestScene.Options());

        // Buying a sand island (up for sale) and building on it pass the steps one by one.
        var sand = map.islands.First(i => i.HasTile("ixnenex_sandpit"));
        sand.ownership = IslandMapStruct.Ownership.None;
        session.resources.ChangeMoneyBy(ResourceGatheringSceneControls.ISLAND_PRICE);
        var scene = TestScene.Visit(sand);
        scene.sceneControls.bottomActionMenu.manageIslandButton.onClick.Invoke();
        EngineHost.RunFrames(30);
        ModalMenu.currentMenu.PressLeft();
        EngineHost.RunFrames(30);
        Assert.Equal(1, quest.currentStep);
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
        Assert.Equal(gold + 2000, session.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
        Assert.Equal(500, session.captain.captainExp.getExp() + session.captain.captainExp.getLevel() * 0, 3);
        Assert.Null(EngineHost.LastException);
    }
}
