// The main menu scene's pages: save slots, new game setup, sandbox rules and the settings pages.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Program
{
    // Each page is a hidden overlay whose first child holds its menu rows.
    static void MainMenuPages(Transform canvas, MainMenuScene scene)
    {
        scene.settingsMenu = BuildSettingsMenu(canvas);

        var sessions = Node("Sessions", canvas, typeof(Image));
        sessions.SetActive(false);
        var choiceObject = Node("SessionChoice", sessions.transform);
        var slots = Node("Slots", choiceObject.transform);
        var choice = choiceObject.AddComponent<SessionChoiceMenu>();
        choice.profileSelectionMenu = scene.sessionSelectionMenu = Rows(choiceObject, slots.transform,
            () => choice.SelectSlot(0), () => choice.SelectSlot(1), () => choice.SelectSlot(2), choice.Back);
        choice.slotDisplays = new ProfileInfoDisplay[3];
        for (int i = 0; i < 3; i++)
        {
            choice.slotDisplays[i] = choice.profileSelectionMenu.GetButtonObject(0, i).AddComponent<ProfileInfoDisplay>();
            choice.slotDisplays[i].info = Text("Info", choice.slotDisplays[i].transform);
        }
        choice.mainMenuScene = scene;
        choice.mainCanvas = scene.mainCanvas;

        // Rows 0-2 (mode, length, tutorial) each have a "<" and a ">" button.
        var setup = Node("ModeSetup", canvas, typeof(Image));
        setup.SetActive(false);
        var options = Node("ModeOptions", setup.transform);
        var mode = choice.modeSetupMenu = setup.AddComponent<ModeSetupMenu>();
        mode.menu = Rows(options, null);
        for (int row = 0; row < 3; row++)
        {
            AddButton(mode.menu, row, options.transform, mode.OnLeft);
            AddButton(mode.menu, row, options.transform, mode.OnRight);
        }
        AddButton(mode.menu, 3, options.transform, mode.StartGame);
        AddButton(mode.menu, 4, options.transform, mode.Back);
        mode.modeTypeText = Text("ModeType", options.transform);
        mode.modeLengthText = Text("ModeLength", options.transform);
        mode.tutorialText = Text("Tutorial", options.transform);
        mode.modeDescription = Text("ModeDescription", options.transform);
        mode.mainCanvas = scene.mainCanvas;
        mode.sessionChoiceMenu = choice;

        // Rows 0-2 (ship, gold, upkeep) each have a "<" and a ">" button.
        var sandboxPage = Node("SandboxSetup", canvas, typeof(Image));
        sandboxPage.SetActive(false);
        var rules = Node("SandboxOptions", sandboxPage.transform);
        var sandbox = mode.sandboxMenu = sandboxPage.AddComponent<SandboxSetupMenu>();
        sandbox.menu = Rows(rules, null);
        for (int row = 0; row < 3; row++)
        {
            AddButton(sandbox.menu, row, rules.transform, sandbox.OnLeft);
            AddButton(sandbox.menu, row, rules.transform, sandbox.OnRight);
        }
        sandbox.priceToggle = Toggle(sandbox.menu, "VaryingPrices", on => sandbox.OnStablePricesToggle());
        sandbox.freeFFToggle = Toggle(sandbox.menu, "FreeFastForward", on => sandbox.OnFFToggle());
        AddButton(sandbox.menu, 5, rules.transform, sandbox.ConfirmStart);
        AddButton(sandbox.menu, 6, rules.transform, sandbox.Cancel);
        sandbox.shipText = Text("Ship", rules.transform);
        sandbox.goldText = Text("Gold", rules.transform);
        sandbox.maintenanceText = Text("Upkeep", rules.transform);
        sandbox.modeMenu = mode;
    }

    /// <summary>
    /// The settings hub (volumes, doors to the game and graphics pages, close) and those two pages,
    /// as the main menu and pause menu hold them.
    /// </summary>
    public static SettingsMenu BuildSettingsMenu(Transform canvas)
    {
        var hub = Node("Settings", canvas, typeof(Image));
        hub.SetActive(false);
        var settings = hub.AddComponent<SettingsMenu>();
        var rows = settings.menu = Rows(Node("SettingsList", hub.transform), null);
        settings.soundVolumeSlider = Slider(rows, "SoundVolume", 1f, v => settings.ChangeSoundVolume());
        settings.soundVolumeText = Text("Text", settings.soundVolumeSlider.transform);
        settings.musicVolumeSlider = Slider(rows, "MusicVolume", 1f, v => settings.ChangeMusicVolume());
        settings.musicVolumeText = Text("Text", settings.musicVolumeSlider.transform);
        AddButton(rows, 2, rows.transform, settings.OpenGameSettings);
        AddButton(rows, 3, rows.transform, settings.OpenGraphicSettings);
        AddButton(rows, 4, rows.transform, settings.Close);

        var gamePage = Node("GameSettings", canvas, typeof(Image));
        gamePage.SetActive(false);
        var game = settings.gameSettingsMenu = gamePage.AddComponent<GameSettingsMenu>();
        rows = game.menu = Rows(Node("GameSettingsList", gamePage.transform), null);
        game.upgradeDisplayToggle = Toggle(rows, "UpgradeCosts", on => game.ChangeUpgradeInfoDisplay());
        game.upgradeDisplayText = Text("Text", game.upgradeDisplayToggle.transform);
        game.dockingAnimToggle = Toggle(rows, "DockingAnimation", on => game.ChangeDockingAnim());
        game.dockingText = Text("Text", game.dockingAnimToggle.transform);
        game.mousewheelSensitivitySlider = Slider(rows, "MouseWheel", 10f, v => game.ChangeMouseWheelSensitivity());
        game.mouseWheelText = Text("Text", game.mousewheelSensitivitySlider.transform);
        game.islandViewSensitivitySlider = Slider(rows, "IslandScroll", 10f, v => game.ChangeIslandScrollSensitivity());
        game.islandSensitivityText = Text("Text", game.islandViewSensitivitySlider.transform);
        game.showWeeklySummaryToggle = Toggle(rows, "WeeklySummary", on => game.ChangeWeeklyStatus());
        game.weeklySummaryText = Text("Text", game.showWeeklySummaryToggle.transform);
        game.fixedIslandScrollToggle = Toggle(rows, "FixedIslandScroll", on => game.ChangeFixedScrollToggle());
        game.fixedIslandScrollText = Text("Text", game.fixedIslandScrollToggle.transform);
        AddButton(rows, rows.rows.Length, rows.transform, game.Close);

        var graphicsPage = Node("GraphicSettings", canvas, typeof(Image));
        graphicsPage.SetActive(false);
        var graphics = settings.graphicSettingsMenu = graphicsPage.AddComponent<GraphicSettingsMenu>();
        rows = graphics.menu = Rows(Node("GraphicSettingsList", graphicsPage.transform), null);
        graphics.resolutionSlider = Slider(rows, "Resolution", 1f, v => graphics.ChangeResolution());
        graphics.selectedResolutionText = Text("Text", graphics.resolutionSlider.transform);
        graphics.resolutionButton = AddButton(rows, rows.rows.Length, rows.transform, graphics.ApplyResolution);
        graphics.displaySlider = Slider(rows, "Display", 1f, v => graphics.ChangeDisplay());
        graphics.selectedDisplayText = Text("Text", graphics.displaySlider.transform);
        AddButton(rows, rows.rows.Length, rows.transform, graphics.ApplyMonitor);
        graphics.framerateCapSlider = Slider(rows, "FramerateCap", 1f, v => graphics.ChangeFramerateCap());
        graphics.selectedFramerateCapText = Text("Text", graphics.framerateCapSlider.transform);
        AddButton(rows, rows.rows.Length, rows.transform, graphics.ToggleFullscreen);
        graphics.disableCustomCursorSlider = Slider(rows, "HardwareCursor", 1f, v => graphics.ChangeCustomCursor());
        graphics.customCursorText = Text("Text", graphics.disableCustomCursorSlider.transform);
        AddButton(rows, rows.rows.Length, rows.transform, graphics.Close);
        return settings;
    }

    static Slider Slider(GamepadMultiRowMenu rows, string name, float maxValue, UnityAction<float> changed)
    {
        var slider = Node(name, rows.transform, typeof(Slider)).GetComponent<Slider>();
        slider.maxValue = maxValue;
        EngineHost.AddPersistentListener(slider.onValueChanged, changed);
        rows.Add(slider, rows.rows.Length);
        return slider;
    }

    static Toggle Toggle(GamepadMultiRowMenu rows, string name, UnityAction<bool> changed)
    {
        var toggle = Node(name, rows.transform, typeof(Toggle)).GetComponent<Toggle>();
        EngineHost.AddPersistentListener(toggle.onValueChanged, changed);
        rows.Add(toggle, rows.rows.Length);
        return toggle;
    }

    public static TextMeshProUGUI Text(string name, Transform parent)
    {
        return Node(name, parent, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
    }
}
