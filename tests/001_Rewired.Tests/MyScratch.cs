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
        foreach (var isl in session.currentMap.islands)
            o.WriteLine(isl.islandId + " " + isl.islandType + " b" + isl.tiles[0].biome + " " + isl.ownership + " : " + string.Join(",", isl.tiles.Select(t => t.buildingType + "/" + t.buildingLevel)));
    }
}
