// Shared setup of the tests: a clean engine, input and profile, and the objects a game scene holds.
using System;
using System.IO;
using System.Reflection;
using NorviVan;
using NorviVan.Host;
using NorviVan.UI;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// What the game scene holds for the tests: "GameEngine" (SceneControls, InputFocusManager,
/// FishingIO, GameEngine), the boat under the player's control, the HUD and the effects layer.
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
    /// <summary>
    /// A clean engine with the game's input actions and a new session in a fresh data folder.
    /// </summary>
    public static void Begin()
    {
        EngineHost.Reset();
        EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "norvivan-test-" + Guid.NewGuid().ToString("N"));
        foreach (var field in typeof(RewiredConsts.Action).GetFields())
            EngineHost.DefineAction((int)field.GetValue(null), field.Name);
        Profile.GetData().Reset();
        Profile.GetData().activeSession = new GameSession();
    }

    /// <summary>
    /// A child of parent (a root when null) with these components; under an inactive parent
    /// nothing wakes until it is activated, as in a scene being loaded.
    /// </summary>
    public static GameObject Node(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        foreach (var type in components)
            go.AddComponent(type);
        return go;
    }

    public static T Add<T>(string name, Transform parent, params Type[] components) where T : Component
    {
        var go = Node(name, parent, components);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    public static GameObject Inactive(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Art of w×h pixels, one unit per pixel, pivot at the bottom centre.
    /// </summary>
    public static Sprite Sprite(int w, int h) => Harbour.Sprite(w, h);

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
    /// What the event system's input module sends the selected object for the submit and cancel actions.
    /// </summary>
    public static void Submit() => ExecuteEvents.Execute(EventSystem.current.currentSelectedGameObject, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
    public static void Cancel() => ExecuteEvents.Execute(EventSystem.current.currentSelectedGameObject, new BaseEventData(EventSystem.current), ExecuteEvents.cancelHandler);

    /// <summary>
    /// The game scene with the harbour's data, HUD, fishing, inventory and building menus (as the
    /// host builds them); the player sits in the boat at x = 0, the camera on it.
    /// </summary>
    public static GameScene Game()
    {
        var g = new GameScene();
        GameLevel.Music();
        Node("EventSystem", null, typeof(EventSystem));
        var boat = Inactive("Boat");
        var camera = Inactive("Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>().orthographicSize = 180;
        camera.AddComponent<CameraControl>().target = boat;
        camera.SetActive(true);

        var canvas = Inactive("Canvas");
        g.canvas = canvas.transform;
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<MenuManager>();
        g.effects = canvas.AddComponent<UIFlyingEffects>();
        g.mainUI = Harbour.Hud(g.effects);
        g.items = ScriptableObject.CreateInstance<ItemDB>();
        g.items.fishDB = ScriptableObject.CreateInstance<FishDB>();
        Harbour.Data(g.items);

        boat.AddComponent<Rigidbody2D>().gravityScale = 0;
        var collider = boat.AddComponent<BoxCollider2D>();
        collider.isTrigger = true;
        collider.size = new Vector2(60, 20);
        boat.AddComponent<Animator>();
        boat.AddComponent<NorviVan.Inventory>();
        boat.AddComponent<Interactor>();
        g.boat = boat.AddComponent<BoatPlayer>();
        g.boat.bobber = Add<SpriteRenderer>("Bobber", boat.transform, typeof(Animator));
        g.boat.floatingComponent = Add<BigFloatingObject>("Hull", boat.transform);
        g.boat.itemDb = g.items;
        boat.AddComponent<BoatPlayerInput>();

        var engine = Inactive("GameEngine");
        g.controls = engine.AddComponent<SceneControls>();
        engine.AddComponent<NorviVan.InputFocusManager>();
        g.fishing = engine.AddComponent<FishingIO>();
        g.controls.engine = engine.AddComponent<GameEngine>();
        g.controls.playerOnTheGround = Inactive("Player").AddComponent<GroundPlayer>();
        g.controls.boat = g.boat;
        g.controls.itemDB = g.fishing.itemDB = g.items;
        Harbour.Fishing(g.fishing, g.canvas);
        g.controls.inventoryWindow = Harbour.Inventory(g.canvas);
        Harbour.Buildings(g.canvas, g.controls);
        canvas.SetActive(true);
        boat.SetActive(true);
        engine.SetActive(true);
        g.controls.CurrentControlTarget = SceneControls.ControlTarget.Boat;
        return g;
    }
}
