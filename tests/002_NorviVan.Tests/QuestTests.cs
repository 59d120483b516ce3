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
    static QuestCharacter luna;

    /// <summary>
    /// The game scene with the level data (a "rod" upgrade), these quests and the story part the
    /// host builds; Luna stands by the boat.
    /// </summary>
    static void Scene(string quests)
    {
        TestScene.Begin();
        g = TestScene.Game();
        var engine = TestScene.Inactive("Quests");
        runner = engine.AddComponent<QuestRunner>();
        var level = engine.AddComponent<LevelData>();
        level.items = g.items;
        level.upgades = ScriptableObject.CreateInstance<UpgradeDescriptions>();
        level.upgades.items = new[] { ScriptableObject.CreateInstance<UpgradeDescription>() };
        level.upgades.items[0].id = "rod";
        g.canvas.gameObject.SetActive(false);
        luna = Story.Build(g.canvas, g.controls, runner, "<QuestList xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'><quests>" + quests + "</quests></QuestList>");
        luna.transform.position = Vector3.zero;
        engine.SetActive(true);
        g.canvas.gameObject.SetActive(true);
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
}
