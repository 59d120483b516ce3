using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

public class ScratchTests
{
    readonly ITestOutputHelper output;
    public ScratchTests(ITestOutputHelper o) { output = o; }

    static MainMenuScene Menu()
    {
        TestScene.Begin();
        EngineHost.RegisterScene("MapScene", null);
        SceneManager.LoadScene("MainMenuScene");
        Assert.True(EngineHost.RunUntil(() => MainMenuScene.instance != null && MainMenuScene.instance.mainMenu.interactable, 300));
        return MainMenuScene.instance;
    }

    [Fact]
    public void FirstGame()
    {
        var scene = Menu();
        output.WriteLine("before " + Profile.getInstance().startedFirstGame + Profile.SAVE_FILE_PATH + System.IO.File.Exists(Profile.SAVE_FILE_PATH));
        scene.mainMenu.GetButtonObject(0, 0).GetComponent<Button>().onClick.Invoke();
        EngineHost.RunFrames(60);
        output.WriteLine("after " + Profile.getInstance().startedFirstGame + EngineHost.LastException);
        bool ok = EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "MapScene", 600);
        output.WriteLine("" + EngineHost.LastException + SceneManager.GetActiveScene().name + Profile.getInstance().startedFirstGame + Profile.getInstance().activeSession);
        Assert.True(ok);
        var s = Profile.getInstance().activeSession;
        output.WriteLine(s.currentMap.gamemodeSettings.wincondition.GetType() + " " + s.currentMap.islands.Count);
    }

    [Fact]
    public void ModeSetup()
    {
        var scene = Menu();
        Profile.getInstance().startedFirstGame = true;
        scene.SelectSession();
        Assert.True(EngineHost.RunUntil(() => scene.sessionSelectionMenu.interactable, 300));
        var choice = scene.sessionSelectionMenu.GetComponent<SessionChoiceMenu>();
        choice.SelectSlot(1);
        var mode = choice.modeSetupMenu;
        Assert.True(EngineHost.RunUntil(() => mode.menu.interactable, 300));
        for (int m = 0; m < 6; m++) {
            output.WriteLine(mode.modeTypeText.text + " | " + mode.modeLengthText.text + " | " + mode.modeDescription.text + " | " + mode.tutorialText.text);
            mode.SwapMode();
        }
        mode.SwapMode(); mode.SwapMode(); mode.SwapLength();// inns, medium
        output.WriteLine(mode.modeTypeText.text + " | " + mode.modeLengthText.text);
        mode.StartGame();
        bool ok = EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "MapScene", 600);
        output.WriteLine("" + EngineHost.LastException);
        Assert.True(ok);
        var s = Profile.getInstance().activeSession;
        output.WriteLine(s.currentMap.gamemodeSettings.wincondition.GetType() + " " + s.currentMap.gamemodeSettings.wincondition.targetProgress+ " " + s.currentMap.islands.Count + " " + (s == Profile.getInstance().sessions[1]));
    }
}
