using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LandmarkTests
{
    [Fact]
    public void Explore()
    {
        var session = TestScene.Campaign();
        foreach (var isl in session.currentMap.islands)
            if (isl.tiles.Count > 0 && isl.islandType != IslandMapStruct.IslandType.Forest) System.Console.WriteLine(isl.islandId + " " + isl.islandType + " " + string.Join(",", isl.tiles.Select(t => t.buildingType)));
        var ship = session.getPlayerShip();
        System.Console.WriteLine("current " + session.islandId + " campaign " + session.isCampaign() + " cap " + ship.mainShipContainer.storageCapacity + " slots " + ship.addonSlots.Length + " crew " + ship.crew + " money " + session.resources.money);
    }
}
