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

        // The save-slot page is created hidden, on an Image-backed node, like every other page
        // built in this method, so nothing shows until a menu activates it.
        var sessions = Node("Sessions", canvas, typeof(Image));
        sessions.SetActive(false);
        var choiceObject = Node("SessionChoice", sessions.transform);
        var slots = Node("Slots", choiceObject.transform);
        var choice = choiceObject.AddComponent<SessionChoiceMenu>();
        // Rows receives four actions in order: slots 0, 1 and 2, then Back. Each lambda captures
        // its own literal index. The one menu object is stored both on the choice component and on
        // the scene.
        choice.profileSelectionMenu = scene.sessionSelectionMenu = Rows(choiceObject, slots.transform,
            () => choice.SelectSlot(0), () => choice.SelectSlot(1), () => choice.SelectSlot(2), choice.Back);
        // The array has one display per slot action above. Each display is attached to the button
        // object that GetButtonObject(0, i) returns, and gets an "Info" text child for its slot's
        // summary.
        choice.slotDisplays = new ProfileInfoDisplay[3];
        for (int i = 0; i < 3; i++)
        {
            choice.slotDisplays[i] = choice.profileSelectionMenu.GetButtonObject(0, i).AddComponent<ProfileInfoDisplay>();
            choice.slotDisplays[i].info = Text("Info", choice.slotDisplays[i].transform);
        }
        // The back references are set after the rows so the choice component can reach the scene
        // and its canvas once activated.
        choice.mainMenuScene = scene;
        choice.mainCanvas = scene.mainCanvas;

        // Rows 0-2: mode, length, tutorial.
        var setup = Node("ModeSetup", canvas, typeof(Image));
        setup.SetActive(false);
        var options = Node("ModeOptions", setup.transform);
        // The choice component keeps this setup menu, and the setup menu keeps the choice
        // component, so each page can hand control to the other.
        var mode = choice.modeSetupMenu = setup.AddComponent<ModeSetupMenu>();
        // Arrows fills rows 0-2 with left/right pairs, so the start and back buttons take the next
        // explicit rows, 3 and 4.
        mode.menu = Arrows(options, mode.OnLeft, mode.OnRight);
        AddButton(mode.menu, 3, options.transform, mode.StartGame);
        AddButton(mode.menu, 4, options.transform, mode.Back);
        // One text per arrow row, plus a description text. They are all children of the options
        // node and are not placed in any row.
        mode.modeTypeText = Text("ModeType", options.transform);
        mode.modeLengthText = Text("ModeLength", options.transform);
        mode.tutorialText = Text("Tutorial", options.transform);
        mode.modeDescription = Text("ModeDescription", options.transform);
        mode.mainCanvas = scene.mainCanvas;
        mode.sessionChoiceMenu = choice;

        // Rows 0-2: ship, gold, upkeep.
        var sandboxPage = Node("SandboxSetup", canvas, typeof(Image));
        sandboxPage.SetActive(false);
        var rules = Node("SandboxOptions", sandboxPage.transform);
        // The mode menu opens this page through sandboxMenu, and the page returns through
        // modeMenu, which is set at the end.
        var sandbox = mode.sandboxMenu = sandboxPage.AddComponent<SandboxSetupMenu>();
        sandbox.menu = Arrows(rules, sandbox.OnLeft, sandbox.OnRight);
        TextMeshProUGUI label;
        // Toggle appends each toggle at rows.rows.Length, after the three arrow rows. This is why
        // the confirm and cancel buttons below take explicit rows 5 and 6. The bool is ignored,
        // and the one local label receives both toggles' texts in turn.
        sandbox.priceToggle = Toggle(sandbox.menu, "VaryingPrices", on => sandbox.OnStablePricesToggle(), out label);
        sandbox.freeFFToggle = Toggle(sandbox.menu, "FreeFastForward", on => sandbox.OnFFToggle(), out label);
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
        // Like the other pages, the hub starts hidden and is shown by whichever menu opens it.
        var hub = Node("Settings", canvas, typeof(Image));
        hub.SetActive(false);
        var settings = hub.AddComponent<SettingsMenu>();
        // The two sliders are appended first, taking rows 0 and 1 if the list starts empty, which
        // is why the three buttons use explicit rows 2, 3 and 4.
        var rows = settings.menu = Rows(Node("SettingsList", hub.transform), null);
        // With a max of 1 the volume slider spans the Slider's minimum (0 by default) to 1. The
        // value argument is dropped, so the handler receives nothing.
        settings.soundVolumeSlider = Slider(rows, "SoundVolume", 1f, v => settings.ChangeSoundVolume(), out settings.soundVolumeText);
        settings.musicVolumeSlider = Slider(rows, "MusicVolume", 1f, v => settings.ChangeMusicVolume(), out settings.musicVolumeText);
        AddButton(rows, 2, rows.transform, settings.OpenGameSettings);
        AddButton(rows, 3, rows.transform, settings.OpenGraphicSettings);
        AddButton(rows, 4, rows.transform, settings.Close);

        var gamePage = Node("GameSettings", canvas, typeof(Image));
        gamePage.SetActive(false);
        var game = settings.gameSettingsMenu = gamePage.AddComponent<GameSettingsMenu>();
        rows = game.menu = Rows(Node("GameSettingsList", gamePage.transform), null);
        game.upgradeDisplayToggle = Toggle(rows, "UpgradeCosts", on => game.ChangeUpgradeInfoDisplay(), out game.upgradeDisplayText);
        game.dockingAnimToggle = Toggle(rows, "DockingAnimation", on => game.ChangeDockingAnim(), out game.dockingText);
        // Both sensitivity sliders span up to 10, unlike the volume sliders' 1.
        game.mousewheelSensitivitySlider = Slider(rows, "MouseWheel", 10f, v => game.ChangeMouseWheelSensitivity(), out game.mouseWheelText);
        game.islandViewSensitivitySlider = Slider(rows, "IslandScroll", 10f, v => game.ChangeIslandScrollSensitivity(), out game.islandSensitivityText);
        game.showWeeklySummaryToggle = Toggle(rows, "WeeklySummary", on => game.ChangeWeeklyStatus(), out game.weeklySummaryText);
        game.fixedIslandScrollToggle = Toggle(rows, "FixedIslandScroll", on => game.ChangeFixedScrollToggle(), out game.fixedIslandScrollText);
        // Close goes in whatever row follows the four toggles and two sliders, so adding a setting
        // above keeps it last.
        AddButton(rows, rows.rows.Length, rows.transform, game.Close);

        var graphicsPage = Node("GraphicSettings", canvas, typeof(Image));
        graphicsPage.SetActive(false);
        var graphics = settings.graphicSettingsMenu = graphicsPage.AddComponent<GraphicSettingsMenu>();
        rows = graphics.menu = Rows(Node("GraphicSettingsList", graphicsPage.transform), null);
        // Each slider is followed by its apply button, and every one is appended at the next free
        // row, so the rows alternate: resolution, apply, display, apply monitor, framerate cap,
        // fullscreen, cursor, close.
        graphics.resolutionSlider = Slider(rows, "Resolution", 1f, v => graphics.ChangeResolution(), out graphics.selectedResolutionText);
        // Only the resolution apply button is kept on the component; the other buttons are
        // reachable only through their rows.
        graphics.resolutionButton = AddButton(rows, rows.rows.Length, rows.transform, graphics.ApplyResolution);
        graphics.displaySlider = Slider(rows, "Display", 1f, v => graphics.ChangeDisplay(), out graphics.selectedDisplayText);
        AddButton(rows, rows.rows.Length, rows.transform, graphics.ApplyMonitor);
        graphics.framerateCapSlider = Slider(rows, "FramerateCap", 1f, v => graphics.ChangeFramerateCap(), out graphics.selectedFramerateCapText);
        AddButton(rows, rows.rows.Length, rows.transform, graphics.ToggleFullscreen);
        graphics.disableCustomCursorSlider = Slider(rows, "HardwareCursor", 1f, v => graphics.ChangeCustomCursor(), out graphics.customCursorText);
        AddButton(rows, rows.rows.Length, rows.transform, graphics.Close);
        // Only the hub is returned; the game and graphics pages are reached through its
        // gameSettingsMenu and graphicSettingsMenu fields.
        return settings;
    }

    // A menu on `options` whose rows 0-2 each have a "<" and a ">" button.
    static GamepadMultiRowMenu Arrows(GameObject options, UnityAction left, UnityAction right)
    {
        // The left button is added before the right in each row, giving each of rows 0-2 a
        // left-then-right pair.
        var menu = Rows(options, null);
        for (int row = 0; row < 3; row++)
        {
            AddButton(menu, row, options.transform, left);
            AddButton(menu, row, options.transform, right);
        }
        return menu;
    }

    // A slider in a row of its own, with its label.
    static Slider Slider(GamepadMultiRowMenu rows, string name, float maxValue, UnityAction<float> changed, out TextMeshProUGUI label)
    {
        // Node creates the named child with a Slider component, and GetComponent fetches that
        // component.
        var slider = Node(name, rows.transform, typeof(Slider)).GetComponent<Slider>();
        slider.maxValue = maxValue;
        // The listener is registered through EngineHost.AddPersistentListener rather than with
        // onValueChanged.AddListener.
        EngineHost.AddPersistentListener(slider.onValueChanged, changed);
        // The slider becomes a new last row, so its row index depends on how many rows were added
        // before it.
        rows.Add(slider, rows.rows.Length);
        label = Text("Text", slider.transform);
        return slider;
    }

    /// <summary>
    /// Works like Slider without a maximum: the toggle becomes a new last row, and its "Text" child
    /// is returned as the label.
    /// </summary>
    static Toggle Toggle(GamepadMultiRowMenu rows, string name, UnityAction<bool> changed, out TextMeshProUGUI label)
    {
        var toggle = Node(name, rows.transform, typeof(Toggle)).GetComponent<Toggle>();
        EngineHost.AddPersistentListener(toggle.onValueChanged, changed);
        rows.Add(toggle, rows.rows.Length);
        label = Text("Text", toggle.transform);
        return toggle;
    }

    /// <summary>
    /// Creates a named child with a TextMeshProUGUI and returns that component.
    /// </summary>
    public static TextMeshProUGUI Text(string name, Transform parent)
    {
        return Node(name, parent, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
    }
}
