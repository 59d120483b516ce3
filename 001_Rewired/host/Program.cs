// Starts the sky-trading game: plays the engine's part (data folder, scenes, frame loop, input).
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Program
{
    // Game time that runs after each input line.
    const int FramesPerLine = 120;

    // The trade goods of the scenes' resource loader: name, stack size, base price in bronze coins.
    static readonly object[] Goods = {
        "res_wood", 20, 10, "res_stone", 20, 12, "res_apple", 20, 8, "res_wheat", 20, 8, "res_sand", 20, 10,
        "res_iron", 20, 18, "res_gem", 10, 40, "res_dyes", 20, 22, "res_spices", 20, 24, "res_tea", 20, 20,
        "res_lumber", 20, 25, "res_brick", 20, 28, "res_glass", 20, 30, "res_iron_ingot", 20, 40, "res_flour", 20, 18,
        "res_bread", 20, 30, "res_apple_juice", 20, 24, "res_bottle", 20, 20, "res_medicine", 10, 60, "res_gear", 10, 70,
        "res_battery", 10, 50, "res_golden_egg", 5, 200, "res_scrap", 20, 5,
    };

    /// <summary>
    /// Argument: the data folder (default: a folder under the user's local app data). Each line of
    /// standard input is an action name (e.g. Submit, Cancel, Start) pressed for one frame, an axis
    /// (Horizontal, -Vertical), "hold NAME..." or "mouse NAME" held for the game time that follows the
    /// line; an empty line only lets time run.
    /// </summary>
    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0]
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SkyTrading"));
        string shown = "";
        while (true)
        {
            EngineHost.RunFrames(FramesPerLine);
            LetGo();
            string now = "[scene " + SceneManager.GetActiveScene().name + (GameObject.Find("PressAnyButton") != null ? ", press any button" : "")
                + (MenuManager.currentManager != null && MenuManager.currentManager.getCurrentMenu() != null ? ", menu " + MenuManager.currentManager.getCurrentMenu().GetId() : "")
                + (GameObject.Find("eventInteractButton") != null ? ", eventInteractButton" : "") + "]";
            if (now != shown)
                Console.WriteLine(shown = now);
            if (EngineHost.QuitRequested)
                break;
            string line = Console.ReadLine();
            if (line == null)
                break;
            Press(line.Trim());
        }
    }

    // A clean engine with the game's scenes, loading the first scene on the next frame.
    public static void Start(string dataPath)
    {
        Setup(dataPath);
        SceneManager.LoadScene("LoadingScene");
    }

    public static void Setup(string dataPath)
    {
        EngineHost.Reset();
        held = null;
        EngineHost.DataPath = dataPath;
        EngineHost.RegisterScene("LoadingScene", () => BuildLoadingScene());
        EngineHost.RegisterScene("MainMenuScene", () => BuildMainMenuScene());
        EngineHost.RegisterScene("MapScene", () => IslandScene.Build());
        EngineHost.RegisterScene("NavigationScene", () => NavigationScene.Build());
        EngineHost.RegisterScene("EventScene", () => NavigationScene.BuildEvent());
    }

    // What the last line holds, let go by LetGo, and the object the mouse is on.
    static Action held;
    static GameObject hovered;

    /// <summary>
    /// An action pressed for one frame. Horizontal/Vertical ("-" first the negative way) push the
    /// axis, "hold NAME..." holds the named actions down, and "mouse NAME" presses the mouse on the
    /// active object NAME (its pointer handlers, and OnMouseDown when it has a collider), until LetGo;
    /// "mouse NAME N" the N-th such object counted from 0, when several share the name. A key name
    /// (Escape) presses that key.
    /// </summary>
    public static void Press(string action)
    {
        string axis = action.TrimStart('-');
        var target = action.StartsWith("mouse ") ? GameObject.Find(action.Substring(6)) : null;
        string[] words = action.Split(' ');
        int nth;
        if (target == null && words.Length == 3 && words[0] == "mouse" && int.TryParse(words[2], out nth))
        {
            var named = Array.FindAll(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == words[1]);
            target = nth < named.Length ? named[nth].gameObject : null;
        }
        if (axis == "Horizontal" || axis == "Vertical")
        {
            EngineHost.SetAxis(axis, axis == action ? 1f : -1f);
            held = () => EngineHost.SetAxis(axis, 0f);
        }
        else if (target != null)
        {
            var pointer = new PointerEventData(EventSystem.current) { pointerCurrentRaycast = new RaycastResult { gameObject = target } };
            // Moving onto the object, the mouse leaves the one it was on.
            if (target != hovered)
            {
                ExecuteEvents.Execute(hovered, pointer, ExecuteEvents.pointerExitHandler);
                ExecuteEvents.Execute(hovered = target, pointer, ExecuteEvents.pointerEnterHandler);
            }
            ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerDownHandler);
            if (target.GetComponent<Collider2D>() != null)
                target.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
            held = () =>
            {
                ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerUpHandler);
                ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerClickHandler);
                if (target != null && target.GetComponent<Collider2D>() != null)
                    target.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
            };
        }
        else if (action.StartsWith("hold "))
        {
            string[] names = action.Substring(5).Split(' ');
            foreach (string name in names)
                EngineHost.Hold(name);
            held = () => { foreach (string name in names) EngineHost.Release(name); };
        }
        else if (Enum.IsDefined(typeof(KeyCode), action))
            EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), action));
        else if (action.Length > 0)
            EngineHost.Press(action);
    }

    // Lets go of what the last line held, and runs a frame so the game sees it let go.
    public static void LetGo()
    {
        if (held == null)
            return;
        held();
        held = null;
        EngineHost.RunFrame();
    }

    /// <summary>
    /// What every scene holds: the main camera, event system, menu stack, UI lookups, sound clips,
    /// the music handler (kept across scenes) and the resource table.
    /// </summary>
    public static void Common()
    {
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        new GameObject("EventSystem", typeof(EventSystem));
        new GameObject("MenuManager", typeof(MenuManager));
        new GameObject("UILookup").AddComponent<UILookup>().customMouseCursor = new Texture2D(32, 32);
        var holder = new GameObject("MusicHolder");
        holder.SetActive(false);
        var clips = holder.AddComponent<MusicHolder>();
        foreach (var field in typeof(MusicHolder).GetFields())
            if (field.FieldType == typeof(AudioClip))
                field.SetValue(clips, Resources.Load<AudioClip>("sounds/" + field.Name));
            else if (field.FieldType == typeof(AudioClip[]))
                field.SetValue(clips, new[] { Resources.Load<AudioClip>("sounds/" + field.Name) });
        holder.SetActive(true);
        var music = new GameObject("MusicHandler");
        music.SetActive(false);
        Node("SoundPlayer", music.transform, typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(AudioSource));
        music.AddComponent<MusicHandler>().musicSource = music.AddComponent<AudioSource>();
        music.SetActive(true);
        var loader = new GameObject("ResourceLoader");
        loader.SetActive(false);
        var goods = new ResourceLoader.Resource[Goods.Length / 3];
        for (int i = 0; i < goods.Length; i++)
            goods[i] = new ResourceLoader.Resource { resourceName = (string)Goods[3 * i], resourceIconPath = ((string)Goods[3 * i]).Substring(4),
                maxStackSize = (int)Goods[3 * i + 1], basePriceBronzeCoins = (int)Goods[3 * i + 2] };
        loader.AddComponent<ResourceLoader>().defaultResources = goods;
        loader.SetActive(true);
    }

    /// <summary>
    /// The first scene: loading bar, the hidden "press any button" panel and the language menu.
    /// </summary>
    public static LoadingScene BuildLoadingScene()
    {
        Common();
        var canvas = Node("Canvas", null, typeof(Canvas));
        canvas.SetActive(false);
        var loadingPanel = Node("Loading", canvas.transform);
        var anyButtonPanel = Node("PressAnyButton", canvas.transform);
        anyButtonPanel.SetActive(false);
        // The prompt blinks; the loading text is the translation of its key.
        var blink = Fill(anyButtonPanel.AddComponent<AlphaChanger>());
        blink.alphaMin = 0.2f;
        blink.alphaDiff = 0.8f;
        Node("LoadingText", loadingPanel.transform, typeof(TextMeshProUGUI), typeof(TextTranslation)).GetComponent<TextMeshProUGUI>().text = "loading";
        var loading = canvas.AddComponent<LoadingScene>();
        loading.progressBarFront = Node("ProgressBarFront", loadingPanel.transform, typeof(Image)).GetComponent<Image>();
        loading.anyButtonPanel = anyButtonPanel;
        loading.mainCanvas = canvas.GetComponent<Canvas>();
        loading.referencePixel = Node("ReferencePixel", canvas.transform).transform as RectTransform;
        loading.gameCursor = new Texture2D(32, 32);
        loading.languageChoiceMenu = LanguageMenu(canvas.transform);
        // Clouds drifting behind, laid out by the background layer.
        var cloud = EngineHost.NewPrefab("Cloud", typeof(SpriteRenderer)).AddComponent<FloatingElement>();
        cloud.GetComponent<SpriteRenderer>().sprite = Sprite(32, 16);
        cloud.minDx = 5;
        cloud.maxDx = 15;
        cloud.emptySpaceRangeMin = 40;
        cloud.emptySpaceRangeMax = 80;
        loading.backgrounds = new[] { Node("Clouds", null).AddComponent<ParallaxBackground>() };
        loading.backgrounds[0].backgroundPrefabs = new[] { cloud.gameObject };
        loading.cloudLayers = new ParallaxBackground[0];
        canvas.SetActive(true);
        return loading;
    }

    // A hidden overlay whose container holds the menu rows; the first language is English.
    static LanguageChoiceMenu LanguageMenu(Transform parent)
    {
        var overlay = Node("LanguageMenu", parent, typeof(Image));
        overlay.SetActive(false);
        var languages = overlay.AddComponent<LanguageChoiceMenu>();
        languages.menu = Rows(Node("Languages", overlay.transform), null);
        languages.languageButtons = new[] { Node("English", languages.menu.transform, typeof(Button)).GetComponent<Button>() };
        languages.languageCodes = new[] { "en" };
        return languages;
    }

    /// <summary>
    /// The main menu scene: its menu (new/continue, settings, language, credits, exit), the
    /// language menu, the crash-backup prompt, the credits and the pages in MainMenu.cs.
    /// </summary>
    public static MainMenuScene BuildMainMenuScene()
    {
        Common();
        var canvas = Node("Canvas", null, typeof(Canvas));
        canvas.SetActive(false);
        var scene = canvas.AddComponent<MainMenuScene>();
        scene.mainCanvas = canvas.GetComponent<Canvas>();
        scene.languageText = Text("LanguageText", canvas.transform);
        scene.verticalAdjustableElements = new SamePositionRandomFloat[3];
        for (int i = 0; i < 3; i++)
            scene.verticalAdjustableElements[i] = Node("Decor" + i, canvas.transform, typeof(SamePositionRandomFloat)).GetComponent<SamePositionRandomFloat>();
        scene.languageMenu = LanguageMenu(canvas.transform);

        Modal(canvas.transform);

        var credits = Node("Credits", canvas.transform, typeof(Image));
        credits.SetActive(false);
        var creditsMenu = credits.AddComponent<CreditsMenu>();
        Closer(creditsMenu, creditsMenu.Close);
        creditsMenu.creditMenu = Rows(Node("CreditsList", credits.transform), null, creditsMenu.Close);
        creditsMenu.creditsText = Text("CreditsText", creditsMenu.creditMenu.transform);

        var mainMenu = Node("MainMenu", canvas.transform, typeof(Image));
        mainMenu.SetActive(false);
        scene.mainMenu = Rows(mainMenu, Node("Buttons", mainMenu.transform).transform,
            scene.SelectSession, scene.OpenSettings, scene.ChooseLanguage, creditsMenu.Open, scene.ExitGame);
        Fill(scene.mainMenu.selectionIndicator.gameObject.AddComponent<Selector>());
        // A cloud drifting past.
        var drift = Node("Cloud", null, typeof(SpriteRenderer), typeof(SlowMovingCloud)).GetComponent<SlowMovingCloud>();
        drift.GetComponent<SpriteRenderer>().sprite = Sprite(64, 32);
        drift.speed = 10;
        drift.dy = 4;
        MainMenuPages(canvas.transform, scene);
        canvas.SetActive(true);
        return scene;
    }

    /// <summary>
    /// A GamepadMultiRowMenu on `menu` with its selection indicator and one button per row under
    /// `buttons` (default: the menu itself), each clicking the given scene call.
    /// </summary>
    public static GamepadMultiRowMenu Rows(GameObject menu, Transform buttons, params UnityAction[] clicks)
    {
        var rows = menu.AddComponent<GamepadMultiRowMenu>();
        rows.selectionIndicator = Node("SelectionIndicator", menu.transform).transform as RectTransform;
        foreach (var click in clicks)
            AddButton(rows, rows.rows.Length, buttons ?? menu.transform, click);
        return rows;
    }

    // A button at the end of a row of the menu, clicking the given scene call.
    public static Button AddButton(GamepadMultiRowMenu rows, int row, Transform parent, UnityAction click)
    {
        var button = Node(click.Method.Name, parent, typeof(Button), typeof(MultirowMenuButton)).GetComponent<Button>();
        EngineHost.AddPersistentListener(button.onClick, click);
        rows.Add(button, row);
        return button;
    }

    // The confirm dialog: its message over a left and a right button.
    public static ModalMenu Modal(Transform parent)
    {
        var modal = Node("ModalMenu", parent, typeof(Image)).AddComponent<ModalMenu>();
        modal.menu = Rows(Node("Dialog", modal.transform), null, modal.PressLeft, modal.PressRight);
        modal.message = Text("Message", modal.transform);
        modal.leftLabel = modal.menu.GetButtonObject(0, 0).AddComponent<TextMeshProUGUI>();
        modal.rightLabel = modal.menu.GetButtonObject(0, 1).AddComponent<TextMeshProUGUI>();
        return modal;
    }

    public static GameObject Node(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null)
            go.transform.SetParent(parent, false);
        foreach (var type in components)
            go.AddComponent(type);
        return go;
    }

    // A click on the menu's backdrop itself closes it, once the menu has slid in.
    public static void Closer(Component overlay, UnityAction close)
    {
        var closer = overlay.gameObject.AddComponent<MenuMouseCloser>();
        closer.closeRequest = new UnityEvent();
        EngineHost.AddPersistentListener(closer.closeRequest, close);
    }

    public static T Inactive<T>(string name, Transform parent, params Type[] more) where T : Component
    {
        var go = Node(name, parent, more);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    // A prefab holding T (after the other components), with its text and image fields filled.
    public static T Prefab<T>(string name, params Type[] more) where T : Component
    {
        var go = EngineHost.NewPrefab(name, typeof(RectTransform));
        foreach (var type in more)
            go.AddComponent(type);
        return Fill(go.AddComponent<T>());
    }

    public static Sprite Sprite(int width = 32, int height = 32)
    {
        return UnityEngine.Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
    }

    // Gives each empty text, image, slider or rect field of c a child holding one, and its sprite
    // fields blank art, as the scene's hierarchy does.
    public static T Fill<T>(T c) where T : Component
    {
        foreach (var field in c.GetType().GetFields())
        {
            Type type = field.FieldType;
            if (field.IsStatic || field.GetValue(c) != null)
                continue;
            if (type == typeof(TextMeshProUGUI) || type == typeof(Image) || type == typeof(RawImage) || type == typeof(Slider))
                field.SetValue(c, Node(field.Name, c.transform, type).GetComponent(type));
            else if (type == typeof(RectTransform) || type == typeof(Transform))
                field.SetValue(c, Node(field.Name, c.transform).transform);
            else if (type == typeof(Sprite))
                field.SetValue(c, Sprite(16, 16));
            else if (type == typeof(Sprite[]))
                field.SetValue(c, new[] { Sprite(16, 16) });
        }
        return c;
    }
}
