// Shared setup of the tests: a clean engine and profile with the game's scenes (built by the host).
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class TestScene
{
    // One data folder per run: the profile fixes its save path when it is first touched.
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
        typeof(Profile).GetField("profileInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Profile.preliminaryLanguage = "";
        MainMenuScene.firstLaunch = true;
        foreach (var type in typeof(Profile).Assembly.GetTypes())
            if (type.BaseType != null && type.BaseType.IsGenericType && type.BaseType.GetGenericTypeDefinition() == typeof(SingletonTemplate<>))
                type.BaseType.GetField("isQuitting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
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
    /// A hidden node holding T, to have its scene fields set before it wakes.
    /// </summary>
    public static T Inactive<T>(string name, Transform parent = null, params Type[] components) where T : Component
    {
        var go = Program.Node(name, parent, components);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    public static TMPro.TextMeshProUGUI Text(string name, Transform parent)
    {
        return Program.Node(name, parent, typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>();
    }

    /// <summary>
    /// The island scene's building menu (option rows, text rows and limit sliders from small
    /// prefabs; the goods-per-day card), with the effects layer, confirmation dialog and toast it uses.
    /// </summary>
    public static BuildingInteractionMenu BuildingMenu()
    {
        var canvas = Program.Node("Canvas", null, typeof(Canvas)).transform;
        var effects = Program.Node("Effects", canvas).AddComponent<EffectDirector>();
        effects.errorHintPrefab = effects.resourceCostHintPrefab = EngineHost.NewPrefab("Hint", typeof(RectTransform));
        effects.uiGoldPanel = Program.Node("GoldPanel", canvas);
        var modal = Program.Node("ModalMenu", canvas, typeof(Image)).AddComponent<ModalMenu>();
        modal.menu = Program.Rows(Program.Node("Dialog", modal.transform), null, modal.PressLeft, modal.PressRight);
        modal.message = Text("Message", modal.transform);
        modal.leftLabel = Text("Left", modal.transform);
        modal.rightLabel = Text("Right", modal.transform);
        var toast = Inactive<ToastPanel>("Toast", canvas, typeof(Image));
        toast.toastText = Text("Text", toast.transform);
        toast.img = toast.GetComponent<Image>();
        toast.gameObject.SetActive(true);

        var menu = Program.Node("BuildingMenu", canvas, typeof(Image)).AddComponent<BuildingInteractionMenu>();
        var container = Program.Node("Container", menu.transform);
        menu.menuContainer = container.transform;
        menu.menu = Program.Rows(container, null);
        menu.header = Text("Header", container.transform);
        menu.leftBorder = (RectTransform)Program.Node("LeftBorder", menu.transform, typeof(RawImage)).transform;
        menu.rightBorder = (RectTransform)Program.Node("RightBorder", menu.transform, typeof(RawImage)).transform;
        menu.characterPortrait = Program.Node("Portrait", menu.transform).AddComponent<CharacterPortrait>();
        menu.producedGoods = Program.Node("Goods", Program.Node("GoodsCard", menu.transform).transform).AddComponent<ProductionBuildingDisplay>();
        menu.producedGoods.header = Text("Title", menu.producedGoods.transform);
        var good = EngineHost.NewPrefab("Good", typeof(RectTransform), typeof(Image), typeof(InfoDayDisplay)).GetComponent<InfoDayDisplay>();
        good.resourceImage = good.GetComponent<Image>();
        Text("Amount", good.transform);
        menu.producedGoods.resourceDescPrefab = good.gameObject;
        var option = EngineHost.NewPrefab("Option", typeof(RectTransform), typeof(Button), typeof(BuildingOptionUI)).GetComponent<BuildingOptionUI>();
        option.caption = Text("Caption", option.transform);
        option.iconImage = Program.Node("Icon", option.transform, typeof(Image)).GetComponent<Image>();
        option.possibleIcons = new BuildingOptionUI.IconRecord[0];
        menu.optionPrefab = option.gameObject;
        menu.blankTextPrefab = EngineHost.NewPrefab("TextRow", typeof(RectTransform));
        Text("Text", menu.blankTextPrefab.transform);
        var limit = EngineHost.NewPrefab("LimitSlider", typeof(RectTransform), typeof(Slider), typeof(LimitSliderUI)).GetComponent<LimitSliderUI>();
        limit.limitSlider = limit.GetComponent<Slider>();
        limit.limitSlider.maxValue = 5;
        limit.limitIcon = Program.Node("Icon", limit.transform, typeof(Image)).GetComponent<Image>();
        limit.limitTextValue = Text("Value", limit.transform);
        menu.resourceSliderPrefab = limit.gameObject;
        return menu;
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
