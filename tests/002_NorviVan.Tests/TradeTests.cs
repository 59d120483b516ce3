using NorviVan;
using NorviVan.Host;
using NorviVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class TradeTests
{
    static void Load(GameScene g, params string[] items)
    {
        foreach (var id in items)
            g.boat.Items.Add(g.items.GetItem(id), 1);
    }

    [Fact]
    public void LunaBuysTheHoldOnceGreetedAndTheCounterCountsUp()
    {
        TestScene.Begin();
        var g = TestScene.Game();
        var luna = Object.FindObjectOfType<Luna>();
        Load(g, "perch", "perch", "wood");
        EngineHost.RunFrames(2);

        // Before the greeting is finished Luna buys nothing.
        var actions = new DialogActions();
        luna.GetDialogActions("luna", actions);
        Assert.Empty(actions.menuActions);
        Profile.GetSession().questStates.GetOrAddQuestState(new Quest("Greeting")).progress = QuestState.State.Finished;
        luna.GetDialogActions("luna", actions);
        var sell = Assert.Single(actions.menuActions);
        Assert.Equal("luna.sell_items", sell.message);

        // Every stack in the hold is paid its base value.
        sell.action();
        Assert.Equal(23, Profile.GetSession().money);
        Assert.True(g.boat.Items.Empty());
        Assert.Equal(0f, g.boat.Items.CurrentWeight);
        EngineHost.RunFrames(5);
        Assert.InRange(int.Parse(g.mainUI.moneyIndicator.text.text), 1, 22);
        EngineHost.RunFrames(20);
        Assert.Equal("23", g.mainUI.moneyIndicator.text.text);

        // With an empty hold there is nothing to offer.
        actions = new DialogActions();
        luna.GetDialogActions("luna", actions);
        Assert.Empty(actions.menuActions);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void InventoryWindowListsTheHoldAndDescribesTheChosenItem()
    {
        TestScene.Begin();
        var g = TestScene.Game();
        var window = g.controls.inventoryWindow;
        var go = window.gameObject;
        Load(g, "perch", "wood");
        EngineHost.RunFrames(2);

        EngineHost.Press("Inventory");
        EngineHost.RunFrames(2);
        Assert.True(go.activeSelf);
        Assert.Equal(2, window.itemContainer.transform.childCount);
        Assert.Equal("2/20", window.capacityText.text);
        // The first row is chosen and described; a move down chooses the next.
        Assert.True(window.descriptionBlock.activeSelf);
        Assert.Equal("perch", window.description.text);
        Program.Press("-UIVertical");
        EngineHost.RunFrames(2);
        Assert.Equal("wood", window.description.text);

        // The same button closes the window and hands control back to the boat.
        EngineHost.Press("Inventory");
        EngineHost.RunFrames(2);
        Assert.False(go.activeSelf);
        Assert.True(g.boat.GetComponent<BoatPlayerInput>().enabled);

        // It opens again: the press that opens it is not also read by the window it woke.
        EngineHost.Press("Inventory");
        EngineHost.RunFrames(2);
        Assert.True(go.activeSelf);
        Assert.True(window.GetComponent<SimpleMenu>().InputEnabled);
        // A cancel on the chosen row closes it as well.
        TestScene.Cancel();
        EngineHost.RunFrames(2);
        Assert.False(go.activeSelf);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void ShopSellsUpgradeLevelsUntilTheirMaximum()
    {
        TestScene.Begin();
        Profile.GetSession().money = 80;
        var g = TestScene.Game();
        var keeper = Object.FindObjectOfType<MenuInteractable>();
        EngineHost.RunFrames(2);

        // The shopkeeper's dialog offers the shop; it opens listing the level's upgrades at their first price.
        var actions = new DialogActions();
        keeper.GetDialogActions("shopkeeper", actions);
        var open = Assert.Single(actions.menuActions);
        Assert.Equal("shop.upgrades", open.message);
        open.action();
        EngineHost.RunFrame();
        var menu = Object.FindObjectOfType<UpgradeMenu>();
        var rows = menu.itemContainer.GetComponentsInChildren<UpgradeItem>();
        Assert.Equal(new[] { "building_enabled", "fishing_line" }, System.Array.ConvertAll(rows, r => r.label.text));
        Assert.Equal("50", rows[0].price.text);
        Assert.Same(rows[0].gameObject, EventSystem.current.currentSelectedGameObject);

        // Buying raises the level and the price; the fishing rules follow the level.
        Program.Press("-UIVertical");
        TestScene.Submit();
        var session = Profile.GetSession();
        Assert.Equal(50, session.money);
        Assert.Equal(1, session.upgrades.CurrentUpgradeLevel("fishing_line"));
        Assert.Equal("60", rows[1].price.text);
        Assert.Equal(0.004f, g.fishing.upgrades.CalculateEffectiveConfig(session.upgrades).escapeRate, 5);
        Assert.Equal(0.2f, g.fishing.upgrades.CalculateEffectiveConfig(session.upgrades).barSize);
        TestScene.Submit();
        Assert.Equal(50, session.money);
        Assert.Equal(1, session.upgrades.CurrentUpgradeLevel("fishing_line"));

        // At its maximum an upgrade leaves the list; building shows the HUD's build button.
        Program.Press("UIVertical");
        TestScene.Submit();
        Assert.Equal(0, session.money);
        Assert.Equal(1, session.upgrades.CurrentUpgradeLevel("building_enabled"));
        Assert.Equal("fishing_line", Assert.Single(menu.itemContainer.GetComponentsInChildren<UpgradeItem>()).label.text);
        Assert.True(g.mainUI.buildingButton.gameObject.activeSelf);
        EngineHost.RunFrames(20);
        Assert.Equal("0", g.mainUI.moneyIndicator.text.text);

        // Cancel closes the shop and removes it.
        EngineHost.RunFrame();
        TestScene.Cancel();
        EngineHost.RunFrame();
        Assert.Null(Object.FindObjectOfType<UpgradeMenu>());
        Assert.True(g.boat.GetComponent<BoatPlayerInput>().enabled);
        Assert.Null(EngineHost.LastException);
    }
}
