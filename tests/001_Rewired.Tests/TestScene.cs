// Shared setup of the tests: a clean engine and profile with the game's scenes (built by the host).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class TestScene
{
    // One data folder per run.
    public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "skytrading-test-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// A clean engine with the host's scenes registered, an empty data folder, and the game's
    /// statics as at start: no profile loaded, no language chosen, first launch, not quitting.
    /// </summary>
    public static void Begin()
    {
        if (Directory.Exists(DataPath))
            Directory.Delete(DataPath, true);
        Program.Setup(DataPath);
        // Worlds are random: a fixed seed makes each run build the same ones.
        UnityEngine.Random.InitState(1);
        // The profile's paths are fixed when its type is initialised, which may come before this.
        typeof(Profile).GetField("SAVE_FILE_PATH").SetValue(null, Application.persistentDataPath + "/session.sav");
        typeof(Profile).GetField("EXPERIMENTAL_TRANSLATION_PATH").SetValue(null, Application.persistentDataPath + "/experimental.xml");
        typeof(Profile).GetField("profileInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Profile.preliminaryLanguage = "";
        MainMenuScene.firstLaunch = true;
        foreach (var type in typeof(Profile).Assembly.GetTypes())
            if (type.BaseType != null && type.BaseType.IsGenericType && type.BaseType.GetGenericTypeDefinition() == typeof(SingletonTemplate<>))
                type.BaseType.GetField("isQuitting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    }

    /// <summary>
    /// Begin (unless the test has prepared the data folder), then the host's main menu scene loaded
    /// and its top menu slid in; "MapScene" is left empty, as the menus' tests only follow the game up
    /// to its loading.
    /// </summary>
    public static MainMenuScene MainMenu(bool begin = true)
    {
        if (begin)
            Begin();
        EngineHost.RegisterScene("MapScene", null);
        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenuScene");
        Until(() => MainMenuScene.instance != null && MenuManager.currentManager.getCurrentMenu() is GamepadMultiRowMenu top && top.interactable);
        return MainMenuScene.instance;
    }

    public static void Until(Func<bool> condition)
    {
        Xunit.Assert.True(EngineHost.RunUntil(condition, 600));
    }

    // Actions pressed one after the other, as lines of the host's input.
    public static void Input(params string[] actions)
    {
        foreach (var action in actions)
        {
            Program.Press(action);
            EngineHost.RunFrames(2);
            Program.LetGo();
        }
    }

    // The profile read again from the data folder, as a new start of the game does.
    public static Profile Reload()
    {
        typeof(Profile).GetField("profileInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        return Profile.getInstance();
    }

    /// <summary>
    /// Begin, then what every game scene holds (the host's common objects, sounds connected to the
    /// settings) and a new session in slot 0 on a generated 6×6 map, docked at the capital.
    /// </summary>
    public static GameSession Session(bool stablePrices = false)
    {
        Begin();
        Program.Common();
        Profile.getInstance().PrepareNewSession(0, false, new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER, 150, stablePrices));
        MusicHandler.currentHandler.Connect(Profile.getInstance().settings);
        return Profile.getInstance().activeSession;
    }

    /// <summary>
    /// Session, then a generated 10×10 story campaign map assigned to it, as a new campaign game does.
    /// </summary>
    public static GameSession Campaign()
    {
        var session = Session();
        session.AssignMap(MapGenerator.Generate(10, 10, new GameMap.MapSettings { wincondition = new MultipleConditions(4) }));
        return session;
    }

    public static int Gold()
    {
        return Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
    }

    // The first forest island, bought by the player.
    public static IslandMapStruct OwnForest(GameSession session)
    {
        var island = session.currentMap.islands.First(i => i.islandType == IslandMapStruct.IslandType.Forest);
        island.ownership = IslandMapStruct.Ownership.ByPlayer;
        return island;
    }

    /// <summary>
    /// The world map scene loaded through the host, once its map window is open.
    /// </summary>
    public static NavigationSceneControls Navigation()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("NavigationScene");
        Until(() => NavigationSceneControls.instance != null && MenuManager.currentManager.getCurrentMenu() is MapWindow);
        EngineHost.RunFrames(5);
        return NavigationSceneControls.instance;
    }

    /// <summary>
    /// Lands on the island as the world map does: the island scene is loaded through the host.
    /// </summary>
    public static LocalMapScene Visit(IslandMapStruct island)
    {
        Profile.getInstance().activeSession.islandId = island.islandId;
        island.visited = true;
        UnityEngine.SceneManagement.SceneManager.LoadScene("MapScene");
        EngineHost.RunFrames(30);
        return LocalMapScene.instance;
    }

    /// <summary>
    /// Clicks the icon of the island's building of this type and lets its menu slide in.
    /// </summary>
    public static void Open(string type)
    {
        LocalMapScene.instance.islandRenderer.getTileWithType(type).GetComponentInChildren<BuildingInteractionIcon>().OnMouseDown();
        EngineHost.RunFrames(30);
    }

    /// <summary>
    /// The captions of the open building menu's options.
    /// </summary>
    public static System.Collections.Generic.List<string> Options()
    {
        var captions = new System.Collections.Generic.List<string>();
        foreach (var option in Rows<BuildingOptionUI>(BuildingInteractionMenu.activeMenu))
            captions.Add(option.caption.text);
        return captions;
    }

    // The captions of the open building menu's options, then its shown text rows.
    public static System.Collections.Generic.List<string> Captions()
    {
        var menu = BuildingInteractionMenu.activeMenu;
        return Options().Concat(menu.otherElements.Where(o => o.activeSelf).Select(o => o.GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text)).ToList();
    }

    /// <summary>
    /// Presses the open menu's option with this caption and lets the menu close and its action run.
    /// </summary>
    public static void Choose(string caption)
    {
        Rows<BuildingOptionUI>(BuildingInteractionMenu.activeMenu).Find(o => o.caption.text == caption).GetComponent<Button>().onClick.Invoke();
        EngineHost.RunFrames(30);
    }

    /// <summary>
    /// A building of this type put on the island as the island's build menu does, fully staffed.
    /// </summary>
    public static T Build<T>(IslandMapStruct island, string type) where T : IslandTileStruct
    {
        var tile = BuildingProcessorFactory.CreateTileStruct(type, 0, island.islandId);
        tile.peopleAssigned = tile.peopleToOperate;
        island.AddTile(tile);
        return (T)tile;
    }

    /// <summary>
    /// The menu's rows of this kind (BuildingOptionUI, LimitSliderUI, ...) in their order.
    /// </summary>
    public static System.Collections.Generic.List<T> Rows<T>(BuildingInteractionMenu menu) where T : Component
    {
        var rows = new System.Collections.Generic.List<T>();
        foreach (var row in menu.menu.rows)
            foreach (var element in row.elements)
                if (element.GetComponent<T>() != null)
                    rows.Add(element.GetComponent<T>());
        return rows;
    }
}
