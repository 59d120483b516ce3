// The menus the scenes hold, with the fields and events their scenes set: the main menu's sub-menus and the pause menu.
using System;
using NorviVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace NorviVan.Host
{
    /// <summary>
    /// Static builders that create the menus' objects in code and wire their fields and events.
    /// Most helpers return what they made so a caller can keep setting it in one expression; Menu
    /// and Hidden leave their root inactive, so nothing added under it wakes before the scene
    /// activates it.
    /// </summary>
    public static class Menus
    {
        /// <summary>
        /// Completes the main menu (a child of canvas, not yet awake): cursor, music, button events,
        /// and the load, options, control-mode and demo-message menus, which start hidden.
        /// </summary>
        public static void FillMainMenu(MainMenu main, Transform canvas)
        {
            main.menuMusic = Resources.Load<AudioClip>("music/menu");
            main.fishCursor = Cursor(main.transform);
            // Both components are fetched from main's own object, so main must already sit beside
            // a SimpleMenu and a SelectedChildTracker, as the main menu scene builds it.
            EngineHost.AddPersistentListener(main.GetComponent<SimpleMenu>().OnOpen, main.CheckControlSelection);
            EngineHost.AddPersistentListener(main.GetComponent<SelectedChildTracker>().selectionChanged, main.SelectionChanged);
            Click(main.startContinueButton, main.StartOrContinue);
            Click(main.loadButton, main.LoadGame);
            // Options and Quit have no fields on main, so they are created here as children, while
            // the start/continue and load buttons are expected to be set already.
            Click(Part("Options", main.transform, typeof(Button)), main.Options);
            Click(Part("Quit", main.transform, typeof(Button)), main.Quit);

            var loadMenu = Menu("LoadMenu", canvas, typeof(LoadMenu));
            var load = loadMenu.GetComponent<LoadMenu>();
            Override(loadMenu, load.OpenAnimation, load.CloseAnimation);
            // Slots carries both the container and the tracker, which is why the next line can
            // take the tracker straight from the container.
            load.sessionItems = Part("Slots", loadMenu.window.transform, typeof(DataItemContainer), typeof(SelectedChildTracker)).GetComponent<DataItemContainer>();
            load.sessionSelection = load.sessionItems.GetComponent<SelectedChildTracker>();
            EngineHost.AddPersistentListener(load.sessionSelection.selectionChanged, load.OnItemChanged);
            var slot = Choice(EngineHost.NewPrefab("Slot", typeof(RectTransform), typeof(LoadProfileItem)));
            slot.AddComponent<CancelHandler>().onCancel = new UnityEvent();
            var row = slot.GetComponent<LoadProfileItem>();
            row.label = Part("Label", slot.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            row.moneyLabel = Part("Money", slot.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            row.moneyIcon = Part("MoneyIcon", slot.transform, typeof(Image)).GetComponent<Image>();
            load.sessionItems.itemPrefab = slot;
            // Click returns the button object it wired, so the erase button is stored in the same
            // statement.
            load.eraseButton = Click(Part("Erase", loadMenu.window.transform, typeof(Button)), load.Erase);
            // The confirm window is a separate hidden menu on the canvas, not part of the load
            // window; its label is the one Message creates, found with includeInactive true
            // because the menu is still inactive.
            load.confirmWindow = Message("ConfirmWindow", canvas, typeof(ConfirmWindow)).GetComponent<ConfirmWindow>();
            load.confirmWindow.label = load.confirmWindow.GetComponentInChildren<TextMeshProUGUI>(true);
            // The list object itself is selected first, since no slot row exists yet when this
            // runs.
            loadMenu.firstSelected = load.sessionItems.gameObject;
            main.loadMenu = loadMenu;

            // Each Options call builds a new options menu, so the main menu and the pause menu
            // each hold their own.
            main.optionsMenu = Options(canvas);
            // The tracker and ControlModeSelection go on the menu's root, so the two choices below
            // become siblings of Overlay and Window rather than children of the window.
            main.controlSelectionMenu = Menu("ControlSelection", canvas, typeof(SelectedChildTracker), typeof(ControlModeSelection));
            var modes = main.controlSelectionMenu.GetComponent<ControlModeSelection>();
            modes.selectionTracker = modes.GetComponent<SelectedChildTracker>();
            // Part gives a bare child here; Choice adds the Selectable that GetComponent then
            // returns.
            modes.keyboardMode = Choice(Part("KeyboardOrController", modes.transform)).GetComponent<Selectable>();
            modes.mouseMode = Choice(Part("MouseOnly", modes.transform)).GetComponent<Selectable>();
            main.controlSelectionMenu.firstSelected = modes.keyboardMode.gameObject;
            main.demoMessageMenu = Message("DemoMessage", canvas, typeof(MessageWindow));
        }

        /// <summary>
        /// The game scene's pause menu (resume, options, main menu, quit) on canvas, and the session
        /// loader on the engine object.
        /// </summary>
        public static PauseMenu Pause(Transform canvas, SceneControls controls)
        {
            // The loader goes on the controls' object, outside the hidden menu, so it does not
            // wait for the pause menu to be activated.
            controls.gameObject.AddComponent<GameSessionLoader>();
            var menu = Menu("PauseMenu", canvas, typeof(PauseMenu));
            var pause = menu.GetComponent<PauseMenu>();
            pause.activeMenu = menu;
            Override(menu, pause.OpenAnimation, pause.CloseAnimation);
            // Unlike the main menu, the pause menu keeps its tracker and cursor on the window, not
            // on the root.
            pause.selectionTracker = menu.window.AddComponent<SelectedChildTracker>();
            EngineHost.AddPersistentListener(pause.selectionTracker.selectionChanged, pause.OnSelectionChanged);
            pause.fishCursor = Cursor(menu.window.transform);
            pause.optionsMenu = Options(canvas);
            menu.firstSelected = Click(Part("Resume", menu.window.transform, typeof(Button)), pause.Resume);
            Click(Part("Options", menu.window.transform, typeof(Button)), pause.Options);
            Click(Part("MainMenu", menu.window.transform, typeof(Button)), pause.MainMenu);
            Click(Part("Quit", menu.window.transform, typeof(Button)), pause.Quit);
            // This must come after the four buttons exist: it only reaches Selectables already
            // under the window, so an entry added later would get no cancel handler.
            CancelCloses(menu);
            controls.pauseMenu = pause;
            return pause;
        }

        static SimpleMenu Options(Transform canvas)
        {
            var menu = Menu("OptionsMenu", canvas, typeof(OptionsMenu));
            var options = menu.GetComponent<OptionsMenu>();
            options.inputMode = Part("InputMode", menu.window.transform, typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
            options.showHints = OptionToggle("ShowHints", menu, options.ButtonHintsInputChanged);
            options.mouseOnlyInput = OptionToggle("MouseOnly", menu, options.MouseOnlyInputChanged);
            options.simplifiedFishingMode = OptionToggle("SimplifiedFishing", menu, options.SimplifiedFishingInputChanged);
            options.soundSlider = Part("Sound", menu.window.transform, typeof(Slider)).GetComponent<Slider>();
            // The slider's float is dropped because ChangeSoundVolume takes no argument.
            EngineHost.AddPersistentListener(options.soundSlider.onValueChanged, v => options.ChangeSoundVolume());
            options.musicSlider = Part("Music", menu.window.transform, typeof(Slider)).GetComponent<Slider>();
            EngineHost.AddPersistentListener(options.musicSlider.onValueChanged, v => options.ChangeMusicVolume());
            EngineHost.AddPersistentListener(options.inputMode.onValueChanged, options.InputModeChanged);
            // Back closes the options menu through SimpleMenu.Close directly, not through
            // OptionsMenu.
            Click(Part("Back", menu.window.transform, typeof(Button)), menu.Close);
            menu.firstSelected = options.inputMode.gameObject;
            // Run last, so the dropdown, the three toggles, both sliders and Back all receive a
            // cancel handler.
            CancelCloses(menu);
            return menu;
        }

        /// <summary>
        /// Each entry of the menu's window passes a cancel on to the menu, which closes.
        /// </summary>
        static void CancelCloses(SimpleMenu menu)
        {
            // includeInactive is needed because the menu root is still hidden; without it the
            // search would skip every entry and none would get a handler.
            foreach (var entry in menu.window.GetComponentsInChildren<Selectable>(true))
                entry.gameObject.AddComponent<CancelHandler>().onCancel = new UnityEvent();
        }

        /// <summary>
        /// A hidden menu with its window and the background overlay its slide-in fades.
        /// </summary>
        public static SimpleMenu Menu(string name, Transform canvas, params Type[] components)
        {
            // SimpleMenu is added while the root is inactive, so its awake waits until the menu is
            // shown.
            var go = Hidden(name, canvas, typeof(SimpleMenu));
            var menu = go.GetComponent<SimpleMenu>();
            // Overlay is created before Window, so Window is the later sibling and is drawn above
            // the overlay.
            menu.overlay = Part("Overlay", go.transform, typeof(Image));
            menu.window = Part("Window", go.transform);
            // Extra component types go on the root, beside SimpleMenu, not on the window.
            foreach (var type in components)
                go.AddComponent(type);
            return menu;
        }

        /// <summary>
        /// A plain Menu with a Label under its window; the window type is added only after the
        /// label exists, while the root is still inactive.
        /// </summary>
        internal static SimpleMenu Message(string name, Transform canvas, Type window)
        {
            var menu = Menu(name, canvas);
            Part("Label", menu.window.transform, typeof(TextMeshProUGUI));
            menu.gameObject.AddComponent(window);
            return menu;
        }

        static void Override(SimpleMenu menu, UnityAction open, UnityAction close)
        {
            // Fresh events replace whatever the overrides held, so each ends with exactly the one
            // listener added below.
            menu.openOverride = new UnityEvent();
            menu.closeOverride = new UnityEvent();
            EngineHost.AddPersistentListener(menu.openOverride, open);
            EngineHost.AddPersistentListener(menu.closeOverride, close);
        }

        /// <summary>
        /// The menu cursor: a looping idle fish and a confirm animation that hides itself when done.
        /// </summary>
        internal static FishCursor Cursor(Transform parent)
        {
            var cursor = Part("FishCursor", parent, typeof(FishCursor)).GetComponent<FishCursor>();
            // Frame sprites come from the lowered name and index: Idle loads
            // "ui/fish_cursor_idle0" and "ui/fish_cursor_idle1", Confirm three sprites numbered 0
            // to 2.
            cursor.idleAnimation = Animation("Idle", cursor.transform, 2);
            // Set after Animation returns, because Animation resets loop to false.
            cursor.idleAnimation.loop = true;
            cursor.confirmAnimation = Animation("Confirm", cursor.transform, 3);
            cursor.confirmAnimation.disableGameObjectOnFinish = true;
            cursor.confirmAnimation.onAnimationDone = new UnityEvent();
            EngineHost.AddPersistentListener(cursor.confirmAnimation.onAnimationDone, cursor.OnConfirmAnimationDone);
            // Only the confirm animation starts inactive; the idle one stays active.
            cursor.confirmAnimation.gameObject.SetActive(false);
            return cursor;
        }

        static BasicAnimation Animation(string name, Transform parent, int frames)
        {
            var animation = Part(name, parent, typeof(Image), typeof(BasicAnimation)).GetComponent<BasicAnimation>();
            animation.animationParts = new Sprite[frames];
            for (var i = 0; i < frames; i++)
                animation.animationParts[i] = Resources.Load<Sprite>("ui/fish_cursor_" + name.ToLower() + i);
            animation.animTime = 0.1f;
            animation.loop = animation.returnOnFinish = false;
            return animation;
        }

        /// <summary>
        /// A selectable entry whose submit goes on to its menu, reporting its selection to the parent.
        /// </summary>
        static GameObject Choice(GameObject go)
        {
            // The AcceptHandler gets a new, empty event; this code adds no listener to it.
            go.AddComponent<Selectable>();
            go.AddComponent<SelectionReporter>();
            go.AddComponent<AcceptHandler>().onSubmit = new UnityEvent();
            return go;
        }

        internal static GameObject Click(GameObject button, UnityAction action)
        {
            // The object must already carry a Button, as each Part call passed here gives it;
            // otherwise GetComponent returns null and reading onClick throws.
            button.AddComponent<SelectionReporter>();
            EngineHost.AddPersistentListener(button.GetComponent<Button>().onClick, action);
            return button;
        }

        static Toggle OptionToggle(string name, SimpleMenu menu, UnityAction<bool> changed)
        {
            var toggle = Part(name, menu.window.transform, typeof(Toggle)).GetComponent<Toggle>();
            // The toggle's new bool state is passed straight to the options handler.
            EngineHost.AddPersistentListener(toggle.onValueChanged, changed);
            return toggle;
        }

        /// <summary>
        /// A child of parent, laid out on it (a world object when parent is null), with these components.
        /// </summary>
        public static GameObject Part(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name);
            // With a null parent the object stays a plain Transform at the scene root, as the
            // world objects built elsewhere need.
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
                // Adding a RectTransform replaces the object's Transform; it is done after
                // parenting, with worldPositionStays false so no world position is carried over.
                go.AddComponent<RectTransform>();
            }
            foreach (var type in components)
                go.AddComponent(type);
            return go;
        }

        /// <summary>
        /// Like Part, but inactive before its components are added, so none wakes until it is activated.
        /// </summary>
        public static GameObject Hidden(string name, Transform parent, params Type[] components)
        {
            // Part is called with no types so that every component is added only after the object
            // is deactivated; passing them to Part would wake them at once under an active parent.
            var go = Part(name, parent);
            go.SetActive(false);
            foreach (var type in components)
                go.AddComponent(type);
            return go;
        }
    }
}
