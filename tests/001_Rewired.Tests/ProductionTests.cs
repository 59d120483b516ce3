// Job 15: production buildings' toggles, limit sliders and goods-per-day cards.
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks production toggles, limit sliders and goods-per-day cards, both in a building's menu and
/// on the world map's island card.
/// </summary>
public class ProductionTests
{
    // The amounts a goods card (or storage card) lists.
    static string[] Amounts(Component card)
    {
        // Reads the first text under each InfoDayDisplay in child order, e.g. "off" for a good
        // whose production is toggled off.
        return card.GetComponentsInChildren<InfoDayDisplay>().Select(d => d.GetComponentInChildren<TextMeshProUGUI>().text).ToArray();
    }

    [Fact]
    public void ToolWorkshopTogglesBottlesOffAndItsGearLimitHoldsProductionUntilLifted()
    {
        var session = TestScene.Session();
        var island = TestScene.OwnForest(session);
        var storage = TestScene.Build<StorageTileStruct>(island, "ixnenex_storage");
        var workshop = TestScene.Build<ToolWorkshopTileStruct>(island, "ixnenex_tool_workshop");
        // Five glass and two ingots are stocked for the workshop to use.
        storage.inventory.Add("res_glass", 5, 20);
        storage.inventory.Add("res_iron_ingot", 2, 20);
        TestScene.Visit(island);
        TestScene.Open("ixnenex_tool_workshop");
        var menu = BuildingInteractionMenu.activeMenu;
        // Two goods cards, bottles first and gears second.
        Assert.Equal(new[] { "per_day_counter", "per_day_counter" }, Amounts(menu.producedGoods));

        // The bottle toggle: the card shows bottles off.
        TestScene.Choose("bottle_production_status");
        Assert.False(workshop.bottleProductionOn);
        Assert.Equal(new[] { "off", "per_day_counter" }, Amounts(menu.producedGoods));

        // The gear slider down to no stack at all: a limit of 0.
        var sliders = TestScene.Rows<LimitSliderUI>(menu);
        // Slider 1 is the gear limit; at its maximum it reads "production_limit_max".
        Assert.Equal("production_limit_max", sliders[1].limitTextValue.text);
        sliders[1].limitSlider.value = 0;
        Assert.Equal(0, workshop.getProductionLimit("res_gear"));
        Assert.Equal("0", sliders[1].limitTextValue.text);
        // Days pass (at sea, where the map hears the timer).
        session.currentMap.ConnectToTimeEvents();
        session.timer.Advance(10.5f);
        // With bottles off and the gear limit at 0, nothing is used up over 10.5 timer units:
        // glass stays 5, ingots 2, gears 0.
        Assert.Equal(5, storage.inventory.CountAmount("res_glass"));
        Assert.Equal(2, storage.inventory.CountAmount("res_iron_ingot"));
        Assert.Equal(0, storage.inventory.CountAmount("res_gear"));

        // Back to the top: unlimited again, and an ingot becomes three gears the next day.
        sliders[1].limitSlider.value = sliders[1].limitSlider.maxValue;
        // The slider's top value maps back to MAX_LIMIT_INDICATOR, the unlimited limit.
        Assert.Equal(ProductionTileStruct.MAX_LIMIT_INDICATOR, workshop.getProductionLimit("res_gear"));
        session.timer.Advance(10f);
        // Ten more units: ingots go 2 to 1 and gears 0 to 3, while bottles stay 0 because their
        // toggle is still off.
        Assert.Equal(1, storage.inventory.CountAmount("res_iron_ingot"));
        Assert.Equal(3, storage.inventory.CountAmount("res_gear"));
        Assert.Equal(0, storage.inventory.CountAmount("res_bottle"));
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void EveryProductionBuildingHasALimitSliderPerGoodAndEachToggleTurnsOneGoodOff()
    {
        var session = TestScene.Session();
        var island = TestScene.OwnForest(session);
        // Fifteen production types are built on one owned island.
        var types = new[] { "ixnenex_forge", "ixnenex_lumbermill", "ixnenex_lumberjack", "ixnenex_iron_quarry", "ixnenex_stone_quarry",
            "ixnenex_gem_quarry", "ixnenex_sand_digging", "ixnenex_oven", "ixnenex_windmill", "ixnenex_alchemist", "ixnenex_spice_gatherer",
            "ixnenex_wheat_farm", "ixnenex_apple_garden", "ixnenex_tea_gatherer", "ixnenex_tool_workshop" };
        foreach (var type in types)
            TestScene.Build<ProductionTileStruct>(island, type);
        TestScene.Visit(island);
        foreach (var tile in island.tiles.OfType<ProductionTileStruct>())
        {
            TestScene.Open(tile.buildingType);
            var menu = BuildingInteractionMenu.activeMenu;
            var goods = tile.getGoodsProduced();
            // Every good must have a positive amount; the type is the failure message, naming the
            // building.
            Assert.All(goods, g => Assert.True(g.amount > 0, tile.buildingType));
            // Sorted icon names are compared, so sliders may come in any order but must match the
            // goods one to one.
            Assert.Equal(goods.Select(g => ResourceLoader.activeLoader.GetResource(g.id).icon.name).OrderBy(n => n), TestScene.Rows<LimitSliderUI>(menu).Select(s => s.limitIcon.sprite.name).OrderBy(n => n));
            var toggles = TestScene.Rows<BuildingOptionUI>(menu).Select(o => o.caption.text).Where(c => c.EndsWith("_production_status")).ToList();
            for (int i = 0; i < toggles.Count; i++)
            {
                TestScene.Choose(toggles[i]);
                // After the i-th toggle exactly i+1 cards read "off", so each toggle turns off a
                // good not already off.
                Assert.Equal(i + 1, Amounts(menu.producedGoods).Count(t => t == "off"));
            }
            menu.CloseMenuNoCallback();
            // Closes without the callback and lets frames pass before the next building's menu
            // opens.
            EngineHost.RunFrames(30);
        }
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void TheWorldMapsIslandCardShowsTheStorageAndEachBuildingsGoodsPerDay()
    {
        var session = TestScene.Session();
        var island = TestScene.OwnForest(session);
        island.visited = true;
        TestScene.Build<StorageTileStruct>(island, "ixnenex_storage").inventory.Add("res_tea", 7, 20);
        TestScene.Build<ToolWorkshopTileStruct>(island, "ixnenex_tool_workshop").gearProductionOn = false;
        TestScene.Build<TeaGathererTileStruct>(island, "ixnenex_tea_gatherer").peopleAssigned = 0;
        var map = TestScene.Navigation().mapWindow;
        var card = map.islandInfoDisplay;
        map.DisplayIslandInfo(island.islandId, true, true);
        // The storage card lists the one stack, seven tea.
        Assert.Equal(new[] { "7" }, Amounts(card.GetComponentInChildren<StorageInfoDisplay>()));
        // The workshop's gears are off; the tea gatherer has no staff.
        var production = card.GetComponentsInChildren<ProductionBuildingDisplay>();
        // The cards follow build order: the workshop (gears off) first, then the tea gatherer
        // shown "off" because it has no staff.
        Assert.Equal(new[] { "per_day_counter", "off" }, Amounts(production[0]));
        Assert.Equal(new[] { "off" }, Amounts(production[1]));
        Assert.Null(EngineHost.LastException);
    }
}
