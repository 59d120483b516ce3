using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

public class WorldMapTests
{
    readonly ITestOutputHelper output;
    public WorldMapTests(ITestOutputHelper o) { output = o; }

    // The world map as the host builds it, once its window is open.
    static MapWindow Navigation()
    {
        SceneManager.LoadScene("NavigationScene");
        Assert.True(EngineHost.RunUntil(() => NavigationSceneControls.instance != null && MenuManager.currentManager.getCurrentMenu() is MapWindow, 120));
        return NavigationSceneControls.instance.mapWindow;
    }

    // A mouse click on the island's icon, the pointer over the island as the map shows it.
    static void ClickIsland(MapWindow map, int id)
    {
        var icon = map.islands[id];
        EngineHost.MoveMouse(((RectTransform)icon.transform).anchoredPosition + map.mapDisplay.anchoredPosition);
        ExecuteEvents.Execute(icon, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
    }

    [Fact]
    public void SailToAnIslandAndVisitIt()
    {
        var session = TestScene.Session();
        var ship = session.getPlayerShip();
        ship.TotalRefill();
        var map = Navigation();
        var islands = session.currentMap.islands;
        int start = islands.FindIndex(i => i.mapPos == ship.mapPosition);
        // Docked at the capital: its card lists its buildings and the visit button is up.
        Assert.Equal(islands[start].name, map.islandInfoDisplay.islandNameText.text);
        Assert.Equal(islands[start].tiles.Count, map.islandInfoDisplay.entryContainer.Cast<Transform>().Count(t => t.gameObject.activeSelf));
        Assert.True(map.visitButton.gameObject.activeSelf);

        int target = Enumerable.Range(0, islands.Count).Where(i => i != start).OrderBy(i => Vector2.Distance(islands[i].mapPos, ship.mapPosition)).First();
        output.WriteLine("dist " + Vector2.Distance(islands[target].mapPos, ship.mapPosition) + " " + EngineHost.LastException);
        ClickIsland(map, target);
        Assert.True(EngineHost.RunUntil(() => map.islandInfoDisplay.islandNameText.text == islands[target].name && map.visitButton.gameObject.activeSelf, 2000));
        output.WriteLine("at " + ship.mapPosition + " fuel " + ship.currentFuel + " " + EngineHost.LastException);
        Assert.True(ship.currentFuel < ship.maxFuel);
        Assert.True(session.timer.WeekPercentageComplete() > 0f);
        EngineHost.Press("Submit");
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "MapScene", 200));
        Assert.Equal(target, session.islandId);
        Assert.True(islands[target].visited);
    }
}
