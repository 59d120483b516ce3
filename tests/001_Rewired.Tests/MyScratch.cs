using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

public class MyScratch
{
    readonly ITestOutputHelper o;
    public MyScratch(ITestOutputHelper o) { this.o = o; }

    [Fact]
    public void Explore()
    {
        var session = TestScene.Session();
        session.AssignMap(MapGenerator.Generate(10, 10, new GameMap.MapSettings { wincondition = new MultipleConditions(4) }));
        o.WriteLine("campaign " + session.isCampaign() + " flags " + string.Join(",", session.flagList));
        foreach (var isl in session.currentMap.islands)
            o.WriteLine(isl.islandId + " " + isl.islandType + " b" + isl.tiles[0].biome + " " + isl.ownership + " : " + string.Join(",", isl.tiles.Select(t => t.buildingType + "/" + t.buildingLevel)));
        session.islandId = session.currentMap.capitalIsland.islandId;
        SceneManager.LoadScene("MapScene");
        EngineHost.RunFrames(30);
        o.WriteLine("ex " + EngineHost.LastException);
    }
}
