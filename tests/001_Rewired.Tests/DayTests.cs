using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine;
using Xunit;

public class DayTests
{
    static int Gold(GameSession s) { return s.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD); }

    // The world map, entered from an island: its start settles a day spent there.
    static NavigationSceneControls Navigation()
    {
        SceneManager.LoadScene("NavigationScene");
        EngineHost.RunFrames(60);
        return NavigationSceneControls.instance;
    }

    [Fact]
    public void DaysProduceCraftAndPayThenTheNewWeekChargesUpkeepAfterTheSummary()
    {
        var session = TestScene.Session();
        var island = session.currentMap.islands.First(i => i.islandType == IslandMapStruct.IslandType.Forest);
        island.ownership = IslandMapStruct.Ownership.ByPlayer;
        var storage = TestScene.Build<StorageTileStruct>(island, "ixnenex_storage");
        TestScene.Build<LumberjackTileStruct>(island, "ixnenex_lumberjack");
        TestScene.Build<LumberMillTileStruct>(island, "ixnenex_lumbermill");
        var inn = (InnTileStruct)session.currentMap.islands.SelectMany(i => i.tiles).First(t => t is InnTileStruct);
        inn.breadStored = 4;
        inn.juiceStored = 2;
        session.economy.IncreaseSupply("res_wood", 30);
        int supply = session.economy.bazaarSupply["res_wood"];

        // Half a day sailed, then a day spent on an island: the scene settles it on its start.
        session.timer.Advance(5f);
        session.dailyActionTaken = true;
        var controls = Navigation();
        Assert.False(session.dailyActionTaken);
        Assert.Equal(1, session.timer.day);
        // The woodcutter's log went into storage and the mill sawed it into two planks; the inn
        // served its guests.
        Assert.Equal(0, storage.inventory.CountAmount("res_wood"));
        Assert.Equal(2, storage.inventory.CountAmount("res_lumber"));
        Assert.Equal(150 + 94, Gold(session));
        Assert.Equal(1, inn.trustRating);

        // Sailing on to the week's end: the summary lists the upkeep, pauses time once open and
        // charges it when closed.
        session.getPlayerShip().TotalRefill();
        controls.mapWindow.MoveTowardsWithRouteDrawn(new Vector2(session.currentMap.GetMapW(), session.currentMap.GetMapH()));
        Assert.True(EngineHost.RunUntil(() => controls.newWeekDisplay.gameObject.activeSelf, 3000));
        Assert.Equal(0, session.timer.day);
        Assert.Equal(1, session.timer.week);
        var week = controls.newWeekDisplay;
        Assert.True(week.gameObject.activeSelf);
        var ship = session.getPlayerShip();
        int crew = 5 * ship.crew, upkeep = ship.maintenanceCost, islands = 2 + 4 * 3;
        Assert.Equal((-crew).ToString(), week.crewSalaries.text);
        Assert.Equal((-islands).ToString(), week.baseMaintenanceFees.text);
        Assert.Equal((-(crew + upkeep + islands)).ToString(), week.totalExpenses.text);
        int gold = Gold(session);
        EngineHost.RunFrames(30);
        Assert.Equal(0f, Time.timeScale);
        week.Close();
        EngineHost.RunFrames(30);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(gold - crew - upkeep - islands, Gold(session));
        Assert.Equal(supply - Mathf.RoundToInt(supply * 0.15f), session.economy.bazaarSupply["res_wood"]);
    }

    [Fact]
    public void OnTheCampaignMapTheWisemenCircleAndTheFishGodDriftsAsTheFeedingGoalAdvances()
    {
        var session = TestScene.Session();
        session.AssignMap(MapGenerator.Generate(10, 10, new GameMap.MapSettings { wincondition = new MultipleConditions(4) }));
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
    public void WithoutTheSummaryTheWeekIsChargedAtOnceAndGoingBrokeAsksTheBankForABailout()
    {
        var session = TestScene.Session();
        Profile.getInstance().settings.showWeeklySummary = false;
        var events = TestScene.Inactive<MajorGameEvents>("MajorGameEvents");
        events.defeatMenu = TestScene.Inactive<DefeatMenu>("DefeatMenu");
        events.defeatMenu.defeatMenuContainer = Program.Node("Container", events.defeatMenu.transform);
        events.defeatMenu.defeatMenu = Program.Rows(events.defeatMenu.defeatMenuContainer, null, events.defeatMenu.BackToMenu);
        events.defeatMenu.defeatMessage = TestScene.Text("Message", events.defeatMenu.transform);
        events.gameObject.SetActive(true);
        var bank = (BankTileStruct)session.currentMap.getIslandsWithBuilding("ixnenex_bank")[0].tiles[0];
        var controls = Navigation();
        session.resources.ChangeMoneyBy(10 - Gold(session));

        session.timer.Advance(50.5f);
        var ship = session.getPlayerShip();
        int owed = 5 * ship.crew + ship.maintenanceCost - 10;
        Assert.False(controls.newWeekDisplay.gameObject.activeSelf);
        // Broke by the upkeep: the bank (not in debt) pays out 500 and books twice that as a loan.
        Assert.Equal(500 - owed, Gold(session));
        Assert.Equal(-1000, bank.investment);
        Assert.True(events.defeatMenu.gameObject.activeSelf);
        Assert.Equal("defeat_message_bank_loan", events.defeatMenu.defeatMessage.text);
    }
}
