// Shared setup of the tests: a clean engine, input and profile, and the objects a game scene holds.
using System;
using System.IO;
using System.Reflection;
using NorviVan;
using NorviVan.Host;
using NorviVan.UI;
using UnityEngine;

/// <summary>
/// What the game scene holds for the tests: "GameEngine" (SceneControls, InputFocusManager,
/// FishingIO, LevelData, QuestRunner), the boat under the player's control, the HUD and the effects layer.
/// </summary>
public class GameScene
{
    public SceneControls controls;
    public BoatPlayer boat;
    public FishingIO fishing;
    public MainUI mainUI;
    public UIFlyingEffects effects;
    public ItemDB items;
    public Transform canvas;
}

public static class TestScene
{
    static string NewFolder() => Path.Combine(Path.GetTempPath(), "norvivan-test-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// The game started by its host in a fresh data folder; the boot scene loads on the next frame.
    /// </summary>
    public static void Launch() => Program.Start(NewFolder());

    /// <summary>
    /// A clean engine with the game's input actions and a new session in a fresh data folder.
    /// </summary>
    public static void Begin()
    {
        Program.Reset(NewFolder());
        // A fixed seed makes each run the same.
        UnityEngine.Random.InitState(1);
        Profile.GetData().Reset();
        Profile.GetData().activeSession = new GameSession();
    }

    public static void Upgrade(string id, int level = 1)
    {
        var description = ScriptableObject.CreateInstance<UpgradeDescription>();
        description.id = id;
        Profile.GetSession().upgrades.SetUpgrade(description, level);
    }

    /// <summary>
    /// The profile read afresh from its save file, as when the game starts; with clear, from no file.
    /// </summary>
    public static Profile LoadProfile(bool clear = false)
    {
        if (clear)
            foreach (var file in Directory.GetFiles(Path.GetDirectoryName(Profile.GetFileSavePath()), Profile.SAVE_FILE_NAME + ".sav*"))
                File.Delete(file);
        typeof(Profile).GetField("profileInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        return Profile.getInstance();
    }

    /// <summary>
    /// The submit and cancel buttons, pressed as the host passes them on.
    /// </summary>
    public static void Submit() => Program.Press("UISubmit");
    public static void Cancel() => Program.Press("UICancel");

    /// <summary>
    /// The game scene the host builds, the player sitting in the boat moved to (0, -60).
    /// </summary>
    public static GameScene Game()
    {
        var g = new GameScene();
        g.controls = GameLevel.Build();
        g.boat = g.controls.boat;
        g.items = g.controls.itemDB;
        g.fishing = g.controls.GetComponent<FishingIO>();
        g.effects = UIFlyingEffects.instance;
        g.canvas = g.effects.transform;
        g.mainUI = g.canvas.GetComponentInChildren<MainUI>(true);
        g.boat.transform.position = new Vector3(0, -60);
        g.controls.CurrentControlTarget = SceneControls.ControlTarget.Boat;
        return g;
    }
}
