using NorviVan;
using NorviVan.Host;
using NorviVan.LevelScripts;
using NorviVan.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// What the host's game scene places besides the jobs' start classes: level scripts, button prompts
/// and tooltips on the HUD.
/// </summary>
public class SceneryTests
{
    static SceneControls Level()
    {
        TestScene.Begin();
        var controls = GameLevel.Build();
        EngineHost.RunFrames(2);
        return controls;
    }

    [Fact]
    public void ClearingTheHarbourFinishesItsStepWhichBringsTheKeepersBoatAndOpensTheLighthouse()
    {
        var controls = Level();
        var lighthouse = GameObject.Find("Lighthouse").GetComponent<Interactable>();
        var keeper = lighthouse.GetComponent<BoatEnable>().boat.transform;
        Assert.False(lighthouse.enabled);

        // The boat holds the interaction at the harbour's debris until it is cleared.
        controls.CurrentControlTarget = SceneControls.ControlTarget.Boat;
        controls.boat.transform.position = new Vector3(180, -60);
        EngineHost.RunFrames(5);
        Assert.Equal(0, QuestRunner.current.States.GetFlag("Cleanup", "debris"));
        EngineHost.Hold("Interact");
        EngineHost.RunFrames(70);
        EngineHost.Release("Interact");
        EngineHost.RunFrames(3);
        Assert.Equal(1, QuestRunner.current.States.GetFlag("Cleanup", "debris"));
        Assert.True(lighthouse.enabled);
        EngineHost.RunFrames(60);
        Assert.Equal(-170f, keeper.position.x, 3);
        Assert.Null(EngineHost.LastException);
    }
}
