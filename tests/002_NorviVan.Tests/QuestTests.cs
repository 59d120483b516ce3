using System.Linq;
using NorviVan;
using NorviVan.Host;
using NorviVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The story's quests in the game scene the host builds: Luna's greeting (her rod), her fish (two
/// fish for 20 coins and a banner) and her harbour (wood, then the end of the demo).
/// </summary>
public class QuestTests
{
    static SceneControls c;
    static QuestRunner runner;

    /// <summary>
    /// The game scene loaded for a new session in slot 0 (the profile saved in that data folder when given).
    /// </summary>
    static void Level(string saved = null)
    {
        TestScene.Launch();
        if (saved != null)
            EngineHost.DataPath = saved;
        var profile = TestScene.LoadProfile(saved == null);
        profile.justLaunched = false;
        if (saved == null)
            profile.PrepareNewSession(0, true);
        else
            profile.data.SetSession(0);
        SceneManager.LoadScene(GameLevel.Name);
        EngineHost.RunFrames(3);
        c = SceneControls.current;
        runner = QuestRunner.current;
    }

    static void Load(string id, int count = 1) => c.boat.Items.Add(c.itemDB.GetItem(id), count);

    static string[] Texts(DataItemContainer list, string child = null) =>
        list.transform.Cast<Transform>().Select(t => (child == null ? t : t.Find(child)).GetComponent<TextMeshProUGUI>().text).ToArray();

    static void Give()
    {
        var actions = new DialogActions();
        runner.GetDialogActions("Luna", actions);
        actions.menuActions.Single(a => a.message == "quest.give_items").action();
    }

    static DialogBox Box => UIFlyingEffects.instance.messageWindow.GetComponent<DialogBox>();
    static ItemGainedBanner Banner => UIFlyingEffects.instance.itemGainedWindow;

    /// <summary>
    /// The player walks to Luna and talks to her.
    /// </summary>
    static void Talk()
    {
        var reach = c.playerOnTheGround.GetComponent<Interactor>();
        EngineHost.SetAxis(0, -1);
        Assert.True(EngineHost.RunUntil(() => reach.CurrentInteractable != null, 120));
        EngineHost.SetAxis(0, 0);
        EngineHost.Press("Interact");
        EngineHost.RunFrames(5);
    }

    /// <summary>
    /// Lets the box type its text out, then submits this answer.
    /// </summary>
    static void Answer(string answer)
    {
        EngineHost.RunFrames(120);
        EventSystem.current.SetSelectedGameObject(Box.responseList.transform.Cast<Transform>().Single(t => t.GetComponent<TextMeshProUGUI>().text == answer).gameObject);
        TestScene.Submit();
        EngineHost.RunFrames(2);
    }

    [Fact]
    public void QuestStepsRunInTurnAndReachTheSideListJournalAndLevel()
    {
        Level();
        var pole = GameObject.Find("FlagPole").GetComponent<Interactable>();
        Assert.False(pole.enabled);
        var side = c.questMenu.smallView.itemList;
        Assert.Equal(new[] { "quest.fish", "item.fish" }, Texts(side).Take(2));

        // Fish in the hold show as pending before they are handed over; surplus stays aboard.
        Load("perch", 3);
        Assert.Equal("<color=#15ad4b>(2)</color>0/\u200B2", Texts(side, "Progress")[1]);

        // The journal pages through the characters with quests: Luna's quests with their steps.
        EngineHost.Press("Quest");
        EngineHost.RunFrames(2);
        Assert.Equal(QuestWindow.DisplayMode.Window, c.questMenu.CurrentDisplayMode);
        Assert.Equal("character.header.Luna", c.questMenu.name.text);
        // Quests not yet started show as unknown.
        Assert.Equal(new[] { "quest.unknown", "quest.fish.long", "item.fish", "quest.unknown" }, Texts(c.questMenu.itemList).Take(4));
        Assert.Equal("0/\u200B2", Texts(c.questMenu.itemList, "Progress")[2]);
        EngineHost.Press("Quest");
        EngineHost.RunFrames(2);
        Assert.False(c.questMenu.gameObject.activeSelf);

        Give();
        Assert.Equal(1, c.boat.Items.AmountAvailable("perch"));
        Assert.True(pole.enabled);
        Assert.Equal(20, Profile.GetSession().money);
        EngineHost.RunFrames(30);
        Assert.DoesNotContain("item.fish", Texts(side));

        // The quest ends when its banner is closed.
        Assert.Equal("banner.resources", Banner.text.text);
        Assert.Equal(QuestState.State.Started, runner.States.GetState("Fish").progress);
        TestScene.Cancel();
        Assert.Equal(QuestState.State.Finished, runner.States.GetState("Fish").progress);
        Assert.Equal(3, Profile.GetSession().questStates.GetFlag("Fish", "root"));
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void TalkingToLunaStartsHerQuestsTypesHerGreetingAndRunsTheChosenAnswer()
    {
        Level();
        Load("perch");
        Assert.Equal(QuestState.State.Unlocked, runner.States.GetState("Greeting").progress);

        // Her unlocked quests start: the greeting gives the rod and its banner. The answers are
        // gathered from the providers; the text is typed letter by letter.
        Talk();
        Assert.Equal(QuestState.State.Started, runner.States.GetState("Harbour").progress);
        Assert.Equal(1, Profile.GetSession().upgrades.CurrentUpgradeLevel(UPGRADE_IDS.FISHING_ENABLED));
        Assert.Equal("banner.fishing_rod", Banner.text.text);
        Assert.True(Box.gameObject.activeSelf);
        Assert.Same(runner.characterDescriptions.items[0].portrait, Box.portrait.sprite);
        Assert.Equal(new[] { "shop.upgrades", "quest.give_items" }, Texts(Box.responseList));
        const string header = "<b><color=orange>character.header.Luna</color></b> ";
        Assert.InRange(Box.message.text.Length, header.Length + 1, header.Length + 3);
        TestScene.Submit();
        EngineHost.RunFrames(2);
        Assert.Equal(header + "character.greeting.Luna", Box.message.text);
        Assert.True(Box.gameObject.activeSelf);

        // Cancelling the choice runs nothing.
        EngineHost.RunFrames(30);
        TestScene.Cancel();
        EngineHost.RunFrames(2);
        Assert.False(Box.gameObject.activeSelf);
        Assert.Equal(1, c.boat.Items.AmountAvailable("perch"));

        // With the greeting's banner closed the greeting is done.
        TestScene.Cancel();
        Assert.Equal(QuestState.State.Finished, runner.States.GetState("Greeting").progress);
        Talk();

        // Too few fish: Luna asks to come back with the rest, then takes what there is.
        Answer("quest.give_items");
        Assert.Equal(0, runner.States.GetFlag("Fish", "fish"));
        EngineHost.RunFrames(120);
        Assert.Equal(header + "quest.come_back_with_rest", Box.message.text);
        TestScene.Submit();
        EngineHost.RunFrames(2);
        Assert.False(Box.gameObject.activeSelf);
        Assert.Equal(1, runner.States.GetFlag("Fish", "fish"));
        Assert.Equal(0, c.boat.Items.AmountAvailable("perch"));
        Assert.True(c.playerOnTheGround.GetComponent<GroundPlayerInput>().enabled);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void FinishingTheHarbourOffersTheEndOfTheDemoAndReturnsToTheMainMenu()
    {
        Level();
        var demo = Object.FindObjectOfType<NorviVan.LevelScripts.EndOfDemo>();
        Talk();
        TestScene.Cancel();
        TestScene.Cancel();
        Load("wood");
        EngineHost.RunFrames(2);

        Give();
        var confirm = demo.confirmWindow;
        Assert.True(confirm.gameObject.activeSelf);
        Assert.Equal("endofdemo.do_you_want_end", confirm.label.text);
        confirm.Cancel();
        Assert.False(demo.endScreen.gameObject.activeSelf);

        // Declined, the end stays on offer in Luna's dialog.
        var actions = new DialogActions();
        runner.GetDialogActions("Luna", actions);
        actions.menuActions.Single(a => a.message == "demo.end_demo").action();
        confirm.Accept();
        Assert.True(demo.endScreen.gameObject.activeSelf);
        EngineHost.RunFrames(10);
        Assert.InRange(demo.background.color.a, 0.05f, 0.95f);
        TestScene.Submit();
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 120));
        Assert.Equal(1, TestScene.LoadProfile().data.sessions[0].questStates.GetFlag("Harbour", "wood"));
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void AReloadedSessionResumesAtTheActiveStepWithoutRepeatingEarlierOnes()
    {
        Level();
        Load("perch", 2);
        Give();
        Assert.Equal(20, Profile.GetSession().money);
        Profile.getInstance().Save(true);

        // The banner step comes back; the money is not paid again.
        Level(EngineHost.DataPath);
        Assert.True(GameObject.Find("FlagPole").GetComponent<Interactable>().enabled);
        Assert.Equal(20, Profile.GetSession().money);
        Assert.True(Banner.gameObject.activeSelf);
        Assert.Equal("banner.resources", Banner.text.text);
        TestScene.Cancel();
        Assert.Equal(QuestState.State.Finished, runner.States.GetState("Fish").progress);
        Assert.Equal(20, Profile.GetSession().money);
        Assert.Null(EngineHost.LastException);
    }
}
