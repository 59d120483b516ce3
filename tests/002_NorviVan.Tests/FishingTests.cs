/*
 * Tests fishing at the scene's fishing spot, moved to x 20: the mode prompt on the first cast, the
 * catch minigame played through EngineHost input, and the refusals when the rod upgrade is missing
 * or the hold is full. A cast starts with Interact near the spot, and the minigame's barPosition,
 * fishPosition and withinCatchRange drive the test's input. Tests that set fishTutorialState to
 * SelectionShowed skip the mode prompt and go straight to the cast. Shown checks messages by their
 * text keys.
 */
using System.Linq;
using NorviVan;
using NorviVan.Host;
using NorviVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class FishingTests
{
    /// <summary>
    /// The scene's fishing spot, moved to x 20.
    /// </summary>
    static void Spot() => GameObject.Find("FishingSpot").transform.position = new Vector3(20, -60);

    /// <summary>
    /// It compares the exact text of every TextMeshProUGUI in the scene, and it is public so other
    /// test classes can reuse it.
    /// </summary>
    public static bool Shown(string text)
    {
        return Object.FindObjectsOfType<TextMeshProUGUI>().Any(t => t.text == text);
    }

    [Fact]
    public void FirstCastAsksForTheModeThenAReeledFishJumpsIntoTheHold()
    {
        TestScene.Begin();
        TestScene.Upgrade(UPGRADE_IDS.FISHING_ENABLED);
        var g = TestScene.Game();
        Spot();
        EngineHost.RunFrames(5);
        EngineHost.Press("Interact");
        EngineHost.RunFrame();

        // The first cast asks for the mode; the player picks the challenging one.
        var mode = g.effects.fishingModeMenu.GetComponent<FishingModeSelection>();
        Assert.True(mode.gameObject.activeSelf);
        // The challenging mode is preselected, so a plain Submit picks it.
        Assert.Same(mode.challengingMode.gameObject, EventSystem.current.currentSelectedGameObject);
        TestScene.Submit();
        Assert.False(mode.gameObject.activeSelf);
        // Picking the challenging mode leaves the forced simplified mode off in the saved
        // settings.
        Assert.False(Profile.GetData().settings.ForceSimplifiedFishingMode);
        var session = Profile.GetSession();
        Assert.Equal(GameSession.FishInteractionProgress.SelectionShowed, session.fishTutorialState);

        // The boat sails to 80 units beside the spot and casts; the catch window opens: strike
        // while the fish is at the bar, then keep the bar on the fish until it gives up.
        var ui = g.fishing.originalUi;
        Assert.True(ui.gameObject.activeSelf);
        // The assertion fails if the catch range isn't reached within 600 frames.
        Assert.True(EngineHost.RunUntil(() => ui.withinCatchRange, 600));
        // The spot is at x 20 and the boat stops 80 units from it: 20 − 80 = −60.
        Assert.Equal(-60f, g.boat.transform.position.x, 0);
        EngineHost.Press("Interact");
        var banner = g.fishing.firstTimeBanner;
        // Each frame the loop acts as the player: it holds Interact while the bar is below the
        // fish and releases it otherwise, until the first-catch banner shows or 1800 frames pass.
        Assert.True(EngineHost.RunUntil(() => {
            if (ui.barPosition < ui.fishPosition)
                EngineHost.Hold("Interact");
            else
                EngineHost.Release("Interact");
            return banner.gameObject.activeSelf;
        }, 1800));
        // Releasing here keeps Interact from staying held into the banner presses below.
        EngineHost.Release("Interact");
        Assert.False(ui.gameObject.activeSelf);
        Assert.Equal(1, g.boat.Items.AmountAvailable("perch"));
        Assert.Equal(1, session.totalItemsCollected["perch"]);
        Assert.Equal(GameSession.FishInteractionProgress.FishCaught, session.fishTutorialState);
        Assert.Equal("perch", banner.text.text);

        // The first-catch banner stays until a button is pressed after a short pause.
        EngineHost.RunFrames(30);
        // After only 30 frames the press is ignored and the banner stays; after 60 more the next
        // press closes it.
        EngineHost.Press("UISubmit");
        EngineHost.RunFrames(2);
        Assert.True(banner.gameObject.activeSelf);
        EngineHost.RunFrames(60);
        EngineHost.Press("UISubmit");
        EngineHost.RunFrames(2);
        Assert.False(banner.gameObject.activeSelf);
        Assert.True(g.boat.GetComponent<BoatPlayerInput>().enabled);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void CastingNeedsTheRodAndRoomInTheHold()
    {
        TestScene.Begin();
        var g = TestScene.Game();
        Spot();
        EngineHost.RunFrames(5);
        EngineHost.Press("Interact");
        EngineHost.RunFrames(2);
        Assert.True(Shown("find_fishing_rod"));
        Assert.False(g.effects.fishingModeMenu.gameObject.activeSelf);

        TestScene.Upgrade(UPGRADE_IDS.FISHING_ENABLED);
        // Marking the mode prompt as shown makes the next Interact go straight to the hold check.
        Profile.GetSession().fishTutorialState = GameSession.FishInteractionProgress.SelectionShowed;
        // Twenty single wood units fill the hold, whose capacity is 20 as the console test shows.
        for (var i = 0; i < 20; i++)
            g.boat.Items.Add("wood", 1, 1);
        EngineHost.Press("Interact");
        EngineHost.RunFrame();
        Assert.True(Shown("inventory_full"));
        Assert.False(g.fishing.originalUi.gameObject.activeSelf);
        Assert.True(g.boat.GetComponent<BoatPlayerInput>().enabled);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void StrikingOutsideTheCatchWindowLosesTheFish()
    {
        TestScene.Begin();
        TestScene.Upgrade(UPGRADE_IDS.FISHING_ENABLED);
        Profile.GetSession().fishTutorialState = GameSession.FishInteractionProgress.SelectionShowed;
        var g = TestScene.Game();
        Spot();
        EngineHost.RunFrames(5);
        EngineHost.Press("Interact");
        var ui = g.fishing.originalUi;
        // Striking once the fish is past 0.8 is outside the catch window.
        Assert.True(EngineHost.RunUntil(() => ui.fishPosition > 0.8f, 600));
        Assert.False(g.boat.GetComponent<BoatPlayerInput>().enabled);
        EngineHost.Press("Interact");
        EngineHost.RunFrames(2);
        Assert.False(ui.gameObject.activeSelf);
        // Control stays off right after the miss until the failure has played.
        Assert.False(g.boat.GetComponent<BoatPlayerInput>().enabled);
        // Control comes back once the failure has played.
        EngineHost.RunFrames(60);
        Assert.True(g.boat.GetComponent<BoatPlayerInput>().enabled);
        // A lost fish leaves the hold empty.
        Assert.True(g.boat.Items.Empty());
        Assert.Null(EngineHost.LastException);
    }
}
