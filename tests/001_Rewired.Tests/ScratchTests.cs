using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ScratchTests
{
    [Fact]
    public void Scratch()
    {
        var session = TestScene.Session();
        SceneManager.LoadScene("MapScene");
        EngineHost.RunFrames(300);
        System.Console.WriteLine("exc " + EngineHost.LastException);
        System.Console.WriteLine("menu " + (BuildingInteractionMenu.activeMenu != null) + " " + (LocalMapScene.instance != null) + " " + MenuManager.currentManager.CountOpen());
        var tile = session.currentMap.islands[session.islandId].GetFirstTileWithType("ixnenex_tradepost");
        BuildingInteractionMenu.activeMenu.Init(BuildingProcessorFactory.GetTileProcessor(tile).getBuildingOptions());
        EngineHost.RunFrames(30);
        System.Console.WriteLine("exc " + EngineHost.LastException);
        foreach (var o in TestScene.Rows<BuildingOptionUI>(BuildingInteractionMenu.activeMenu)) System.Console.WriteLine(o.caption.text);
    }
}
