// Job 6: days and weeks pass: production, crafting, inns, houses, cooldowns, the wandering
// islands, the weekly upkeep and the bazaar's demand.
using System.Linq;
using UnityEngine;
using Xunit;

public class DayTests
{
    [Fact]
    public void DaysProduceCraftAndPayThenTheNewWeekChargesUpkeepAfterTheSummary()
    {
        var session = TestScene.Session();
        var island = TestScene.OwnForest(session);
        var storage = TestScene.Build<StorageTileStruct>(island, "ixnenex_storage");
        TestScene.Build<LumberjackTileStruct>(island, "ixnenex_lumberjack");
        TestScene.Build<LumberMillTileStruct>(island, "ixnenex_lumbermill");
        var inn = (InnTileStruct)session.currentMap.islands.SelectMany(i => i.tiles).First(t => t is InnTileStruct);
        inn.breadStored = 4;
        inn.juiceStored = 2;
        var carrot = (CarrotTileStruct)session.currentMap.islands.SelectMany(i => i.tiles).First(t => t is CarrotTileStruct);
        carrot.daysLeft = 3;
        var house = (HouseTileStruct)session.currentMap.islands.SelectMany(i => i.tiles).First(t => t is HouseTileStruct);
        session.economy.IncreaseSupply("res_wood", 30);
        int supply = session.economy.bazaarSupply["res_wood"];

        // Half a day sailed, then a day spent on an island: the scene settles it on its start.
        session.timer.Advance(5f);
        session.dailyActionTaken = true;
        var controls = TestScene.Navigation();
        Assert.False(session.dailyActionTaken);
        Assert.Equal(1, session.timer.day);
        // The woodcutter's log went into storage and the mill sawed it into two planks; the inn
        // served its guests.
        Assert.Equal(0, storage.inventory.CountAmount("res_wood"));
        Assert.Equal(2, storage.inventory.CountAmount("res_lumber"));
        Assert.Equal(150 + 94, TestScene.Gold());
        Assert.Equal(1, inn.trustRating);

        // Sailing on to the week's end: the summary lists the upkeep, pauses time once open and
        // charges it when closed.
        controls.mapWindow.AdvanceMoveTime(40f);
        Assert.Equal(0, session.timer.day);
        Assert.Equal(1, session.timer.week);
        // Each weekday passed once: the carrot's cooldown ran out, the houses grew on their day.
        Assert.Equal(0, carrot.daysLeft);
        Assert.InRange(house.peoplePresent, 1, 2);
        var week = controls.newWeekDisplay;
        var ship = session.getPlayerShip();
        int crew = 5 * ship.crew, upkeep = ship.maintenanceCost, islands = 2 + 4 * 3;
        Assert.Equal((-crew).ToString(), week.crewSalaries.text);
        Assert.Equal((-islands).ToString(), week.baseMaintenanceFees.text);
        Assert.Equal((-(crew + upkeep + islands)).ToString(), week.totalExpenses.text);
        int gold = TestScene.Gold();
        EngineHost.RunFrames(30);
        Assert.Equal(0f, Time.timeScale);
        week.Close();
        EngineHost.RunFrames(30);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(gold - crew - upkeep - islands, TestScene.Gold());
        Assert.Equal(supply - Mathf.RoundToInt(supply * 0.15f), session.economy.bazaarSupply["res_wood"]);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void OnTheCampaignMapTheWisemenCircleAndTheFishGodDriftsAsTheFeedingGoalAdvances()
    {
        var session = TestScene.Campaign();
        var map = session.currentMap;
        var wisemen = map.islands.Single(i => i.islandType == IslandMapStruct.IslandType.Wisemen);
        var orbit = (WisemenTileStruct)wisemen.tiles[0];
        var fish = map.islands.Single(i => i.islandType == IslandMapStruct.IslandType.HugeFish);
        var start = fish.mapPos;
        map.ConnectToTimeEvents();
        session.GetMajorGoal(Wincondition.ConditionType.FEED_THE_MONSTER).progress = 400;

        float angle = orbit.angle;
        session.timer.Advance(10.5f);
        Assert.InRange(orbit.angle - angle, 10f, 20f);
        // On its ellipse around the centre: angle 0 is straight along y.
        Assert.Equal(orbit.centerPosX + Mathf.Sin(orbit.angle * Mathf.Deg2Rad) * orbit.rotationRadiusX, wisemen.mapPos.x, 3);
        Assert.Equal(orbit.centerPosY + Mathf.Cos(orbit.angle * Mathf.Deg2Rad) * orbit.rotationRadiusY, wisemen.mapPos.y, 3);
        // Half fed, the fish god comes 10 a day towards 40 % of the map's width, and no further.
        float stop = map.GetMapW() * 0.8f * 0.5f;
        Assert.Equal(start.x + 10, fish.mapPos.x);
        session.timer.Advance(10f * 200);
        Assert.InRange(fish.mapPos.x, stop, stop + 10);
        Assert.Equal(start.y, fish.mapPos.y);
    }

    [Fact]
    public void WithoutTheSummaryTheWeekIsChargedAtOnceAndGoingBrokeByItCallsOnTheBank()
    {
        var session = TestScene.Session();
        Profile.getInstance().settings.showWeeklySummary = false;
        var bank = (BankTileStruct)session.currentMap.getIslandsWithBuilding("ixnenex_bank")[0].tiles[0];
        var controls = TestScene.Navigation();
        var defeat = Object.FindObjectOfType<MajorGameEvents>().defeatMenu;
        session.resources.ChangeMoneyBy(10 - TestScene.Gold());

        controls.mapWindow.AdvanceMoveTime(50.5f);
        var ship = session.getPlayerShip();
        int owed = 5 * ship.crew + ship.maintenanceCost - 10;
        Assert.False(controls.newWeekDisplay.gameObject.activeSelf);
        // Broke by the upkeep: the bank (not in debt) pays out 500 and books twice that as a loan.
        Assert.Equal(500 - owed, TestScene.Gold());
        Assert.Equal(-1000, bank.investment);
        Assert.True(defeat.gameObject.activeSelf);
        Assert.Equal("defeat_message_bank_loan", defeat.defeatMessage.text);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void ProductionStopsAtItsLimitInStorageAndCraftingTakesOnlyWhatTheLimitLeaves()
    {
        var session = TestScene.Session();
        var island = TestScene.OwnForest(session);
        var storage = TestScene.Build<StorageTileStruct>(island, "ixnenex_storage");
        var jack = TestScene.Build<LumberjackTileStruct>(island, "ixnenex_lumberjack");
        var mill = TestScene.Build<LumberMillTileStruct>(island, "ixnenex_lumbermill");
        jack.Upgrade();
        mill.Upgrade();
        jack.SetProductionLimit("res_wood", 6);
        mill.SetProductionLimit("res_lumber", 3);
        storage.inventory.Add("res_wood", 5, 20);
        storage.inventory.Add("res_lumber", 2, 20);
        session.currentMap.ConnectToTimeEvents();

        session.timer.Advance(10.5f);
        // Two logs cut, one stored up to the limit of 6; the mill, limited to 3 planks, takes one
        // log for the one plank left below the limit.
        Assert.Equal(3, storage.inventory.CountAmount("res_lumber"));
        Assert.Equal(5, storage.inventory.CountAmount("res_wood"));
    }
}
