using System.Linq;
using NorviVan;
using NorviVan.Host;
using NorviVan.LevelScripts;
using NorviVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class QuestTests
{
    static GameScene g;
    static QuestRunner runner;

    /// <summary>
    /// The game scene with the level data (a "rod" upgrade), these quests and the story part the
    /// host builds; Luna stands at the boat. With saved, the profile saved in that data folder.
    /// </summary>
    static void Scene(string quests, string saved = null)
    {
        TestScene.Begin();
        if (saved != null)
        {
            EngineHost.DataPath = saved;
            TestScene.LoadProfile().data.SetSession(0);
        }
        g = TestScene.Game(s => {
            Story.Build(s.canvas, s.controls, "<QuestList xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'><quests>" + quests + "</quests></QuestList>")
                .transform.position = new Vector3(0, -60);
            var rod = ScriptableObject.CreateInstance<UpgradeDescription>();
            rod.id = "rod";
            s.controls.GetComponent<LevelData>().upgades.items = new[] { rod };
        });
        runner = QuestRunner.current;
    }

    static string Quest(string id, string state, string steps, string character = "Luna") =>
        $"<Quest id='{id}' defaultState='{state}'><character>{character}</character><steps><shortDescription>{id}</shortDescription><longDescription>{id}</longDescription><ChildSteps>{steps}</ChildSteps></steps></Quest>";

    static string Step(string type, string attributes) => $"<QuestStep xsi:type='{type}' {attributes}/>";

    static void Load(params string[] items)
    {
        foreach (var id in items)
            g.boat.Items.Add(g.items.GetItem(id), 1);
    }

    static string[] Texts(DataItemContainer list, string child = null) =>
        list.transform.Cast<Transform>().Select(t => (child == null ? t : t.Find(child)).GetComponent<TextMeshProUGUI>().text).ToArray();

    static void Give(string character = "Luna")
    {
        var actions = new DialogActions();
        runner.GetDialogActions(character, actions);
        actions.menuActions.Single(a => a.message == "quest.give_items").action();
    }

    static DialogBox Box => g.effects.messageWindow.GetComponent<DialogBox>();

    /// <summary>
    /// Lets the box type its text out, then submits the selected answer.
    /// </summary>
    static void Answer()
    {
        EngineHost.RunFrames(120);
        TestScene.Submit();
        EngineHost.RunFrames(2);
    }

    [Fact]
    public void QuestStepsRunInTurnAndReachTheSideListJournalAndLevel()
    {
        Scene(Quest("Greeting", "Started", "<QuestStep xsi:type='ParallelQuestStep' stepId='work'><ChildSteps>"
            + Step("ItemQuestStep", "stepId='fish' itemType='Fish' receiver='Luna' count='2'")
            + "<QuestStep stepId='dock'><shortDescription>dock</shortDescription><longDescription>dock</longDescription></QuestStep></ChildSteps></QuestStep>"
            + Step("GiveMoneyStep", "amount='20'") + Step("UpgradeSetStep", "upgrade='rod' level='2'") + Step("TutorialStep", "kind='Resources'")));
        var dock = TestScene.Inactive("Dock").AddComponent<Interactable>();
        var moored = new GameObject("MooredBoat");
        var mooring = TestScene.Inactive("Mooring").AddComponent<BoatEnable>();
        mooring.transform.position = new Vector3(50, 0);
        mooring.boat = moored;
        mooring.dockInteractable = dock;
        mooring.quest = "Greeting";
        mooring.step = "work";
        var shop = TestScene.Inactive("Shop").AddComponent<InteractableEnabler>();
        shop.quest = "Greeting";
        shop.step = "root";
        foreach (var go in new[] { dock.gameObject, mooring.gameObject, shop.gameObject })
            go.SetActive(true);
        EngineHost.RunFrames(2);
        Assert.False(dock.enabled);
        Assert.False(shop.GetComponent<Interactable>().enabled);
        var side = g.controls.questMenu.smallView.itemList;
        Assert.Equal(new[] { "Greeting", "item.fish", "dock" }, Texts(side));

        // Fish in the hold show as pending before they are handed over; surplus stays aboard.
        Load("perch", "perch", "perch");
        Assert.Equal("<color=#15ad4b>(2)</color>0/\u200B2", Texts(side, "Progress")[1]);
        Give();
        Assert.Equal(1, g.boat.Items.AmountAvailable("perch"));
        EngineHost.RunFrames(30);
        Assert.Equal(new[] { "Greeting", "dock" }, Texts(side));

        // The journal pages through the characters with quests: Luna's quest with its steps.
        EngineHost.Press("Quest");
        EngineHost.RunFrames(2);
        Assert.Equal(QuestWindow.DisplayMode.Window, g.controls.questMenu.CurrentDisplayMode);
        Assert.Equal("character.header.Luna", g.controls.questMenu.name.text);
        Assert.Equal(new[] { "Greeting", "item.fish", "dock" }, Texts(g.controls.questMenu.itemList));
        Assert.Equal("2/\u200B2", Texts(g.controls.questMenu.itemList, "Progress")[1]);
        EngineHost.Press("Quest");
        EngineHost.RunFrames(2);
        Assert.False(g.controls.questMenu.gameObject.activeSelf);

        // The last parallel step runs the hidden steps in one go, up to the banner.
        runner.SetFlag(runner.GetQuest("Greeting"), "dock", 1);
        Assert.True(dock.enabled);
        Assert.Equal(20, Profile.GetSession().money);
        Assert.Equal(2, Profile.GetSession().upgrades.CurrentUpgradeLevel("rod"));
        Assert.Equal(QuestState.State.Started, runner.States.GetState("Greeting").progress);
        EngineHost.RunFrames(60);
        Assert.Equal(50f, moored.transform.position.x, 3);
        Assert.Equal("banner.resources", g.effects.itemGainedWindow.text.text);
        TestScene.Cancel();
        Assert.Equal(QuestState.State.Finished, runner.States.GetState("Greeting").progress);
        Assert.True(shop.GetComponent<Interactable>().enabled);
        Assert.Equal(4, Profile.GetSession().questStates.GetFlag("Greeting", "root"));
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void TalkingToLunaTypesHerGreetingAndRunsTheChosenAnswer()
    {
        Scene(Quest("Greeting", "Started", Step("ItemQuestStep", "stepId='fish' itemType='Fish' receiver='Luna' count='2'"))
            + Quest("Harbour", "Unlocked", Step("ItemQuestStep", "stepId='wood' itemId='wood' receiver='Luna'")));
        Load("perch");
        EngineHost.RunFrames(2);

        // The answers are gathered from the providers; the text is typed letter by letter.
        EngineHost.Press("Interact");
        EngineHost.RunFrames(5);
        Assert.True(Box.gameObject.activeSelf);
        Assert.Same(runner.characterDescriptions.items[0].portrait, Box.portrait.sprite);
        Assert.Equal(new[] { "quest.give_items" }, Texts(Box.responseList));
        const string header = "<b><color=orange>character.header.Luna</color></b> ";
        Assert.InRange(Box.message.text.Length, header.Length + 1, header.Length + 3);
        TestScene.Submit();
        EngineHost.RunFrames(2);
        Assert.Equal(header + "character.greeting.Luna", Box.message.text);
        Assert.True(Box.gameObject.activeSelf);
        Assert.Equal(QuestState.State.Started, runner.States.GetState("Harbour").progress);

        // Cancelling the choice runs nothing.
        EngineHost.RunFrames(30);
        TestScene.Cancel();
        EngineHost.RunFrames(2);
        Assert.False(Box.gameObject.activeSelf);
        Assert.Equal(1, g.boat.Items.AmountAvailable("perch"));

        // Too few fish: Luna asks to come back with the rest, then takes what there is.
        EngineHost.Press("Interact");
        Answer();
        Assert.Equal(0, runner.States.GetFlag("Greeting", "fish"));
        EngineHost.RunFrames(120);
        Assert.Equal(header + "quest.come_back_with_rest", Box.message.text);
        TestScene.Submit();
        EngineHost.RunFrames(2);
        Assert.False(Box.gameObject.activeSelf);
        Assert.Equal(1, runner.States.GetFlag("Greeting", "fish"));
        Assert.Equal(0, g.boat.Items.AmountAvailable("perch"));
        Assert.True(g.boat.GetComponent<BoatPlayerInput>().enabled);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void FinishingTheChosenStepOffersTheEndOfTheDemoAndReturnsToTheMainMenu()
    {
        Scene(Quest("Harbour", "Started", Step("ItemQuestStep", "stepId='wood' itemId='wood' receiver='Luna'")));
        EngineHost.RegisterScene("MainMenu", () => { });
        Profile.GetData().PrepareNewSession(0, false);
        g.controls.gameObject.AddComponent<GameSessionLoader>();
        var demo = Story.End(g.canvas, "Harbour", "wood");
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
    public void TalkingStartsOnlyTheUnlockedQuestsOfThatCharacterAndFinishedOnesStayFinished()
    {
        Scene(Quest("Greeting", "Unlocked", Step("GiveMoneyStep", "amount='5'")) + Quest("Later", "Locked", Step("GiveMoneyStep", "amount='7'"))
            + Quest("Gull", "Unlocked", Step("GiveMoneyStep", "amount='9'"), "Gull"));
        Load("perch");
        EngineHost.RunFrames(2);
        Assert.Equal(0, Profile.GetSession().money);
        var side = new System.Collections.Generic.List<ActiveStepDescription>();
        runner.GetActiveSteps(side, true);
        Assert.DoesNotContain(side, s => s.quest.id == "Later");

        // Luna's unlocked quest starts and pays at once; the locked one and the gull's stay.
        EngineHost.Press("Interact");
        EngineHost.RunFrames(2);
        Assert.Equal(5, Profile.GetSession().money);
        Assert.Equal(new[] { QuestState.State.Finished, QuestState.State.Locked, QuestState.State.Unlocked },
            new[] { "Greeting", "Later", "Gull" }.Select(id => runner.States.GetState(id).progress).ToArray());
        // With the greeting finished Luna buys the hold; nothing pays twice.
        Assert.Equal(new[] { "luna.sell_items" }, Texts(Box.responseList));
        Answer();
        Assert.Equal(15, Profile.GetSession().money);
        Assert.Equal(QuestState.State.Finished, runner.States.GetState("Greeting").progress);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void AReloadedSessionResumesAtTheActiveStepWithoutRepeatingEarlierOnes()
    {
        const string quests = "<Quest id='Greeting' defaultState='Started'><character>Luna</character><steps><ChildSteps>"
            + "<QuestStep stepId='dock'/><QuestStep xsi:type='GiveMoneyStep' amount='20'/>"
            + "<QuestStep xsi:type='ItemQuestStep' stepId='fish' itemType='Any' receiver='Luna'/></ChildSteps></steps></Quest>";
        Scene(quests);
        Profile.GetData().PrepareNewSession(0, false);
        EngineHost.RunFrames(2);
        runner.SetFlag(runner.GetQuest("Greeting"), "dock", 1);
        Assert.Equal(20, Profile.GetSession().money);
        Profile.getInstance().Save(true);

        Scene(quests, EngineHost.DataPath);
        var dock = TestScene.Inactive("Dock").AddComponent<Interactable>();
        var mooring = dock.gameObject.AddComponent<BoatEnable>();
        mooring.dockInteractable = dock;
        mooring.quest = "Greeting";
        mooring.step = "dock";
        dock.gameObject.SetActive(true);
        Load("wood");
        EngineHost.RunFrames(2);
        Assert.True(dock.enabled);
        Assert.Equal(20, Profile.GetSession().money);
        Give();
        Assert.Equal(QuestState.State.Finished, runner.States.GetState("Greeting").progress);
        Assert.Null(EngineHost.LastException);
    }
}
