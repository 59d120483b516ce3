using NorviVan;
using NorviVan.Host;
using NorviVan.UI;
using UnityEngine;
using Xunit;

public class HarvestTests
{
    static GameObject Thing(string name, float x, uint mask = uint.MaxValue)
    {
        var go = Harbour.Thing(name, x);
        go.SetActive(false);
        go.GetComponent<Interactable>().mask = mask;
        return go;
    }

    static HarvestableBuilding Building(float x, uint mask = uint.MaxValue)
    {
        var building = Thing("Tree", x, mask).AddComponent<HarvestableBuilding>();
        building.itemId = "wood";
        building.maxCount = 3;
        building.addAmount = 2;
        building.addTime = 1;
        return building;
    }

    [Fact]
    public void BuildingsRefillAndHandOverTheirStockAndHeldDebrisIsCleared()
    {
        TestScene.Begin();
        EngineHost.SetLayerName(8, "Debris");
        var g = TestScene.Game(s => s.controls.GetComponent<QuestRunner>().questData =
            new TextAsset("<QuestList><quests><Quest id='harbour'><steps><ChildSteps><QuestStep stepId='clear'/></ChildSteps></steps></Quest></quests></QuestList>"));
        var check = TestScene.Inactive("HarbourCheck").AddComponent<DebrisQuestCheck>();
        check.GetComponent<BoxCollider2D>().size = new Vector2(100, 100);
        check.GetComponent<BoxCollider2D>().isTrigger = true;
        check.transform.position = new Vector3(0, -60);
        check.questId = "harbour";
        check.stepId = "clear";
        check.gameObject.SetActive(true);

        var building = Building(10);
        var crop = building.gameObject.AddComponent<TwoPartItemBuilding>();
        crop.harvestablePart = TestScene.Add<SpriteRenderer>("Crop", building.transform);
        building.gameObject.SetActive(true);
        var debris = Thing("Debris", -10).AddComponent<Debris>();
        debris.gameObject.layer = 8;
        debris.gameObject.AddComponent<SpriteRenderer>();
        debris.GetComponent<UniqueId>().id = "debris-1";
        debris.itemId = "wood";
        debris.possibleDebrisClearSounds = new[] { Resources.Load<AudioClip>("crack") };
        debris.debrisDeathEffect = EngineHost.NewPrefab("Splinters", typeof(SpriteRenderer));
        debris.gameObject.SetActive(true);

        // The building has no stock yet, so the debris is the one in reach: holding clears it.
        EngineHost.RunFrames(5);
        Assert.False(crop.harvestablePart.enabled);
        EngineHost.Hold("Interact");
        EngineHost.RunFrames(30);
        Assert.True(g.effects.progressBar.gameObject.activeSelf);
        Assert.InRange(g.effects.progressBar.filler.fillAmount, 0.4f, 0.6f);
        EngineHost.RunFrames(40);
        EngineHost.Release("Interact");
        Assert.False(debris.gameObject.activeSelf);
        Assert.False(g.effects.progressBar.gameObject.activeSelf);
        Assert.Contains("debris-1", Profile.GetSession().removedDebris);
        Assert.Equal(1, g.boat.Items.AmountAvailable("wood"));
        EngineHost.RunFrames(3);
        Assert.Equal(1, QuestRunner.current.States.GetFlag("harbour", "clear"));

        // Two items grow each second up to three; a tap takes them all into the hold.
        EngineHost.RunFrames(60);
        Assert.Equal(3, building.count);
        Assert.True(crop.harvestablePart.enabled);
        EngineHost.Press("Interact");
        EngineHost.RunFrames(2);
        Assert.Equal(0, building.count);
        Assert.False(crop.harvestablePart.enabled);
        Assert.False(building.GetComponent<Interactable>().enabled);
        Assert.Equal(4, g.boat.Items.AmountAvailable("wood"));
        Assert.Equal(4, Profile.GetSession().totalItemsCollected["wood"]);

        // The gained item flies from the boat to the inventory button.
        var obtained = Object.FindObjectOfType<ItemObtained>();
        EngineHost.RunFrames(100);
        Assert.Equal(g.mainUI.inventoryButton.transform.position.x, obtained.movingPart.transform.position.x, 0);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void HelperBoatsHarvestOnlyWhatIsMarkedForThemAndSellAtHome()
    {
        TestScene.Begin();
        var g = TestScene.Game();
        Menus.Part("Helpers", null, typeof(HelperScheduler));
        // Interaction masks: 1 the ground player, 4 the water helpers.
        var field = Building(-300, 4);
        field.gameObject.SetActive(true);
        var garden = Building(300, 1);
        garden.gameObject.SetActive(true);
        var stop = Harbour.HelperStop(new Vector3(-100, -60));

        // One helper is launched from the stop; it rows to the marked building, takes what it
        // holds, and sells the load at home.
        EngineHost.RunFrame();
        var boat = stop.instance.GetComponent<HelperBoat>();
        Assert.Equal(new Vector3(-100, -60), boat.transform.position);
        var farthest = -100f;
        Assert.True(EngineHost.RunUntil(() => {
            farthest = Mathf.Max(farthest, boat.transform.position.x);
            return Profile.GetSession().money > 0;
        }, 1200));
        Assert.Equal(6, Profile.GetSession().money);
        Assert.True(boat.GetComponent<NorviVan.Inventory>().items.Empty());
        Assert.InRange(boat.transform.position.x, -103f, -97f);
        Assert.True(farthest < 200);
        Assert.Equal(3, garden.count);
        Assert.Same(stop.gameObject, boat.home);
        EngineHost.RunFrames(20);
        Assert.Equal("6", g.mainUI.moneyIndicator.text.text);
        Assert.Null(EngineHost.LastException);
    }
}
