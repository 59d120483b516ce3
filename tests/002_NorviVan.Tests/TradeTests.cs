using NorviVan;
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
        var luna = TestScene.Add<Luna>("Luna", null);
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
        Assert.False(window.descriptionBlock.activeSelf);
        var wood = window.itemContainer.transform.GetChild(1);
        Assert.Equal("wood", wood.GetComponent<InventoryItem>().GetItem().item.id);
        EventSystem.current.SetSelectedGameObject(wood.gameObject);
        Assert.True(window.descriptionBlock.activeSelf);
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
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void ShopSellsUpgradeLevelsUntilTheirMaximum()
    {
        TestScene.Begin();
        Profile.GetSession().money = 30;
        var g = TestScene.Game();
        var rod = ScriptableObject.CreateInstance<UpgradeDescription>();
        rod.id = "rod";
        rod.baseCost = 10;
        rod.levelCost = 15;
        rod.maxValue = 2;
        var upgrades = g.fishing.upgrades;
        upgrades.upgrades = new[] { new FishUpgrade { upgrade = rod, ruleModification = new FishingProcess.Rules { growthRate = 2, barSize = 0.2f } } };
        var shop = EngineHost.NewPrefab("Shop", typeof(RectTransform), typeof(SimpleMenu), typeof(UpgradeMenu)).GetComponent<UpgradeMenu>();
        shop.upgrades = upgrades;
        shop.itemContainer = TestScene.Add<DataItemContainer>("List", shop.transform, typeof(RectTransform), typeof(SelectedChildTracker));
        shop.container = shop.itemContainer.SelectionTracker;
        var row = EngineHost.NewPrefab("Row", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(SelectionReporter), typeof(UpgradeItem)).GetComponent<UpgradeItem>();
        row.label = row.GetComponent<TextMeshProUGUI>();
        row.price = TestScene.Add<TextMeshProUGUI>("Price", row.transform, typeof(RectTransform));
        shop.itemContainer.itemPrefab = row.gameObject;
        var keeper = TestScene.Add<MenuInteractable>("Shopkeeper", null);
        keeper.menuPrefab = shop.gameObject;
        keeper.canvas = g.canvas.GetComponent<Canvas>();
        keeper.menuLabel = "shop.upgrades";
        EngineHost.RunFrames(2);

        // The shopkeeper's dialog offers the shop; it opens listing the rod at its first price.
        var actions = new DialogActions();
        keeper.GetDialogActions("shopkeeper", actions);
        var open = Assert.Single(actions.menuActions);
        Assert.Equal("shop.upgrades", open.message);
        open.action();
        EngineHost.RunFrame();
        var menu = Object.FindObjectOfType<UpgradeMenu>();
        var item = menu.itemContainer.transform.GetChild(0);
        Assert.Equal("rod", item.GetComponent<UpgradeItem>().label.text);
        Assert.Equal("10", item.GetComponent<UpgradeItem>().price.text);
        EventSystem.current.SetSelectedGameObject(item.gameObject);

        // Buying raises the level and the price; the fishing rules follow the level.
        menu.OnSubmitUpgrade();
        var session = Profile.GetSession();
        Assert.Equal(20, session.money);
        Assert.Equal(1, session.upgrades.CurrentUpgradeLevel("rod"));
        Assert.Equal("25", item.GetComponent<UpgradeItem>().price.text);
        Assert.Equal(0.004f, upgrades.CalculateEffectiveConfig(session.upgrades).growthRate, 5);
        Assert.Equal(0.2f, upgrades.CalculateEffectiveConfig(session.upgrades).barSize);
        menu.OnSubmitUpgrade();
        Assert.Equal(20, session.money);
        Assert.Equal(1, session.upgrades.CurrentUpgradeLevel("rod"));

        // At its maximum the upgrade leaves the list; closing the shop removes it.
        session.money = 30;
        menu.OnSubmitUpgrade();
        Assert.Equal(5, session.money);
        Assert.Equal(2, session.upgrades.CurrentUpgradeLevel("rod"));
        Assert.Equal(0, menu.itemContainer.transform.childCount);
        EngineHost.RunFrames(20);
        Assert.Equal("5", g.mainUI.moneyIndicator.text.text);
        menu.GetComponent<SimpleMenu>().Close();
        EngineHost.RunFrame();
        Assert.Null(Object.FindObjectOfType<UpgradeMenu>());
        Assert.True(g.boat.GetComponent<BoatPlayerInput>().enabled);
        Assert.Null(EngineHost.LastException);
    }
}
