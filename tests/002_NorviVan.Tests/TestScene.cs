// Shared setup of the tests: a clean engine, input and profile, and the objects a game scene holds.
using System;
using System.IO;
using NorviVan;
using NorviVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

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
    public static Sprite Sprite(int w, int h)
    {
        return UnityEngine.Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0.5f, 0), 1);
    }

    public static void Upgrade(string id, int level = 1)
    {
        var description = ScriptableObject.CreateInstance<UpgradeDescription>();
        description.id = id;
        Profile.GetSession().upgrades.SetUpgrade(description, level);
    }

    /// <summary>
    /// The game scene with its data: items "perch" (a fish worth 10) and "wood" (worth 3); the
    /// player sits in the boat at x = 0, the camera on it.
    /// </summary>
    public static GameScene Game()
    {
        var g = new GameScene();
        var clip = Resources.Load<AudioClip>("sound");
        var music = Inactive("Music");
        var soundPlayer = Node("SoundPlayer", music.transform);
        for (var i = 0; i < 4; i++)
            Node("Channel" + i, soundPlayer.transform, typeof(AudioSource));
        music.AddComponent<MusicHandler>().musicSource = music.AddComponent<AudioSource>();
        var holder = music.AddComponent<MusicHolder>();
        foreach (var f in typeof(MusicHolder).GetFields())
            if (f.FieldType == typeof(AudioClip))
                f.SetValue(holder, clip);
            else if (f.FieldType == typeof(AudioClip[]))
                f.SetValue(holder, new[] { clip });
        music.SetActive(true);
        Node("EventSystem", null, typeof(EventSystem));
        EngineHost.AddAnimatorTransition("StartFishing", "FishingIdle");

        var boat = Inactive("Boat");
        var camera = Inactive("Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>().orthographicSize = 180;
        camera.AddComponent<CameraControl>().target = boat;
        camera.SetActive(true);

        var fishes = ScriptableObject.CreateInstance<FishDB>();
        fishes.fishes = new[] { new FishDescription { id = "perch", sprite = Sprite(40, 10), minigameConf = new FishingProcess.FishConfig { moveSpeedMultiplier = 0.25f } } };
        g.items = ScriptableObject.CreateInstance<ItemDB>();
        g.items.fishDB = fishes;
        g.items.items = new[] {
            new ItemDescription { id = "perch", weight = 1, itemType = ItemDescription.Type.Fish, baseValue = 10 },
            new ItemDescription { id = "wood", weight = 1, baseValue = 3 },
        };

        var canvas = Inactive("Canvas");
        g.canvas = canvas.transform;
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<MenuManager>();
        g.mainUI = Add<MainUI>("MainUI", g.canvas, typeof(RectTransform), typeof(CanvasGroup));
        g.mainUI.canvasGroup = g.mainUI.GetComponent<CanvasGroup>();
        g.mainUI.hidableElements = Add<CanvasGroup>("Hidable", g.canvas);
        g.mainUI.buildingButton = Add<Image>("Build", g.canvas, typeof(RectTransform));
        g.mainUI.inventoryButton = Add<Button>("Inventory", g.canvas, typeof(RectTransform), typeof(Image));
        g.mainUI.inventoryButton.transform.position = new Vector3(300, 150, 0);
        g.mainUI.moneyIndicator = Add<AnimatedTextIncrease>("Money", g.canvas, typeof(RectTransform));
        g.mainUI.moneyIndicator.text = Add<TextMeshProUGUI>("Text", g.mainUI.moneyIndicator.transform, typeof(RectTransform));

        g.effects = Add<UIFlyingEffects>("Effects", g.canvas, typeof(RectTransform));
        var obtained = EngineHost.NewPrefab("ItemObtained", typeof(RectTransform), typeof(Image), typeof(TextMeshProUGUI), typeof(ItemObtained)).GetComponent<ItemObtained>();
        obtained.itemIcon = obtained.frame = obtained.GetComponent<Image>();
        obtained.text = obtained.GetComponent<TextMeshProUGUI>();
        obtained.movingPart = Node("Moving", obtained.transform, typeof(RectTransform));
        g.effects.obtainedItemPrefab = obtained;
        g.effects.errorMessagePrefab = EngineHost.NewPrefab("Error", typeof(RectTransform), typeof(TextMeshProUGUI));
        g.effects.inventoryButton = (RectTransform)g.mainUI.inventoryButton.transform;
        g.effects.screenEffectLayer = (RectTransform)Node("Layer", g.canvas, typeof(RectTransform)).transform;
        g.effects.progressBar = Add<ProgressBar>("Progress", g.canvas, typeof(RectTransform));
        g.effects.progressBar.filler = g.effects.progressBar.gameObject.AddComponent<Image>();
        g.effects.fishingModeMenu = Add<SimpleMenu>("FishingMode", g.canvas, typeof(RectTransform), typeof(SelectedChildTracker));
        g.effects.fishingModeMenu.gameObject.SetActive(false);
        var mode = g.effects.fishingModeMenu.gameObject.AddComponent<FishingModeSelection>();
        mode.selectionTracker = mode.GetComponent<SelectedChildTracker>();
        mode.challengingMode = Add<Button>("Challenging", mode.transform, typeof(RectTransform), typeof(SelectionReporter));
        mode.simpleMode = Add<Button>("Simple", mode.transform, typeof(RectTransform), typeof(SelectionReporter));
        canvas.SetActive(true);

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
        boat.SetActive(true);

        var engine = Inactive("GameEngine");
        g.controls = engine.AddComponent<SceneControls>();
        engine.AddComponent<NorviVan.InputFocusManager>();
        g.fishing = engine.AddComponent<FishingIO>();
        g.controls.engine = engine.AddComponent<GameEngine>();
        g.controls.engine.soundtrack = clip;
        g.controls.playerOnTheGround = Inactive("Player").AddComponent<GroundPlayer>();
        g.controls.boat = g.boat;
        g.controls.itemDB = g.items;
        g.fishing.ui = g.fishing.originalUi = FishingUi(g.canvas);
        g.fishing.firstTimeBanner = Add<FishBanner>("Banner", g.canvas);
        g.fishing.firstTimeBanner.gameObject.SetActive(false);
        g.fishing.firstTimeBanner.fish = Add<SpriteRenderer>("Fish", g.fishing.firstTimeBanner.transform);
        g.fishing.firstTimeBanner.textContainer = (RectTransform)Node("Label", g.fishing.firstTimeBanner.transform, typeof(RectTransform)).transform;
        g.fishing.firstTimeBanner.text = g.fishing.firstTimeBanner.textContainer.gameObject.AddComponent<TextMeshProUGUI>();
        g.fishing.fishPrefab = EngineHost.NewPrefab("FlyingFish", typeof(SpriteRenderer));
        g.fishing.fishDB = fishes;
        g.fishing.itemDB = g.items;
        g.fishing.upgrades = ScriptableObject.CreateInstance<FishingUpgrades>();
        g.fishing.upgrades.upgrades = new FishUpgrade[0];
        engine.SetActive(true);
        g.controls.CurrentControlTarget = SceneControls.ControlTarget.Boat;
        return g;
    }

    /// <summary>
    /// The reeling display: a 200 px column holding the fish and the player's bar.
    /// </summary>
    static FishingUI FishingUi(Transform canvas)
    {
        var go = Node("FishingUI", canvas, typeof(RectTransform));
        go.SetActive(false);
        var ui = go.AddComponent<FishingUI>();
        ui.gradient = new Gradient();
        ui.progressBarImage = Add<Image>("ProgressBar", ui.transform, typeof(RectTransform));
        var column = (RectTransform)Node("Column", ui.transform, typeof(RectTransform)).transform;
        column.sizeDelta = new Vector2(20, 200);
        ui.fishImage = (RectTransform)Node("Fish", column, typeof(RectTransform)).transform;
        ui.fishBar = Node("Bar", column, typeof(RectTransform));
        ui.fishBarImage = (RectTransform)Node("BarImage", column, typeof(RectTransform)).transform;
        return ui;
    }
}
