// The harbour part of the game scene: item and fish data, the HUD, fishing and its upgrades, the
// upgrade shop, inventory and building menus, and on the water a fishing spot, debris, a tree and a helper stop.
using System;
using NorviVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static NorviVan.Host.Menus;

namespace NorviVan.Host
{
    public static class Harbour
    {
        /// <summary>
        /// Fills the level whose UI root (holding UIFlyingEffects) and engine are still inactive.
        /// </summary>
        public static void Build(Transform ui, SceneControls controls)
        {
            // Windows runs first because its fishing setup reads FishingIO.itemDB, which
            // GameLevel.Engine sets. It also writes the level's upgrades and FishingIO.upgrades,
            // which the shop reads later.
            Windows(ui, controls);
            Part("Helpers", null, typeof(HelperScheduler));
            // The spot at x 260 allows only perch, the one fish id that Data defines in both its
            // fish and item lists.
            Thing("FishingSpot", 260, typeof(FishingSpot)).GetComponent<FishingSpot>().allowedFish = new[] { "perch" };
            var debris = Thing("Debris", 180, typeof(SpriteRenderer), typeof(Debris)).GetComponent<Debris>();
            debris.GetComponent<UniqueId>().id = "harbour.debris";
            // wood matches the item id in Data, as does the tree's itemId below.
            debris.itemId = "wood";
            // Clearing the debris shows a splinters template that has only a sprite renderer and
            // plays the single clip from sound/debris. Resources.Load gives null if that clip is
            // missing.
            debris.debrisDeathEffect = EngineHost.NewPrefab("Splinters", typeof(SpriteRenderer));
            debris.possibleDebrisClearSounds = new[] { Resources.Load<AudioClip>("sound/debris") };
            // Interaction masks: 2 the player's boat, 4 the helper boats.
            var tree = Thing("Tree", 340, typeof(HarvestableBuilding));
            // 2 | 4 is 6 with both bits set, so either kind of boat can reach the tree.
            tree.GetComponent<Interactable>().mask = 2 | 4;
            tree.GetComponent<HarvestableBuilding>().itemId = "wood";
            tree.GetComponent<HarvestableBuilding>().addTime = 10;
            // The stop sits at x 500 on the same y -60 water line as the Thing objects.
            HelperStop(new Vector3(500, -60));
        }

        /// <summary>
        /// The HUD, the fishing display, the inventory and the building menus, on ui (holding UIFlyingEffects).
        /// </summary>
        public static void Windows(Transform ui, SceneControls controls)
        {
            // Hud needs the UIFlyingEffects that GameLevel.Ui adds to the UI root; without it,
            // effects is null.
            Hud(ui.GetComponent<UIFlyingEffects>());
            Fishing(controls.GetComponent<FishingIO>(), ui);
            // The inventory window is stored on the controls, as the building and teardown menus
            // are inside Buildings.
            controls.inventoryWindow = Inventory(ui);
            Buildings(ui, controls);
        }

        /// <summary>
        /// A stop at "at" keeping one helper boat (holding two items) afloat beside it.
        /// </summary>
        public static HelperStop HelperStop(Vector3 at)
        {
            // A null parent puts the stop at the root, and its transform is then moved to at.
            var stop = Part("HelperStop", null, typeof(HelperStop)).GetComponent<HelperStop>();
            stop.transform.position = at;
            stop.position = new Vector3(0, at.y);
            // The helper is built as a prefab template, and the stop holds only that template.
            stop.helperPrefab = EngineHost.NewPrefab("Helper", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Animator),
                typeof(Gondolier), typeof(NorviVan.Inventory), typeof(Interactor), typeof(HelperBoat));
            // Zero gravity keeps each helper at its height. The trigger collider lets it overlap
            // other bodies without being pushed.
            stop.helperPrefab.GetComponent<Rigidbody2D>().gravityScale = 0;
            stop.helperPrefab.GetComponent<BoxCollider2D>().isTrigger = true;
            // Each helper boat holds at most two items.
            stop.helperPrefab.GetComponent<NorviVan.Inventory>().maxItemCount = 2;
            var helper = stop.helperPrefab.GetComponent<HelperBoat>();
            // One Animator serves as both the gondolier and the harvester animator.
            helper.gondolierAnimator = helper.harvesterAnimator = helper.GetComponent<Animator>();
            helper.gondolier = helper.GetComponent<Gondolier>();
            return stop;
        }

        /// <summary>
        /// The items: "perch", a fish worth 10, and "wood", worth 3.
        /// </summary>
        public static ItemDB Data()
        {
            // All data is created in memory as ScriptableObject instances, not loaded from assets.
            var items = ScriptableObject.CreateInstance<ItemDB>();
            items.fishDB = ScriptableObject.CreateInstance<FishDB>();
            // The fish sprite is a blank 40 by 10 texture, and its minigame movement speed is
            // scaled by 0.25.
            items.fishDB.fishes = new[] { new FishDescription { id = "perch", sprite = Sprite(40, 10),
                minigameConf = new FishingProcess.FishConfig { moveSpeedMultiplier = 0.25f } } };
            // The id perch is in both lists: fishDB holds its minigame setup, and items holds its
            // weight, type and value 10.
            items.items = new[] {
                new ItemDescription { id = "perch", weight = 1, itemType = ItemDescription.Type.Fish, baseValue = 10 },
                new ItemDescription { id = "wood", weight = 1, baseValue = 3 },
            };
            return items;
        }

        /// <summary>
        /// The money and button bar, and what the effects layer shows: gained items, error
        /// messages, the hold progress bar and the fishing mode choice.
        /// </summary>
        static void Hud(UIFlyingEffects effects)
        {
            var ui = effects.transform;
            // MainUI and its CanvasGroup sit directly under the UI root, which is the effects
            // component's transform.
            var main = Part("MainUI", ui, typeof(CanvasGroup), typeof(MainUI)).GetComponent<MainUI>();
            main.canvasGroup = main.GetComponent<CanvasGroup>();
            main.hidableElements = Part("Buttons", main.transform, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            // The build button keeps its Image, the inventory button its Button, and pause neither
            // of them.
            main.buildingButton = Click(Part("Build", main.hidableElements.transform, typeof(Image), typeof(Button)), main.BuildClicked).GetComponent<Image>();
            main.inventoryButton = Click(Part("Inventory", main.hidableElements.transform, typeof(Image), typeof(Button)), main.OnInventoryClicked).GetComponent<Button>();
            Click(Part("Pause", main.hidableElements.transform, typeof(Image), typeof(Button)), main.PauseClicked);
            // The inventory button is moved to (300, 150), and the effects layer gets its
            // RectTransform below.
            main.inventoryButton.transform.position = new Vector3(300, 150);
            main.moneyIndicator = Part("Money", main.transform, typeof(AnimatedTextIncrease)).GetComponent<AnimatedTextIncrease>();
            main.moneyIndicator.text = Part("Text", main.moneyIndicator.transform, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();

            var obtained = EngineHost.NewPrefab("ItemObtained", typeof(RectTransform), typeof(Image), typeof(TextMeshProUGUI), typeof(ItemObtained)).GetComponent<ItemObtained>();
            // One Image serves as both the icon and the frame.
            obtained.itemIcon = obtained.frame = obtained.GetComponent<Image>();
            obtained.text = obtained.GetComponent<TextMeshProUGUI>();
            obtained.movingPart = Part("Moving", obtained.transform);
            effects.obtainedItemPrefab = obtained;
            effects.errorMessagePrefab = EngineHost.NewPrefab("Error", typeof(RectTransform), typeof(TextMeshProUGUI));
            effects.inventoryButton = (RectTransform)main.inventoryButton.transform;
            effects.screenEffectLayer = (RectTransform)Part("Effects", ui).transform;
            effects.progressBar = Part("ProgressBar", ui, typeof(Image), typeof(ProgressBar)).GetComponent<ProgressBar>();
            effects.progressBar.filler = effects.progressBar.GetComponent<Image>();
            // The progress bar starts hidden.
            effects.progressBar.gameObject.SetActive(false);
            // The fishing mode menu is created hidden, with a tracker for its selected child.
            effects.fishingModeMenu = Hidden("FishingMode", ui, typeof(SimpleMenu), typeof(SelectedChildTracker), typeof(FishingModeSelection)).GetComponent<SimpleMenu>();
            var mode = effects.fishingModeMenu.GetComponent<FishingModeSelection>();
            mode.selectionTracker = mode.GetComponent<SelectedChildTracker>();
            mode.challengingMode = Part("Challenging", mode.transform, typeof(Button), typeof(SelectionReporter)).GetComponent<Button>();
            mode.simpleMode = Part("Simple", mode.transform, typeof(Button), typeof(SelectionReporter)).GetComponent<Button>();
            // Challenging is the menu's first selection.
            effects.fishingModeMenu.firstSelected = mode.challengingMode.gameObject;
            // Both buttons call the same OnSubmit with null, so the event itself does not pass
            // which button was pressed.
            foreach (var button in new[] { mode.challengingMode, mode.simpleMode })
                EngineHost.AddPersistentListener(((Button)button).onClick, () => mode.OnSubmit(null));
        }

        /// <summary>
        /// The reeling displays (plain, and the simplified one with the reeling fisher, the line and
        /// the hook), the first-catch banner, the jumping fish and the rules, for the engine's
        /// FishingIO and its item data.
        /// </summary>
        static void Fishing(FishingIO fishing, Transform ui)
        {
            // ui and originalUi start as the same plain display, and alternativeUi gets the
            // simplified one below.
            fishing.ui = fishing.originalUi = Display<FishingUI>("FishingUI", ui);
            var simple = Display<SimplifiedFishingUI>("SimplifiedFishingUI", ui);
            // The fisher's two BasicAnimation components are told apart by order: the first pulls,
            // the second releases.
            var reel = Part("Fisher", simple.transform, typeof(Image), typeof(BasicAnimation), typeof(BasicAnimation)).GetComponents<BasicAnimation>();
            simple.pullAnimation = GameLevel.Frames(reel[0], "fisher_pull");
            simple.releaseAnimation = GameLevel.Frames(reel[1], "fisher_release");
            // fishBarImage's parent is the 20 by 200 column that Display made, so Display must run
            // first, and the line becomes a sibling of the bar image.
            simple.fishingLine = (RectTransform)Part("Line", simple.fishBarImage.parent, typeof(Image)).transform;
            // The hook fill is a child of the bar image.
            simple.hookFill = Part("HookFill", simple.fishBarImage, typeof(Image)).GetComponent<Image>();
            fishing.alternativeUi = simple;

            // The first-catch banner starts hidden, and its text component is added to a plain
            // Label child.
            var banner = fishing.firstTimeBanner = Hidden("FishBanner", ui, typeof(FishBanner)).GetComponent<FishBanner>();
            banner.fish = Part("Fish", banner.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            banner.textContainer = (RectTransform)Part("Label", banner.transform).transform;
            banner.text = banner.textContainer.gameObject.AddComponent<TextMeshProUGUI>();
            fishing.fishPrefab = EngineHost.NewPrefab("FlyingFish", typeof(SpriteRenderer));
            // fishing.itemDB must already be set, which GameLevel.Engine does; otherwise this read
            // fails with a null reference.
            fishing.fishDB = fishing.itemDB.fishDB;
            // Upgrades writes the level's list through the LevelData on the same engine object and
            // returns the fishing upgrades.
            fishing.upgrades = Upgrades(fishing.GetComponent<LevelData>().upgades);
            EngineHost.AddAnimatorTransition("StartFishing", "FishingIdle");
        }

        /// <summary>
        /// A hidden reeling display: a 200 px column with the fish and the player's bar.
        /// </summary>
        static T Display<T>(string name, Transform ui) where T : FishingUI
        {
            // AddComponent<T> works on the hidden object, and for SimplifiedFishingUI the fields
            // set below are the inherited FishingUI ones.
            var display = Hidden(name, ui).AddComponent<T>();
            display.gradient = new Gradient();
            display.progressBarImage = Part("ProgressBar", display.transform, typeof(Image)).GetComponent<Image>();
            var column = (RectTransform)Part("Column", display.transform).transform;
            // The column is 20 wide and 200 tall, and the fish, bar and bar image are its
            // children.
            column.sizeDelta = new Vector2(20, 200);
            display.fishImage = (RectTransform)Part("Fish", column).transform;
            display.fishBar = Part("Bar", column);
            display.fishBarImage = (RectTransform)Part("BarImage", column).transform;
            return display;
        }

        /// <summary>
        /// The level's upgrades: the rod ("fishing_enabled", a quest gives it) and those the shop
        /// sells: building ("building_enabled", 50) and a longer line (a wider, slower-escaping
        /// catch bar; 30, then 60).
        /// </summary>
        static FishingUpgrades Upgrades(UpgradeDescriptions level)
        {
            // Arguments are id, base cost, level cost and maximum. The rod is free with maximum 1,
            // building costs 50 with maximum 1, and the line has base 30, level cost 30 and
            // maximum 2.
            var rod = Upgrade(UPGRADE_IDS.FISHING_ENABLED, 0, 0, 1);
            var building = Upgrade(UPGRADE_IDS.BUILDING_ENABLED, 50, 0, 1);
            var line = Upgrade("fishing_line", 30, 30, 2);
            // All three go into the level's list, replacing the empty array that GameLevel.Engine
            // made.
            level.items = new[] { rod, building, line };
            var upgrades = ScriptableObject.CreateInstance<FishingUpgrades>();
            // Only building and line get FishUpgrade entries, so the shop's FishingUpgrades never
            // holds the rod. Building's Rules keep their defaults, while the line sets barSize 0.2
            // and escapeRate 0.8.
            upgrades.upgrades = new[] { new FishUpgrade { upgrade = building, ruleModification = new FishingProcess.Rules() },
                new FishUpgrade { upgrade = line, ruleModification = new FishingProcess.Rules { barSize = 0.2f, escapeRate = 0.8f } } };
            return upgrades;
        }

        static UpgradeDescription Upgrade(string id, int baseCost, int levelCost, int maxValue)
        {
            // The upgrade is created in memory, not as an asset.
            var upgrade = ScriptableObject.CreateInstance<UpgradeDescription>();
            upgrade.id = id;
            upgrade.baseCost = baseCost;
            upgrade.levelCost = levelCost;
            upgrade.maxValue = maxValue;
            return upgrade;
        }

        /// <summary>
        /// The upgrade shop, opened from the dialog of the character holding it: a row per upgrade
        /// for sale with its price; submit on a row buys it, cancel closes the shop.
        /// </summary>
        public static MenuInteractable Shop(GameObject character, Transform ui, FishingUpgrades upgrades)
        {
            // The shop is a prefab template handed to the character's MenuInteractable as
            // menuPrefab; nothing opens here.
            var shop = EngineHost.NewPrefab("UpgradeShop", typeof(RectTransform), typeof(SimpleMenu), typeof(UpgradeMenu)).GetComponent<UpgradeMenu>();
            shop.upgrades = upgrades;
            shop.itemContainer = Part("Upgrades", shop.transform, typeof(SelectedChildTracker), typeof(DataItemContainer), typeof(AcceptHandler), typeof(CancelHandler)).GetComponent<DataItemContainer>();
            // The menu's container is the selection tracker of its item list.
            shop.container = shop.itemContainer.SelectionTracker;
            var buy = shop.itemContainer.GetComponent<AcceptHandler>();
            // The new event is assigned first and OnSubmitUpgrade is then added to it. Swapping
            // these two lines would leave the listener on an event that the assignment replaces.
            buy.onSubmit = new UnityEngine.Events.UnityEvent();
            EngineHost.AddPersistentListener(buy.onSubmit, shop.OnSubmitUpgrade);
            // Cancel gets an empty event, and no listener is added to it here.
            shop.itemContainer.GetComponent<CancelHandler>().onCancel = new UnityEngine.Events.UnityEvent();
            // Each upgrade row shows its label text on the row itself and its price in a child.
            var row = EngineHost.NewPrefab("Upgrade", typeof(RectTransform), typeof(Selectable), typeof(TextMeshProUGUI), typeof(SelectionReporter), typeof(AcceptHandler), typeof(CancelHandler), typeof(UpgradeItem)).GetComponent<UpgradeItem>();
            row.label = row.GetComponent<TextMeshProUGUI>();
            row.price = Part("Price", row.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            // The row's accept and cancel handlers get empty events, so neither field is left
            // unset.
            row.GetComponent<AcceptHandler>().onSubmit = new UnityEngine.Events.UnityEvent();
            row.GetComponent<CancelHandler>().onCancel = new UnityEngine.Events.UnityEvent();
            shop.itemContainer.itemPrefab = row.gameObject;
            shop.GetComponent<SimpleMenu>().firstSelected = shop.itemContainer.gameObject;
            // The keeper is added to the given character object and holds the shop template, the
            // UI canvas and the label key.
            var keeper = character.AddComponent<MenuInteractable>();
            keeper.menuPrefab = shop.gameObject;
            keeper.canvas = ui.GetComponent<Canvas>();
            keeper.menuLabel = "shop.upgrades";
            return keeper;
        }

        /// <summary>
        /// The hold's window: a row per stack, the capacity and the chosen item's description.
        /// </summary>
        static InventoryWindow Inventory(Transform ui)
        {
            // The window is created hidden, with a SimpleMenu that selects the item list first.
            var window = Hidden("InventoryWindow", ui, typeof(SimpleMenu), typeof(InventoryWindow)).GetComponent<InventoryWindow>();
            window.itemContainer = Part("Items", window.transform, typeof(SelectedChildTracker), typeof(DataItemContainer), typeof(CancelHandler)).GetComponent<DataItemContainer>();
            window.container = window.itemContainer.SelectionTracker;
            // This is a runtime listener, not a persistent one: selecting another row calls
            // OnItemChanged.
            window.container.lastSelectedChanged.AddListener(window.OnItemChanged);
            window.itemContainer.GetComponent<CancelHandler>().onCancel = new UnityEngine.Events.UnityEvent();
            // The row template has an icon Image on the row, a count text in a child, and its own
            // cancel handler with an empty event.
            var row = EngineHost.NewPrefab("Item", typeof(RectTransform), typeof(Image), typeof(Selectable), typeof(SelectionReporter), typeof(CancelHandler), typeof(InventoryItem)).GetComponent<InventoryItem>();
            row.GetComponent<CancelHandler>().onCancel = new UnityEngine.Events.UnityEvent();
            row.icon = row.GetComponent<Image>();
            row.number = Part("Count", row.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            window.itemContainer.itemPrefab = row.gameObject;
            window.GetComponent<SimpleMenu>().firstSelected = window.itemContainer.gameObject;
            window.descriptionBlock = Part("Description", window.transform);
            // The description text is added to a plain child, and the capacity text gets its own
            // child.
            window.description = window.descriptionBlock.AddComponent<TextMeshProUGUI>();
            window.capacityText = Part("Capacity", window.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            return window;
        }

        /// <summary>
        /// Building on the water at y -60 on 16 px columns, with one building (a 40 px hut costing
        /// 50), the building menu (tabs water and misc), the placing overlay and the teardown overlay.
        /// </summary>
        static void Buildings(Transform ui, SceneControls controls)
        {
            // The system is a root object at (0, -60), the same water line that the boats and
            // Things use.
            var system = Part("Buildings", null, typeof(BuildingSystem)).GetComponent<BuildingSystem>();
            system.transform.position = new Vector3(0, -60);
            // There is a single Water layer, rooted at the system, on a 16-unit grid.
            system.layers = new[] { new BuildingSystem.LayerConfig { layer = BuildingLayer.Water, root = system.transform, gridSize = 16 } };
            var prefab = EngineHost.NewPrefab("Hut", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Building));
            // Sprite(40, 30) has its pivot at bottom centre. The offset (0, 15) then puts the 40
            // by 30 box's bottom at the pivot, so it spans local y 0..30, over the drawn hut.
            prefab.GetComponent<SpriteRenderer>().sprite = Sprite(40, 30);
            prefab.GetComponent<BoxCollider2D>().size = new Vector2(40, 30);
            prefab.GetComponent<BoxCollider2D>().offset = new Vector2(0, 15);
            var hut = ScriptableObject.CreateInstance<BuildingDescription>();
            hut.id = "hut";
            hut.prefab = prefab.GetComponent<Building>();
            hut.cost = 50;
            system.buildings = ScriptableObject.CreateInstance<BuildingDB>();
            system.buildings.items = new[] { hut };

            var overlay = Hidden("BuildingOverlay", ui, typeof(SimpleMenu), typeof(BuildingOverlay)).GetComponent<BuildingOverlay>();
            overlay.buildingSystem = system;
            // The preview template is shared with the teardown overlay below.
            overlay.previewPrefab = EngineHost.NewPrefab("Preview", typeof(SpriteRenderer));
            overlay.cameraConfig = ScriptableObject.CreateInstance<CameraConfigScr>();
            // softWindow Rect(0.2, 0, 0.6, 1) spans x 0.2 to 0.8 over the full height.
            overlay.cameraConfig.value = new CameraConfig { EXPECTED_CAM_DISTANCE = 100, cameraSpeedPerSecond = 180, cameraFreezeTime = 0.5f, softWindow = new Rect(0.2f, 0, 0.6f, 1) };
            overlay.confirmButton = Part("Confirm", overlay.transform, typeof(Button)).GetComponent<Button>();
            EngineHost.AddPersistentListener(overlay.confirmButton.onClick, overlay.Confirm);

            // The menu is stored on the controls, like the teardown overlay below.
            var menu = controls.buildingMenu = Hidden("BuildingMenu", ui, typeof(SimpleMenu), typeof(BuildingMenu)).GetComponent<BuildingMenu>();
            menu.buildingSystem = system;
            menu.buildingOverlay = overlay;
            menu.itemContainer = Part("List", menu.transform, typeof(SelectedChildTracker), typeof(DataItemContainer)).GetComponent<DataItemContainer>();
            var row = EngineHost.NewPrefab("Row", typeof(RectTransform), typeof(Image), typeof(TextMeshProUGUI), typeof(SelectionReporter), typeof(BuildingMenuItem)).GetComponent<BuildingMenuItem>();
            row.image = row.GetComponent<Image>();
            row.priceLabel = row.GetComponent<TextMeshProUGUI>();
            menu.itemContainer.itemPrefab = row.gameObject;
            menu.tabList = Part("Tabs", menu.transform, typeof(NonfocusableMenu), typeof(DataItemContainer)).GetComponent<DataItemContainer>();
            var tab = EngineHost.NewPrefab("Tab", typeof(RectTransform), typeof(Image), typeof(NonfocusableButton), typeof(BuildingTab)).GetComponent<BuildingTab>();
            tab.icon = tab.GetComponent<Image>();
            menu.tabList.itemPrefab = tab.gameObject;
            // The first tab keeps BuildingTabDescription's default category, and the second is
            // Misc.
            menu.tabs = new[] { new BuildingTabDescription(), new BuildingTabDescription { category = BuildingDescription.Category.Misc } };
            menu.submitButton = Part("Submit", menu.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
            EngineHost.AddPersistentListener(menu.submitButton.onClick, menu.OnSubmit);

            var teardown = controls.teardownMenu = Hidden("TeardownOverlay", ui, typeof(SimpleMenu), typeof(TeardownOverlay)).GetComponent<TeardownOverlay>();
            teardown.buildingSystem = system;
            // The teardown overlay uses the same preview template as the placing overlay.
            teardown.previewPrefab = overlay.previewPrefab;
        }

        /// <summary>
        /// Art of w×h pixels, one unit per pixel, pivot at the bottom centre.
        /// </summary>
        public static Sprite Sprite(int w, int h)
        {
            // new Texture2D(w, h) gives a blank texture. At 1 pixel per unit, Sprite(40, 30) is 40
            // by 30 world units with its pivot at (0.5, 0), the bottom centre.
            return UnityEngine.Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0.5f, 0), 1);
        }

        /// <summary>
        /// Something on the water in reach of a boat passing at x.
        /// </summary>
        public static GameObject Thing(string name, float x, params Type[] components)
        {
            // Every Thing gets a BoxCollider2D and an Interactable before the extra components, so
            // callers can reach the Interactable, as the tree does for its mask.
            var go = Part(name, null, typeof(BoxCollider2D), typeof(Interactable));
            // y -60 is the water line where GameLevel puts the boat at (100, -60).
            go.transform.position = new Vector3(x, -60);
            go.GetComponent<BoxCollider2D>().isTrigger = true;
            // The 40 by 40 trigger centred at (x, -60) covers x-20..x+20 and y -80..-40; for the
            // tree at 340 that is 320..360.
            go.GetComponent<BoxCollider2D>().size = new Vector2(40, 40);
            go.GetComponent<Interactable>().message = "";
            foreach (var type in components)
                go.AddComponent(type);
            return go;
        }
    }
}
