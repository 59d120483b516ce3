using NorviVan;
using NorviVan.Host;
using NorviVan.LevelScripts;
using NorviVan.UI;
using UnityEngine;
using Xunit;

/// <summary>
/// Clearing debris and harvesting the tree in the game scene the host builds: debris at x 180, the
/// tree at 340, a helper stop at 500.
/// </summary>
public class HarvestTests
{
    static SceneControls Level()
    {
        TestScene.Begin();
        var controls = GameLevel.Build();
        return controls;
    }

    [Fact]
    public void HeldDebrisIsClearedWhichClearsTheHarbourAndTheTreeRefillsAndHandsOverItsStock()
    {
        var controls = Level();
        var effects = UIFlyingEffects.instance;
        var lighthouse = GameObject.Find("Lighthouse").GetComponent<Interactable>();
        var keeper = lighthouse.GetComponent<BoatEnable>().boat.transform;
        var debris = GameObject.Find("Debris");
        var building = GameObject.Find("Tree").GetComponent<HarvestableBuilding>();
        var fruit = building.GetComponent<TwoPartItemBuilding>();
        building.maxCount = 3;
        building.addAmount = 2;
        building.addTime = 1;
        controls.CurrentControlTarget = SceneControls.ControlTarget.Boat;
        controls.boat.transform.position = new Vector3(180, -60);

        // Holding clears the debris; with it gone the harbour's step finishes.
        EngineHost.RunFrames(5);
        Assert.False(lighthouse.enabled);
        Assert.Equal(0, QuestRunner.current.States.GetFlag("Cleanup", "debris"));
        EngineHost.Hold("Interact");
        EngineHost.RunFrames(30);
        Assert.True(effects.progressBar.gameObject.activeSelf);
        Assert.InRange(effects.progressBar.filler.fillAmount, 0.4f, 0.6f);
        EngineHost.RunFrames(40);
        EngineHost.Release("Interact");
        Assert.False(debris.activeSelf);
        Assert.False(effects.progressBar.gameObject.activeSelf);
        Assert.Contains("harbour.debris", Profile.GetSession().removedDebris);
        Assert.Equal(1, controls.boat.Items.AmountAvailable("wood"));
        EngineHost.RunFrames(3);
        Assert.Equal(1, QuestRunner.current.States.GetFlag("Cleanup", "debris"));
        // The lighthouse opens and its keeper's boat comes in.
        Assert.True(lighthouse.enabled);
        EngineHost.RunFrames(60);
        Assert.Equal(-170f, keeper.position.x, 3);

        // Two items grow each second up to three, the fruit shown and lit while the boat is in reach;
        // a tap takes them all into the hold.
        Assert.Equal(3, building.count);
        controls.boat.transform.position = new Vector3(340, -60);
        EngineHost.RunFrames(3);
        Assert.True(fruit.harvestablePart.enabled);
        Assert.Same(fruit.highlightMaterial, fruit.harvestablePart.sharedMaterial);
        EngineHost.Press("Interact");
        EngineHost.RunFrames(2);
        Assert.Equal(0, building.count);
        Assert.False(fruit.harvestablePart.enabled);
        Assert.False(building.GetComponent<Interactable>().enabled);
        Assert.Equal(4, controls.boat.Items.AmountAvailable("wood"));
        Assert.Equal(4, Profile.GetSession().totalItemsCollected["wood"]);

        // The gained item flies from the boat to the inventory button.
        var obtained = Object.FindObjectOfType<ItemObtained>();
        EngineHost.RunFrames(100);
        Assert.Equal(effects.inventoryButton.position.x, obtained.movingPart.transform.position.x, 0);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void HelperBoatsHarvestOnlyWhatIsMarkedForThemAndSellAtHome()
    {
        Level();
        var tree = GameObject.Find("Tree").GetComponent<HarvestableBuilding>();
        var stop = Object.FindObjectOfType<HelperStop>();
        // Marked for the player's boat alone, the tree is left to it.
        tree.GetComponent<Interactable>().mask = 2;
        EngineHost.RunFrames(700);
        var boat = stop.instance.GetComponent<HelperBoat>();
        Assert.Equal(1, tree.count);
        Assert.Equal(0, Profile.GetSession().money);

        // Marked for the helpers too: one rows to it, takes what grows until its hold of two is full,
        // and sells the load at home.
        tree.GetComponent<Interactable>().mask = 2 | 4;
        Assert.True(EngineHost.RunUntil(() => Profile.GetSession().money > 0, 1200));
        Assert.Equal(6, Profile.GetSession().money);
        Assert.True(boat.GetComponent<NorviVan.Inventory>().items.Empty());
        Assert.InRange(boat.transform.position.x, 497f, 503f);
        Assert.Equal(0, tree.count);
        Assert.Same(stop.gameObject, boat.home);
        EngineHost.RunFrames(20);
        Assert.Equal("6", Object.FindObjectOfType<MainUI>().moneyIndicator.text.text);
        Assert.Null(EngineHost.LastException);
    }
}
