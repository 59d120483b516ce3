using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

public class IslandTests
{
    readonly ITestOutputHelper output;
    public IslandTests(ITestOutputHelper o) { output = o; }

    [Fact]
    public void Smoke()
    {
        var session = TestScene.Session();
        SceneManager.LoadScene("MapScene");
        EngineHost.RunFrames(120);
        output.WriteLine("" + EngineHost.LastException);
        output.WriteLine("amb " + (AmbientPlayer.instance != null) + " mh " + (MusicHandler.currentHandler != null) + " holder " + (MusicHolder.instance != null) + " fader " + (Fader.instance != null) + " ship " + (LocalMapScene.instance.dockingShip != null)+ " sc " + (LocalMapScene.instance.sceneControls.mainCanvas != null));
        Assert.Null(EngineHost.LastException);
        output.WriteLine(string.Join(",", LocalMapScene.instance.islandRenderer.islandList.Select(g => g.name)));
    }
}
