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
        SceneManager.LoadScene("NavigationScene");
        EngineHost.RunFrames(120);
        var c = NavigationSceneControls.instance;
        System.Console.WriteLine("DBG " + (c != null) + " " + EngineHost.LastException);
        System.Console.WriteLine("DBG menu " + MenuManager.currentManager.getCurrentMenu()?.GetId() + " islands " + c.mapWindow.islands.Count + " " + ((RectTransform)c.mapWindow.islands[3].transform).anchoredPosition + " " + session.currentMap.islands[3].mapPos);
        session.timer.Advance(50.5f);
        EngineHost.RunFrames(60);
        System.Console.WriteLine("DBG week " + c.newWeekDisplay.gameObject.activeSelf + " " + Time.timeScale + " " + EngineHost.LastException);
    }
}
