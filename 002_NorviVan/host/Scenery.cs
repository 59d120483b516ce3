// What else the scenes hold: level scripts, prompts and tooltips on the HUD, menu helpers, fixed texts,
// and the world's presentation (sky, water, clouds, borders, seagulls).
using NorviVan.LevelScripts;
using NorviVan.UI;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using static NorviVan.Host.Menus;

namespace NorviVan.Host
{
    public static class Scenery
    {
        /// <summary>
        /// The story's quests and Luna's wish for a clear harbour, done once no debris is left around x 180;
        /// the quest and its step have the text keys the journal and the side list read.
        /// </summary>
        public static readonly string Quests = Story.Quests.Replace("</quests>", "<Quest id='Cleanup' defaultState='Started'>"
            + "<character>Luna</character><steps><shortDescription>quest.cleanup</shortDescription><longDescription>quest.cleanup.long</longDescription><ChildSteps>"
            + "<QuestStep stepId='debris'><shortDescription>quest.cleanup.debris</shortDescription><longDescription>quest.cleanup.debris.long</longDescription></QuestStep>"
            + "</ChildSteps></steps></Quest></quests>");
        const int DebrisLayer = 8;

        /// <summary>
        /// Completes the awake game scene: the lighthouse (reached once the harbour is clear, when its
        /// keeper's boat comes in), a flag pole (usable once Luna has her fish), the tree's fruit, the
        /// dock kept free of buildings, the pixel-perfect camera (320×180 at one unit a pixel), the HUD's
        /// prompts and tooltips, and the world's presentation.
        /// </summary>
        public static void Level(Transform ui, SceneControls controls)
        {
            EngineHost.SetLayerName(DebrisLayer, "Debris");
            GameObject.Find("Debris").layer = DebrisLayer;
            var area = Hidden("HarbourArea", null, typeof(BoxCollider2D), typeof(DebrisQuestCheck));
            area.transform.position = new Vector3(180, -60);
            area.GetComponent<BoxCollider2D>().size = new Vector2(60, 60);
            area.GetComponent<BoxCollider2D>().isTrigger = true;
            area.GetComponent<DebrisQuestCheck>().questId = "Cleanup";
            area.GetComponent<DebrisQuestCheck>().stepId = "debris";
            area.SetActive(true);

            var lighthouse = Shore("Lighthouse", -170, typeof(LighthouseInteractable), typeof(BoatEnable));
            var message = lighthouse.GetComponent<LighthouseInteractable>().messageWindow = Message("LighthouseMessage", ui, typeof(MessageWindow)).GetComponent<MessageWindow>();
            message.label = message.GetComponentInChildren<TextMeshProUGUI>(true);
            var keeper = lighthouse.GetComponent<BoatEnable>();
            keeper.boat = Part("KeeperBoat", null, typeof(SpriteRenderer));
            keeper.boat.transform.position = new Vector3(-400, -60);
            keeper.dockInteractable = lighthouse.GetComponent<Interactable>();
            keeper.quest = "Cleanup";
            keeper.step = "debris";
            // A static building of the level: its flag is saved and restored with it.
            var pole = Shore("FlagPole", -110, typeof(TestTree), typeof(InteractableEnabler), typeof(SpriteRenderer), typeof(UniqueId), typeof(Building));
            pole.GetComponent<SpriteRenderer>().sprite = Harbour.Sprite(4, 40);
            pole.GetComponent<UniqueId>().id = "harbour.flagpole";
            var mast = pole.GetComponent<Building>().description = ScriptableObject.CreateInstance<BuildingDescription>();
            mast.id = "flagpole";
            mast.prefab = pole.GetComponent<Building>();
            mast.layer = BuildingLayer.Island1;
            pole.GetComponent<TestTree>().flag = Hidden("Flag", pole.transform, typeof(SpriteRenderer));
            pole.GetComponent<InteractableEnabler>().quest = "Fish";
            pole.GetComponent<InteractableEnabler>().step = "fish";

            var tree = GameObject.Find("Tree");
            tree.SetActive(false);
            var fruit = tree.AddComponent<TwoPartItemBuilding>();
            fruit.harvestablePart = Part("Fruit", tree.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            fruit.highlightMaterial = new Material(Shader.Find("Sprites/Outline"));
            tree.SetActive(true);
            var dock = Part("DockRestriction", null, typeof(BuildingRestriction)).GetComponent<BuildingRestriction>();
            dock.transform.position = new Vector3(60, -60);
            dock.layer[0] = BuildingLayer.Water;
            dock.rangeSource = BuildingRestriction.Source.Range;
            dock.relativeRange = new RangeFloat(-20, 20);
            // Steering a helper takes the input focus, which nothing in the game hands it; awake, it would
            // steer the helper from the player's stick.
            var steering = Object.FindObjectOfType<HelperStop>().helperPrefab.AddComponent<HelperBoatPlayerInput>();
            steering.enabled = false;

            Camera.main.gameObject.AddComponent<PixelPerfectCamera>().assetsPPU = 1;
            Hud(ui);
            World(controls.boat);
        }

        /// <summary>
        /// Something on the shore (top at y 0) at x that the player on foot reaches, these components on it.
        /// </summary>
        static GameObject Shore(string name, float x, params System.Type[] components)
        {
            var go = Hidden(name, null, typeof(BoxCollider2D), typeof(Interactable));
            go.transform.position = new Vector3(x, 10);
            go.GetComponent<BoxCollider2D>().size = new Vector2(20, 20);
            go.GetComponent<BoxCollider2D>().isTrigger = true;
            go.GetComponent<Interactable>().mask = 1;
            go.GetComponent<Interactable>().message = "";
            foreach (var type in components)
                go.AddComponent(type);
            go.SetActive(true);
            return go;
        }

        /// <summary>
        /// The keys of the prompts, a prompt on the inventory and build buttons, their tooltips (text on
        /// one, a custom one on the other), the canvas scaling and the on-screen walk buttons.
        /// </summary>
        static void Hud(Transform ui)
        {
            var keyboard = ReInput.controllers.Keyboard;
            EngineHost.BindAction("Inventory", keyboard, 'i', "I");
            EngineHost.BindAction("Build", keyboard, 'b', "B");
            var inventory = ui.GetComponentInChildren<MainUI>().inventoryButton;
            var build = ui.GetComponentInChildren<MainUI>().buildingButton;
            Prompt(inventory.transform, "Inventory").hideWhenDisabled = inventory;
            Prompt(build.transform, "Build");

            var tooltips = ui.gameObject.AddComponent<TooltipEngine>();
            tooltips.tooltipHintPrefab = EngineHost.NewPrefab("Tooltip", typeof(RectTransform), typeof(BasicHintDisplay));
            ((RectTransform)tooltips.tooltipHintPrefab.transform).sizeDelta = new Vector2(200, 80);
            var display = tooltips.tooltipHintPrefab.GetComponent<BasicHintDisplay>();
            display.header = Part("Header", display.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            display.text = Part("Text", display.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            var hint = inventory.gameObject.AddComponent<UITextHint>();
            hint.tooltipName = "Inventory";
            hint.tooltipDesc = "What the boat carries";
            build.gameObject.AddComponent<UIHint>().prefab = EngineHost.NewPrefab("BuildHint", typeof(RectTransform), typeof(Image));
            ui.gameObject.AddComponent<UIScaler>();

            var touch = Hidden("WalkTouchControl", ui, typeof(WalkTouchControl)).GetComponent<WalkTouchControl>();
            touch.leftButton = (RectTransform)Part("Left", touch.transform, typeof(Image)).transform;
            touch.rightButton = (RectTransform)Part("Right", touch.transform, typeof(Image)).transform;
            touch.gameObject.SetActive(true);
        }

        /// <summary>
        /// An Xbox One pad plugged in, its Y and X buttons mapped to the actions of the HUD's prompts.
        /// </summary>
        public static void Pad()
        {
            var pad = EngineHost.ConnectJoystick(new System.Guid("19002688-7406-4f4a-8340-8d25335406c8"));
            EngineHost.BindAction("Inventory", pad, 9, "Y");
            EngineHost.BindAction("Build", pad, 8, "X");
        }

        /// <summary>
        /// A prompt on button showing the key or pad button of action.
        /// </summary>
        static ButtonPressTooltip Prompt(Transform button, string action)
        {
            var go = Hidden("Prompt", button, typeof(Image), typeof(CanvasGroup), typeof(ButtonPressTooltipDisplay), typeof(ButtonPressTooltip));
            var display = go.GetComponent<ButtonPressTooltipDisplay>();
            display.canvasGroup = go.GetComponent<CanvasGroup>();
            display.textHint = Part("Key", go.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            display.keyboardSprite = Resources.Load<Sprite>("ui/key");
            var prompt = go.GetComponent<ButtonPressTooltip>();
            prompt.actionName = action;
            prompt.spriteAtlas = new SpriteAtlas();
            go.SetActive(true);
            return prompt;
        }

        /// <summary>
        /// The sky and water under it, the clouds,
        /// a bobbing buoy, the boat's fishing line, the world's borders and the seagulls.
        /// </summary>
        static void World(BoatPlayer boat)
        {
            Part("Sky", null, typeof(SpriteRenderer), typeof(CameraExpander)).transform.position = new Vector3(0, 60);
            Part("Water", null, typeof(SpriteRenderer), typeof(WatterFillerUpdate)).transform.position = new Vector3(0, -70);
            var cloud = EngineHost.NewPrefab("Cloud", typeof(SpriteRenderer), typeof(FloatingElement));
            cloud.GetComponent<SpriteRenderer>().sprite = Harbour.Sprite(100, 20);
            cloud.GetComponent<FloatingElement>().emptySpaceRangeMax = 60;
            var clouds = Hidden("Clouds", null, typeof(ParallaxBackground)).GetComponent<ParallaxBackground>();
            clouds.transform.position = new Vector3(0, 50);
            clouds.targetCamera = Camera.main;
            clouds.backgroundPrefabs = new[] { cloud };
            clouds.relativeToCamera = new Vector3(0.25f, 0);
            clouds.topRight = new Vector2(0, 20);
            clouds.autoExpand = true;
            clouds.gameObject.SetActive(true);
            var buoy = Part("Buoy", Part("BuoyAnchor", null).transform, typeof(SpriteRenderer), typeof(WaveMovement)).GetComponent<WaveMovement>();
            buoy.transform.parent.position = new Vector3(420, -60);
            buoy.range = new Vector2(1, 2);
            buoy.rate = new Vector2(4, 3);

            var line = Part("Line", boat.transform, typeof(LineRenderer)).GetComponent<LineRenderer>();
            line.sharedMaterial = new Material(Shader.Find("FishingLine"));
            boat.bobber.gameObject.AddComponent<FishingLine>().fishingLine = line;

            var borders = Hidden("WorldBorders", null, typeof(WolrdBorders)).GetComponent<WolrdBorders>();
            borders.left = -250;
            borders.right = 650;
            borders.rectangles = Pair("Dark", borders.transform);
            borders.fogBottom = Pair("FogBottom", borders.transform);
            borders.fogTop = Pair("FogTop", borders.transform);
            borders.gameObject.SetActive(true);

            var gull = EngineHost.NewPrefab("Seagull", typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider2D), typeof(Seagull), typeof(SeagullAI));
            gull.GetComponent<BoxCollider2D>().isTrigger = true;
            // The take-off clip ends with its event.
            EngineHost.AddAnimationEvent("Flying", 0.5f, "TakeoffDone");
            Part("Seagulls", null, typeof(SeagullSpawner)).GetComponent<SeagullSpawner>().seagullPrefab = gull;
            // Sam, a gull perched on the shore's end, is steered while he holds the input focus, which
            // nothing in the game hands him.
            var sam = Part("Sam", null, typeof(SpriteRenderer), typeof(Animator), typeof(Seagull), typeof(SeagullPlayerInput));
            sam.transform.position = new Vector3(-190, 0);
            sam.GetComponent<SeagullPlayerInput>().enabled = false;
        }

        static SpriteRenderer[] Pair(string name, Transform parent)
        {
            return new[] { Part(name, parent, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>(), Part(name, parent, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>() };
        }

        /// <summary>
        /// Completes the main menu scene before it wakes: mouse hover selects the menu's entries, a
        /// double click loads a slot, the slot list scrolls to the selection, a click beside the load
        /// menu closes it, and the fixed labels are translated.
        /// </summary>
        public static void MainMenu(Transform canvas)
        {
            var main = canvas.Find("MainMenu");
            foreach (var name in new[] { "StartContinue", "Load", "Options", "Quit" })
                main.Find(name).gameObject.AddComponent<HoverSelector>();
            Label(main.Find("Load"), "menu.load");
            Label(main.Find("Options"), "menu.options");
            Label(main.Find("Quit"), "menu.quit");
            var load = canvas.GetComponentInChildren<LoadMenu>(true);
            load.sessionItems.itemPrefab.AddComponent<ClickSubmit>();
            var scroll = load.GetComponent<SimpleMenu>().window.AddComponent<ScrollRect>();
            scroll.viewport = (RectTransform)scroll.transform;
            scroll.content = (RectTransform)load.sessionItems.transform;
            load.sessionItems.gameObject.AddComponent<SelectedItemScroller>().scrollRect = scroll;
            var closer = load.GetComponent<SimpleMenu>().overlay.AddComponent<MenuMouseCloser>();
            closer.closeRequest = new UnityEngine.Events.UnityEvent();
            EngineHost.AddPersistentListener(closer.closeRequest, load.GetComponent<SimpleMenu>().Close);
        }

        static void Label(Transform button, string key)
        {
            Part("Label", button, typeof(TextMeshProUGUI), typeof(TextTranslation)).GetComponent<TextMeshProUGUI>().text = key;
        }
    }
}
