// Job 15: production buildings' toggles, limit sliders and goods-per-day cards.
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class ProductionTests
{
    static IslandMapStruct OwnIsland(GameSession session)
    {
        var island = session.currentMap.islands.First(i => i.islandType == IslandMapStruct.IslandType.Forest);
        island.ownership = IslandMapStruct.Ownership.ByPlayer;
        return island;
    }

    // Opened as a click on the building's icon opens it.
    static void Open(BuildingInteractionMenu menu, IslandTileStruct tile)
    {
        menu.Init(BuildingProcessorFactory.GetTileProcessor(tile).getBuildingOptions());
        EngineHost.RunFrames(30);
    }

    static string[] Card(BuildingInteractionMenu menu)
    {
        return menu.producedGoods.GetComponentsInChildren<InfoDayDisplay>().Select(d => d.GetComponentInChildren<TextMeshProUGUI>().text).ToArray();
    }

    [Fact]
    public void ToolWorkshopTogglesBottlesOffAndItsGearLimitHoldsProductionUntilLifted()
    {
        var session = TestScene.Session();
        var island = OwnIsland(session);
        var storage = TestScene.Build<StorageTileStruct>(island, "ixnenex_storage");
        var workshop = TestScene.Build<ToolWorkshopTileStruct>(island, "ixnenex_tool_workshop");
        storage.inventory.Add("res_glass", 5, 20);
        storage.inventory.Add("res_iron_ingot", 2, 20);
        session.currentMap.ConnectToTimeEvents();
        var menu = TestScene.BuildingMenu();
        Open(menu, workshop);
        Assert.Equal(new[] { "per_day_counter", "per_day_counter" }, Card(menu));

        // The bottle toggle: the card shows bottles off.
        TestScene.Rows<BuildingOptionUI>(menu).First(o => o.caption.text == "bottle_production_status").OnClick();
        Assert.False(workshop.bottleProductionOn);
        Assert.Equal(new[] { "off", "per_day_counter" }, Card(menu));

        // The gear slider down to no stack at all: the limit is 0 gears.
        var sliders = TestScene.Rows<LimitSliderUI>(menu);
        Assert.Equal(2, sliders.Count);
        Assert.Equal("production_limit_max", sliders[1].limitTextValue.text);
        sliders[1].limitSlider.value = 0;
        sliders[1].OnValueChanged();
        Assert.Equal(0, workshop.getProductionLimit("res_gear"));
        Assert.Equal("0", sliders[1].limitTextValue.text);
        session.timer.Advance(10.5f);
        Assert.Equal(5, storage.inventory.CountAmount("res_glass"));
        Assert.Equal(2, storage.inventory.CountAmount("res_iron_ingot"));
        Assert.Equal(0, storage.inventory.CountAmount("res_gear"));

        // Back to the top: unlimited again, and an ingot becomes three gears the next day.
        sliders[1].limitSlider.value = sliders[1].limitSlider.maxValue;
        sliders[1].OnValueChanged();
        Assert.Equal(ProductionTileStruct.MAX_LIMIT_INDICATOR, workshop.getProductionLimit("res_gear"));
        session.timer.Advance(10f);
        Assert.Equal(1, storage.inventory.CountAmount("res_iron_ingot"));
        Assert.Equal(3, storage.inventory.CountAmount("res_gear"));
        Assert.Equal(0, storage.inventory.CountAmount("res_bottle"));
    }

    [Fact]
    public void EveryProductionBuildingHasALimitSliderPerGoodAndEachToggleTurnsOneGoodOff()
    {
        var session = TestScene.Session();
        var island = OwnIsland(session);
        var menu = TestScene.BuildingMenu();
        foreach (var type in new[] { "ixnenex_forge", "ixnenex_lumbermill", "ixnenex_lumberjack", "ixnenex_iron_quarry", "ixnenex_stone_quarry",
            "ixnenex_gem_quarry", "ixnenex_sand_digging", "ixnenex_oven", "ixnenex_windmill", "ixnenex_alchemist", "ixnenex_spice_gatherer",
            "ixnenex_wheat_farm", "ixnenex_apple_garden", "ixnenex_tea_gatherer", "ixnenex_tool_workshop" })
        {
            var tile = TestScene.Build<ProductionTileStruct>(island, type);
            Open(menu, tile);
            var goods = tile.getGoodsProduced();
            Assert.All(goods, g => Assert.True(g.amount > 0, type));
            Assert.Equal(goods.Select(g => ResourceLoader.activeLoader.GetResource(g.id).icon.name).OrderBy(n => n), TestScene.Rows<LimitSliderUI>(menu).Select(s => s.limitIcon.sprite.name).OrderBy(n => n));
            var toggles = TestScene.Rows<BuildingOptionUI>(menu).Where(o => o.caption.text.EndsWith("_production_status")).ToList();
            for (int i = 0; i < toggles.Count; i++)
            {
                TestScene.Rows<BuildingOptionUI>(menu).First(o => o.caption.text == toggles[i].caption.text).OnClick();
                Assert.Equal(i + 1, Card(menu).Count(t => t == "off"));
            }
        }
    }
}
