/*
 * Drives a session through its win and loss conditions: the gold goal, the campaign's chain of
 * goals and bankruptcy. Each test sets up the state, then sets the goal or sends messages through
 * the ObserverEngine. It then checks the goal's progress, the menus that open and the achievements
 * granted. The victory and defeat menus are pressed, and frames run until the main menu scene
 * loads.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GoalTests
{
    static int Gold(GameSession s) { return s.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD); }

    /// <summary>
    /// Reads the first ObjectiveInfoDisplay found, so it throws if no objective display exists.
    /// </summary>
    static string Objective() { return Object.FindObjectOfType<ObjectiveInfoDisplay>().displayText.text; }

    public static bool Achieved(string name) { return EngineHost.HasSteamAchievement(name); }

    // Presses the first button of an open overlay menu.
    static void Press(GamepadMultiRowMenu menu)
    {
        // Invoking onClick on the button in row 0, column 0 skips the input system and acts at
        // once.
        menu.GetButtonObject(0, 0).GetComponent<Button>().onClick.Invoke();
    }

    [Fact]
    public void TheGoldGoalFollowsTheBalanceAndReachingItOpensTheVictoryMenuWhoseExitSavesAndLeaves()
    {
        var session = TestScene.Session();
        // The chained assignment makes goal and the map's win condition the same object, so
        // goal.progress tracks the live balance.
        var goal = session.currentMap.gamemodeSettings.wincondition = new GatherGoldWincondition(1000, true);
        session.SetStep(GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY);
        TestScene.Visit(session.currentMap.capitalIsland);
        Assert.Equal("gold_goal_progress", Objective());
        Assert.Equal(150, goal.progress);

        // 150 + 600 = 750; progress is the balance itself.
        session.resources.ChangeMoneyBy(600);
        Assert.Equal(750, goal.progress);
        // 750 + 300 = 1050 passes the 1000 target: the achievement is granted at once, but the
        // menu needs frames to open.
        session.resources.ChangeMoneyBy(300);
        var victory = Object.FindObjectOfType<MajorGameEvents>().victoryMenu;
        Assert.True(Achieved("achievement_got_rich"));
        EngineHost.RunFrames(60);
        Assert.True(MenuManager.currentManager.isOpen(victory));
        Press(victory);
        // RunUntil gives up after 300 frames and returns false, so a scene that never loads fails
        // the assert.
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenuScene", 300));
        Assert.True(session.currentMap.gamemodeSettings.wincondition.triggered);
        Assert.True(System.IO.File.Exists(Profile.SAVE_FILE_PATH));
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void EachCampaignGoalMetIsMarkedAndTheNextRevealedSelectedUntilTheFourthEndsTheCampaignWithItsSlideshow()
    {
        var session = TestScene.Campaign();
        session.SetStep(GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY);
        var campaign = (MultipleConditions)session.currentMap.gamemodeSettings.wincondition;
        // Only goal 0 is revealed and selected, so the jump of the selection to index 3 below
        // comes from meeting it.
        campaign.allConditions[0].revealed = true;
        campaign.currentlySelectedConditionIndex = 0;
        // A visited inn at full trust counts as supplied when the scene starts.
        var inn = session.currentMap.getIslandsWithBuilding("ixnenex_inn")[0];
        inn.visited = true;
        ((InnTileStruct)inn.GetFirstTileWithType("ixnenex_inn", false)).trustRating = 4;
        TestScene.Visit(session.currentMap.capitalIsland);
        // The inn goal counts the supplied inn as soon as the visit starts its scene.
        Assert.Equal(1, campaign.allConditions[1].progress);
        var engine = SingletonTemplate<ObserverEngine>.instance;

        // The lighthouse is rebuilt: its goal is marked, and the gold goal, still revealed, is next.
        var build = new ObserverEngine.ObserverMessage("buildprogress");
        build.data[0] = 5;
        engine.SendGameMessage("lighthouse", build);
        Assert.True(campaign.allConditions[0].triggered);
        Assert.True(session.hasFlag("LR"));
        Assert.Equal(3, campaign.currentlySelectedConditionIndex);
        // The description adds the count of goals met, here 1 of 5.
        Assert.Equal("objective_campaign_name (1/5)", campaign.getModeDescription(session));

        var apples = new ObserverEngine.ObserverMessage("apples");
        apples.data[0] = 800;
        engine.SendGameMessage("monster", apples);
        session.resources.ChangeMoneyBy(15000);
        // The apples sent to the monster channel and 15000 gold bring the count of goals met to 3,
        // still short of the campaign's end.
        Assert.Equal(3, campaign.progress);
        // GameObject.Find returns null when nothing matches, which Unity's implicit bool reads as
        // false.
        Assert.False(GameObject.Find("CampaignVictoryMenu"));

        // The garden restored is the fourth: the HUD is hidden and the ending slides play, then the
        // game saves and returns to the main menu.
        engine.SendGameMessage("botanical", new ObserverEngine.ObserverMessage("br"));
        Assert.True(GameObject.Find("CampaignVictoryMenu"));
        Assert.False(GameObject.Find("BottomMenu"));
        var slides = Object.FindObjectOfType<CampaignVictoryMenu>();
        Assert.True(EngineHost.RunUntil(() => slides.fillText.message.text == "ending_quote_1", 600));
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenuScene", 2000));
        Assert.True(campaign.triggered);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void BankruptcyIsBailedOutOnceByTheBankThenEndsTheGameAndTheSectorGoalHidesTheObjective()
    {
        var session = TestScene.Session();
        session.currentMap.gamemodeSettings.wincondition = new Wincondition(Wincondition.ConditionType.GO_TO_SECTOR, 1, true);
        var ship = session.getPlayerShip();
        // With fuel and gold both at zero, the depot offers bankruptcy.
        ship.AddFuel(-ship.currentFuel);
        session.resources.ChangeMoneyBy(-Gold(session));
        var bank = (BankTileStruct)session.currentMap.getIslandsWithBuilding("ixnenex_bank")[0].tiles[0];
        var depot = session.currentMap.islands.First(i => i.HasTile("ixnenex_fueldepot"));
        TestScene.Visit(depot);
        Assert.False(Object.FindObjectOfType<ObjectiveInfoDisplay>());
        var defeat = Object.FindObjectOfType<MajorGameEvents>().defeatMenu;

        TestScene.Open("ixnenex_fueldepot");
        TestScene.Choose("action_declare_bankrupcy");
        // The bailout leaves exactly 500 gold and books -1000 on the bank, which is then in debt.
        Assert.Equal(500, Gold(session));
        Assert.Equal(-1000, bank.investment);
        Assert.Equal("defeat_message_bank_loan", defeat.defeatMessage.text);
        Assert.True(Achieved("achievement_too_big_to_fail"));
        // Pressing the defeat menu after a bailout only closes it; play goes on.
        Press(defeat.defeatMenu);
        EngineHost.RunFrames(30);
        Assert.False(defeat.gameObject.activeSelf);

        // Broke again with the bank in debt: the game is over.
        session.resources.ChangeMoneyBy(-500);
        TestScene.Open("ixnenex_fueldepot");
        TestScene.Choose("action_declare_bankrupcy");
        Assert.Equal("defeat_message", defeat.defeatMessage.text);
        Press(defeat.defeatMenu);
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenuScene", 300));
        // Leaving after the final defeat marks the session as no longer started.
        Assert.False(session.gameStarted);
        Assert.Null(EngineHost.LastException);
    }
}
