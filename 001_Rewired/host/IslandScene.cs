// Builds what the island scene ("MapScene") holds: the strip of buildings with their walking paths,
// the docked ship and walkers, the building menu, the bottom bar and the windows buildings open.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Program;

public static partial class IslandScene
{
    // Buildings where crew gather raw goods at a waypoint.
    static readonly string[] GatheringSites = { "ixnenex_forest", "ixnenex_gems", "ixnenex_stone", "ixnenex_iron", "ixnenex_sandpit",
        "ixnenex_spice_isle", "ixnenex_tea_isle", "ixnenex_wheat_field", "ixnenex_apples" };

    /// <summary>
    /// Creates the scene root, the island renderer, the crew renderer and every UI part, and fills
    /// their fields while they are switched off. It then switches them on in the closing steps, so
    /// their components wake with their fields already set, and returns the finished scene root.
    /// </summary>
    public static LocalMapScene Build()
    {
        var canvas = NavigationScene.Canvas();
        var ui = canvas.transform;
        // A single 8x8 crate prefab is shared: the crew renderer carries it, and every gathering
        // site hands it out as its resource.
        var crate = Art(EngineHost.NewPrefab("Crate"), 8, 8);
        // This is the row prefab shown for each good in a cost list, taken from the effect
        // director under the canvas (the true argument also searches switched-off children). The
        // produced-goods panel, the house designer's block price and the designer's cost window
        // all reuse it.
        var costRow = ui.GetComponentInChildren<EffectDirector>(true).resourceCostHintPrefab.GetComponent<ResourceCostHint>().resourceDescPrefab;

        // Parts under the canvas wake when it is switched on at the end.
        Fill(Node("FactionPanel", ui, typeof(Image), typeof(FactionPanel)).GetComponent<FactionPanel>());
        Fill(Node("Objective", ui, typeof(ObjectiveInfoDisplay)).GetComponent<ObjectiveInfoDisplay>());
        // The fuel gauge gets a single blank 16x16 week image.
        Fill(Node("FuelGauge", ui, typeof(FuelInfoDisplay)).GetComponent<FuelInfoDisplay>()).weekImages = new[] { Sprite(16, 16) };
        // The house designer's tiles: walls of wood or stone, and a lamp in the garden.
        Node("MansionTiles", null, typeof(CommandTerminal.Terminal), typeof(MansionTileLoader)).GetComponent<MansionTileLoader>().preloadtiles = new[] {
            HouseTile("wall_wood", MansionTileStruct.MansionLayer.STRUCTURE_BASICS, 2, "res_wood"),
            HouseTile("wall_stone", MansionTileStruct.MansionLayer.STRUCTURE_BASICS, 2, "res_stone"),
            HouseTile("lamp", MansionTileStruct.MansionLayer.GROUND_DECOR, 1, "res_iron") };
        Modal(ui);

        // The scene root and the island renderer have no parent and start switched off; they are
        // switched on last.
        var scene = Inactive<LocalMapScene>("MapScene", null);
        scene.islandRenderer = Inactive<IslandRenderer>("Island", null);
        scene.islandRenderer.mainCanvas = canvas;
        scene.islandRenderer.buildingMaterial = new Material((Shader)null);
        scene.islandRenderer.normalMaterial = new Material((Shader)null);
        scene.islandRenderer.islandList = new List<GameObject>();
        // The waypoint connector and, below, the crew renderer sit on the island renderer's own
        // object.
        scene.islandRenderer.waypointConnector = scene.islandRenderer.gameObject.AddComponent<MultipathConnector>();
        scene.islandRenderer.bridgeVariations = new GameObject[4];
        // These are four bridge prefabs. Each carries a Bridge component, so Art also gives each
        // one a single-frame build animation.
        for (int i = 0; i < 4; i++)
            scene.islandRenderer.bridgeVariations[i] = Art(EngineHost.NewPrefab("Bridge" + i, typeof(Bridge)), 32, 16);
        // One building per type the map generator and the build menu can place.
        var kinds = new HashSet<string>(GatheringSites) { "ixnenex_mansion", "ixnenex_wisemen", "ixnenex_shipwreck", "ixnenex_botanical", "ixnenex_ora_workshop",
            "ixnenex_watertower", "ixnenex_griette_explorer", "ixnenex_griette_merchant", "ixnenex_griette_builder", "ixnenex_griette_musician" };
        // Reflection adds the value of every constant field of IslandTileStruct whose name ends in
        // _IDENTIFICATOR, so a new identifier constant gets its building without any change to the
        // list above.
        foreach (var field in typeof(IslandTileStruct).GetFields())
            if (field.IsLiteral && field.Name.EndsWith("_IDENTIFICATOR"))
                kinds.Add((string)field.GetValue(null));
        // Every key of BuildingRequirements.POSSIBLE_BUILDINGS joins the set too. The set keeps
        // one entry per name, so a type named in several of these sources is built only once.
        kinds.UnionWith(BuildingRequirements.POSSIBLE_BUILDINGS.Keys);
        // Each building name becomes one building prefab, with its walking path and its special
        // parts.
        scene.islandRenderer.possibleIslandSprites = kinds.Select(type => Building(type, crate)).ToArray();

        scene.crewRenderer = scene.islandRenderer.gameObject.AddComponent<CrewRenderer>();
        scene.crewRenderer.cratePrefab = crate;
        // Crew and pack animals get no BasicAnimation, so Walker leaves their animation untouched.
        // The captain and customers are given one, along with its walk setup.
        scene.crewRenderer.humanPrefab = Hatted(Walker("Crew"));
        scene.crewRenderer.captainPrefab = Walker("Captain", typeof(BasicAnimation), typeof(CaptainFigure));
        scene.crewRenderer.customerPrefabs = new[] { Hatted(Walker("Customer", typeof(Customer), typeof(BasicAnimation))) };
        scene.crewRenderer.packAnimalPrefabs = new[] { Walker("PackAnimal") };
        // There is one docking ship prefab per ship type.
        scene.possibleDockingShips = DockingShips();
        // Townsfolk and pack animals standing about when the scene starts.
        var mobs = Node("Mobs", null).AddComponent<StaticMobSpawner>();
        // Two spots are for townsfolk and two for pack animals or townsfolk; all four are children
        // of the spawner.
        mobs.humanPositions = new[] { Node("Spot", mobs.transform), Node("Spot", mobs.transform) };
        mobs.packAnimalOrHumanPositions = new[] { Node("Spot", mobs.transform), Node("Spot", mobs.transform) };
        // The spots sit in a row 60 units apart at y = -30. For i = 0 and 1 the human spots land
        // at x 0 and 60; for i = 2 and 3 the other two land at x 120 and 180.
        for (int i = 0; i < 4; i++)
            (i < 2 ? mobs.humanPositions[i] : mobs.packAnimalOrHumanPositions[i - 2]).transform.position = new Vector3(60 * i, -30);

        // The controls live under the canvas and stay off until the closing steps.
        var controls = scene.sceneControls = Inactive<ResourceGatheringSceneControls>("SceneControls", ui);
        controls.mainCanvas = canvas;
        controls.containerControls = Containers(ui);
        controls.tutorialIntroMenu = IntroDialog(ui);
        controls.buildTileMenu = BuildMenu(ui);
        // BottomBar also builds the pause menu and writes it straight into the controls' pause
        // menu field through the out argument.
        var bar = controls.bottomActionMenu = BottomBar(ui, canvas, out controls.pauseMenu);
        // These listeners rely on BottomBar having created a button for every Button field of the
        // bar.
        EngineHost.AddPersistentListener(bar.manageIslandButton.onClick, controls.OpenIslandManagement);
        EngineHost.AddPersistentListener(bar.travelButton.onClick, controls.Travel);
        controls.priceComparer = PriceTable.Build(ui);
        EngineHost.AddPersistentListener(bar.priceTableButton.onClick, controls.OpenPriceComparer);
        controls.characterPerkWindow = Progress.Captain(ui, bar.characterPerkButton);
        // The bar is switched on only after its buttons carry their listeners.
        bar.gameObject.SetActive(true);

        // The building menu is filled while off and switched on once its prefabs and listeners are
        // set.
        var menu = Inactive<BuildingInteractionMenu>("BuildingMenu", ui, typeof(Image));
        menu.menuContainer = Node("Options", menu.transform).transform;
        menu.menu = Rows(menu.menuContainer.gameObject, null);
        menu.leftBorder = Node("LeftBorder", menu.transform, typeof(RawImage)).transform as RectTransform;
        menu.rightBorder = Node("RightBorder", menu.transform, typeof(RawImage)).transform as RectTransform;
        menu.header = Text("Header", menu.transform);
        menu.fillingText = Fill(Node("Speech", menu.transform, typeof(GraduallyFillingText)).GetComponent<GraduallyFillingText>());
        menu.producedGoods = Fill(Node("Goods", Node("GoodsPanel", menu.transform).transform, typeof(ProductionBuildingDisplay)).GetComponent<ProductionBuildingDisplay>());
        menu.producedGoods.resourceDescPrefab = costRow;
        menu.characterPortrait = Fill(Node("Portrait", menu.transform, typeof(CharacterPortrait)).GetComponent<CharacterPortrait>());
        // The option prefab starts with an empty icon list, and its Button click forwards to the
        // option's own OnClick.
        menu.optionPrefab = Prefab<BuildingOptionUI>("Option", typeof(Image), typeof(Button), typeof(MultirowMenuButton)).gameObject;
        menu.optionPrefab.GetComponent<BuildingOptionUI>().possibleIcons = new BuildingOptionUI.IconRecord[0];
        EngineHost.AddPersistentListener(menu.optionPrefab.GetComponent<Button>().onClick, menu.optionPrefab.GetComponent<BuildingOptionUI>().OnClick);
        // The prefab for plain text rows is a bare RectTransform with one TextMeshPro child.
        menu.blankTextPrefab = EngineHost.NewPrefab("BlankText", typeof(RectTransform));
        Node("Text", menu.blankTextPrefab.transform, typeof(TextMeshProUGUI));
        // The limit slider prefab points its LimitSliderUI at the Slider on the same object, and
        // changes to the slider feed LimitSliderUI.OnValueChanged.
        menu.resourceSliderPrefab = Prefab<LimitSliderUI>("LimitSlider", typeof(Slider)).gameObject;
        menu.resourceSliderPrefab.GetComponent<LimitSliderUI>().limitSlider = menu.resourceSliderPrefab.GetComponent<Slider>();
        // Limits of up to ten stacks; the top position means no limit.
        menu.resourceSliderPrefab.GetComponent<Slider>().maxValue = 10;
        EngineHost.AddPersistentListener(menu.resourceSliderPrefab.GetComponent<Slider>().onValueChanged, menu.resourceSliderPrefab.GetComponent<LimitSliderUI>().OnValueChanged);
        menu.gameObject.SetActive(true);

        // This is the navigation menu, with its list, a prefab entry that has a label, and a
        // separate button on the canvas that opens it.
        var nav = Inactive<NavigationMenu>("NavigationMenu", ui, typeof(Image));
        nav.targetParent = Node("List", nav.transform).transform as RectTransform;
        nav.menu = Rows(nav.targetParent.gameObject, null);
        Closer(nav, nav.Close);
        nav.navigationPrefab = EngineHost.NewPrefab("NavigationEntry", typeof(RectTransform), typeof(Image), typeof(Button), typeof(MultirowMenuButton));
        Node("Label", nav.navigationPrefab.transform, typeof(TextMeshProUGUI));
        var navButton = Node("NavigationButton", ui, typeof(Image), typeof(Button));
        // The listener is a lambda that captures scene and navButton, so it reads
        // scene.islandRenderer at click time, not at build time.
        EngineHost.AddPersistentListener(navButton.GetComponent<Button>().onClick, () => nav.Show(scene.islandRenderer, navButton));

        // The price setter is switched on only after its menu of confirm and cancel entries
        // exists. Its two hint panels are children of it.
        var prices = scene.priceSetter = Fill(Inactive<PriceSetter>("PriceSetter", ui));
        prices.menu = Rows(Node("PriceButtons", prices.transform), null, prices.ValueConfirmed, prices.ValueCancelled);
        prices.gameObject.SetActive(true);
        Fill(Node("AvgCosts", prices.transform, typeof(PriceHintAvgCosts)).GetComponent<PriceHintAvgCosts>());
        Fill(Node("Demand", prices.transform, typeof(PriceHintDemand)).GetComponent<PriceHintDemand>());
        // The quest offer menu takes Accept and Close as its entries; the item window's menu takes
        // only Close.
        var quest = scene.questWindow = Inactive<QuestOfferWindow>("QuestOffer", ui, typeof(Image));
        quest.questData = Fill(Node("Quest", quest.transform, typeof(QuestDataDisplay)).GetComponent<QuestDataDisplay>());
        quest.menu = Rows(Node("QuestButtons", quest.transform), null, quest.Accept, quest.Close);
        var item = scene.itemMenu = Fill(Inactive<ItemReceivedMenu>("ItemReceived", ui, typeof(Image)));
        item.menu = Rows(Node("ItemButtons", item.transform), null, item.Close);
        Progress.Goals(canvas);
        // The banner of the building in view and the trade post's card of goods, tax and restock day.
        var banner = Node("CurrentBuilding", ui, typeof(CurrentBuildingInfoDisplay)).GetComponent<CurrentBuildingInfoDisplay>();
        // The banner keeps its own transform as a RectTransform; the cast throws if the node has a
        // plain Transform.
        banner.rt = (RectTransform)banner.transform;
        Fill(banner);
        var post = Fill(Node("TradePostInfo", ui, typeof(TradePostMapSceneInfoDisplay)).GetComponent<TradePostMapSceneInfoDisplay>());
        // new int[5] only sets the count: ConvertAll ignores the zeros and yields five price
        // sprites, then five good displays. Each display is given an Unknown child as its
        // unknown-price indicator.
        post.priceSprites = Array.ConvertAll(new int[5], i => Sprite(16, 16));
        post.itemDisplays = Array.ConvertAll(new int[5], i => Fill(Node("Good", post.transform, typeof(InfoDayDisplay)).GetComponent<InfoDayDisplay>()));
        foreach (var good in post.itemDisplays)
            good.unknownPriceIndicator = Node("Unknown", good.transform);
        // Landmarks adds the note sheet, the ship windows, the ship store and the upgrade parts,
        // storing them on the scene.
        Landmarks(scene, ui);
        // The caravan office's fleet list and the world map its route buttons open.
        scene.shipFleetMenu = NavigationScene.Fleet(ui, canvas);
        // The house designer shares the cost row prefab taken at the start.
        scene.mansionTileSelector = HouseDesigner(ui, costRow);

        // The closing order is controls, island renderer, canvas, then the scene root. Each part
        // thus wakes with every field set above already in place.
        controls.gameObject.SetActive(true);
        scene.islandRenderer.gameObject.SetActive(true);
        canvas.gameObject.SetActive(true);
        scene.gameObject.SetActive(true);
        return scene;
    }

    // The storage window: a panel per side whose slots move goods across when pressed.
    static ContainerControls Containers(Transform ui)
    {
        // The storage window is built while off. Its panels, slot prefab, tooltip and close button
        // are all filled before it is returned to be stored on the controls.
        var controls = Inactive<ContainerControls>("Storage", ui, typeof(Image));
        controls.menu = Rows(Node("Slots", controls.transform), null);
        Closer(controls, controls.Close);
        // There are two sides, each a panel under the slot menu with its own header. The panels
        // and headers arrays must already hold at least two entries.
        for (int i = 0; i < 2; i++)
        {
            controls.panels[i] = Node("Panel" + i, controls.menu.transform).transform as RectTransform;
            controls.headers[i] = Text("Header" + i, controls.panels[i]);
        }
        // The slot prefab is an InfoDayDisplay button with an Amount text child.
        var slot = Prefab<InfoDayDisplay>("Slot", typeof(Image), typeof(Button), typeof(MultirowMenuButton));
        Node("Amount", slot.transform, typeof(TextMeshProUGUI));
        controls.slotPrefab = slot.gameObject;
        Fill(Node("Tooltip", controls.transform, typeof(StorageTooltip)).GetComponent<StorageTooltip>());
        // The close button sits inside the slot menu and is wired to Close, the same method Closer
        // was given above.
        controls.closeButton = Node("Close", controls.menu.transform, typeof(Image), typeof(Button), typeof(MultirowMenuButton)).GetComponent<Button>();
        EngineHost.AddPersistentListener(controls.closeButton.onClick, controls.Close);
        return controls;
    }

    public static IntroDialogMenu IntroDialog(Transform ui)
    {
        var dialog = Fill(Inactive<IntroDialogMenu>("IntroDialog", ui, typeof(Image)));
        dialog.choiceMenu = Rows(Node("Choice", dialog.transform), null, dialog.Close);
        // The close button is taken from the choice menu's first row and column rather than built
        // separately.
        dialog.closeButton = dialog.choiceMenu.GetButtonObject(0, 0);
        dialog.charPortrait = Fill(Node("Portrait", dialog.transform, typeof(CharacterPortrait)).GetComponent<CharacterPortrait>());
        return dialog;
    }

    /// <summary>
    /// The bottom bar, a button per action, and the pause menu (with the settings pages) its pause
    /// button opens.
    /// </summary>
    public static BottomActionMenu BottomBar(Transform ui, Canvas canvas, out PauseMenu pause)
    {
        // The pause menu's rows map to Continue, OpenSettings and Quit, and Closer also routes
        // closing to Continue.
        pause = Inactive<PauseMenu>("PauseMenu", ui, typeof(Image));
        pause.canvas = canvas;
        pause.menu = Rows(Node("PauseButtons", pause.transform), null, pause.Continue, pause.OpenSettings, pause.Quit);
        Closer(pause, pause.Continue);
        // The settings pages come from BuildSettingsMenu, under the same canvas.
        pause.settingsMenu = BuildSettingsMenu(ui);
        var bar = Inactive<BottomActionMenu>("BottomBar", ui);
        bar.bottomMenu = Rows(Node("BottomMenu", bar.transform), null);
        // Reflection gives every public field of type Button on BottomActionMenu a node named
        // after that field inside the bottom menu. A new Button field therefore gets its button
        // without any change here.
        foreach (var field in typeof(BottomActionMenu).GetFields())
            if (field.FieldType == typeof(Button))
                field.SetValue(bar, Node(field.Name, bar.bottomMenu.transform, typeof(Image), typeof(Button), typeof(MultirowMenuButton)).GetComponent<Button>());
        EngineHost.AddPersistentListener(bar.pauseButton.onClick, pause.Show);
        // Each button's hint shows while it is selected or under the mouse (the journal button has
        // only its hint: no class of the game opens a journal).
        var hints = new Dictionary<Button, Util.VoidCallback> { { bar.addCaravanButton, bar.ShowCaravanButtonHint }, { bar.pauseButton, bar.ShowPauseButtonHint },
            { bar.characterPerkButton, bar.ShowPerkButtonHint }, { bar.travelButton, bar.ShowTravelHint }, { bar.manageIslandButton, bar.ShowPurchaseManageHint },
            { bar.questButton, bar.ShowQuestHint }, { bar.priceTableButton, bar.ShowPriceTableHint } };
        // Each hinted button gets its own EventTrigger. Select and PointerEnter show the hint,
        // while Deselect and PointerExit hide it, so focus from keyboard or pad and hover from the
        // mouse behave alike.
        foreach (var hint in hints)
        {
            var trigger = hint.Key.gameObject.AddComponent<EventTrigger>();
            Util.AddEventTriggerListener(trigger, EventTriggerType.Select, hint.Value);
            Util.AddEventTriggerListener(trigger, EventTriggerType.PointerEnter, hint.Value);
            Util.AddEventTriggerListener(trigger, EventTriggerType.Deselect, bar.HideHint);
            Util.AddEventTriggerListener(trigger, EventTriggerType.PointerExit, bar.HideHint);
        }
        return Fill(bar);
    }

    // The docking ship of each ship type, which flies in along its path.
    public static EventScene.DockingShipSelector[] DockingShips()
    {
        // Enum.GetValues yields each SHIP_TYPE once, so the array holds one selector per type, in
        // the enum's value order.
        return Array.ConvertAll((ShipData.SHIP_TYPE[])Enum.GetValues(typeof(ShipData.SHIP_TYPE)), type =>
        {
            var ship = Art(EngineHost.NewPrefab("Ship" + type, typeof(ParticleSystem), typeof(Docking)), 64, 32);
            // The ship's path has a single waypoint 10 units below it. The WaypointPathHolder that
            // Path adds doubles as the docked ship's exit path.
            Path(ship, new Vector3(0, -10));
            // Docking plays through the ship's own particle system with a two-second flight.
            ship.GetComponent<Docking>().ps = ship.GetComponent<ParticleSystem>();
            ship.GetComponent<Docking>().flightTime = 2f;
            ship.AddComponent<DockedShip>().exitPath = ship.GetComponent<WaypointPathHolder>();
            // What plays on board once docked: an idle loop and an eye that blinks now and then.
            var extra = ship.GetComponent<Docking>().extraDockingAnimation = Node("Extra", ship.transform).AddComponent<ExtraDockingAnim>();
            extra.idleAnimation = Animation("Idle", extra.transform);
            extra.eye = Node("Eye", extra.transform);
            extra.extraObjects = new GameObject[0];
            // The extra docking animation starts disabled and has no extra objects.
            extra.enabled = false;
            return new EventScene.DockingShipSelector { dockingShipPrefab = ship, dockingShipType = type };
        });
    }

    /// <summary>
    /// Tiles of the ground-decor layer go in tab_ground, and tiles of any other layer go in
    /// tab_structure. For example, wall_stone is a structure-basics tile costing 2 of res_stone, so
    /// it lands in tab_structure. Each tile gets a blank 16x16 icon and a single item cost.
    /// </summary>
    static MansionTileLoader.PredefinedTile HouseTile(string name, MansionTileStruct.MansionLayer layer, int amount, string good)
    {
        return new MansionTileLoader.PredefinedTile { name = name, icon = Sprite(16, 16), tileStage = layer,
            groupIdx = layer == MansionTileStruct.MansionLayer.GROUND_DECOR ? "tab_ground" : "tab_structure",
            costs = new[] { new ResourceCostHint.ResourceCostRecord(amount, ResourceCostHint.ResourceCostRecord.resType.item, good) } };
    }

    // The house designer: a tab per layer listing its tiles, the eraser, the close button that
    // asks to pay for the design, and the running costs. The tile menu's rows hold the tiles alone.
    static MansionTileSelector HouseDesigner(Transform ui, GameObject costRow)
    {
        var designer = Fill(Inactive<MansionTileSelector>("HouseDesigner", ui, typeof(Image)));
        designer.menu = Rows(Node("TileMenu", designer.transform), null);
        designer.scrollableRect = Node("Scroll", designer.transform, typeof(ScrollRect)).GetComponent<ScrollRect>();
        // The order of clicks fixes each button's role: index 0 is the eraser, 1 closes, and 2 to
        // 6 are the five layer tabs. Reordering this array would reassign them. Each button is
        // named after its method.
        UnityAction[] clicks = { designer.EnableDeleteMode, designer.Close, designer.SwitchToStructureSelection, designer.SwitchToStairColumnSelection,
            designer.SwitchToFacadeSelection, designer.SwitchToStructureDecorSelection, designer.SwitchToGroundDecorSelection };
        var buttons = Array.ConvertAll(clicks, click => Node(click.Method.Name, designer.transform, typeof(Image), typeof(Button)).GetComponent<Button>());
        for (int i = 0; i < clicks.Length; i++)
            EngineHost.AddPersistentListener(buttons[i].onClick, clicks[i]);
        designer.eraserButton = buttons[0];
        // The eraser's image is the Image on the eraser button's own object.
        designer.eraserButton.image = buttons[0].GetComponent<Image>();
        designer.modeButtons = buttons.Skip(2).ToArray();
        // There is one 32x32 sample image per mode tab, five in all.
        designer.sampleImages = Array.ConvertAll(designer.modeButtons, tab => Sprite(32, 32));
        // Tile buttons carry an EventTrigger alongside their Button. Sections are bare nodes that
        // hold a title.
        designer.tileButtonPrefab = EngineHost.NewPrefab("HouseTile", typeof(RectTransform), typeof(Image), typeof(Button), typeof(EventTrigger));
        designer.sectionPrefab = EngineHost.NewPrefab("HouseSection", typeof(RectTransform));
        Node("Title", designer.sectionPrefab.transform, typeof(TextMeshProUGUI));
        designer.blockPriceHint = Fill(Node("BlockPrice", designer.transform, typeof(ResourceCostDisplays)).GetComponent<ResourceCostDisplays>());
        designer.blockPriceHint.resourceDescPrefab = costRow;
        // The cost window lives on the canvas rather than inside the designer, and it shares the
        // cost row prefab.
        designer.mansionCostWindow = Fill(Node("HouseCosts", ui, typeof(MansionCostsWindow)).GetComponent<MansionCostsWindow>());
        designer.mansionCostWindow.resourceDescPrefab = costRow;
        return designer;
    }

    // The building picker: a grid of pooled buttons, each asking to build its building when pressed.
    static BuildTileMenu BuildMenu(Transform ui)
    {
        var build = Fill(Inactive<BuildTileMenu>("BuildMenu", ui, typeof(Image)));
        build.buildingMenu = Rows(Node("Grid", build.transform), null);
        Closer(build, build.Close);
        // Build buttons go into the grid menu's transform, cast to RectTransform.
        build.buildingButtonContainer = build.buildingMenu.transform as RectTransform;
        build.exitButton = Node("Exit", build.transform, typeof(Image), typeof(Button), typeof(MultirowMenuButton)).GetComponent<Button>();
        EngineHost.AddPersistentListener(build.exitButton.onClick, build.Close);
        var button = Prefab<BuildTileButton>("BuildButton", typeof(Image), typeof(Button), typeof(MultirowMenuButton));
        button.GetComponent<Button>().targetGraphic = button.GetComponent<Image>();
        // The button prefab starts non-interactable, with its Image as the target graphic. Presses
        // go to BuildTileButton.OnPress.
        button.GetComponent<Button>().interactable = false;
        EngineHost.AddPersistentListener(button.GetComponent<Button>().onClick, button.OnPress);
        build.buildingButtonPrefab = button.gameObject;
        // No building images are set, so the list is empty.
        build.possibleBuildingButtonImages = new BuildTileMenu.BuildingSpriteStruct[0];
        return build;
    }

    // A building of the strip: its sprite, the clickable icon, a walking path, and what the building
    // itself runs (gathering, market stall, mansion, lighthouse).
    static IslandRenderer.IslandDisplay Building(string type, GameObject crate)
    {
        // The building is a blank 96x64 prefab named after its type.
        var building = Art(EngineHost.NewPrefab(type), 96, 64);
        // The clickable icon is a 16x16 child of the building, with a trigger collider the same
        // size as its sprite.
        var icon = Art(Node("Icon", building.transform, typeof(SpriteRenderer), typeof(BuildingInteractionIcon)), 16, 16).AddComponent<BoxCollider2D>();
        icon.isTrigger = true;
        icon.size = new Vector2(16, 16);
        // Every building gets a two-point path 20 units below it, running from x = -24 to x = 24.
        // Index 0 is the left point and index 1 the right.
        var path = Path(building, new Vector3(-24, -20), new Vector3(24, -20));
        if (Array.IndexOf(GatheringSites, type) >= 0)
        {
            var site = building.AddComponent<ResourceGatheringPoint>();
            // Gatherers work at the right-hand point (24, -20) and produce the shared crate. The
            // site has no gathering sounds.
            site.chopWaypoint = path.pathWaypoints[1];
            site.gatheringSounds = new AudioClip[0];
            site.resourcePrefab = crate;
        }
        else if (type == "ixnenex_market")
        {
            var stall = building.AddComponent<CrateStorage>();
            // Market crates stack four per row at the right-hand point.
            stall.cratesPerRow = 4;
            stall.crates = new List<GameObject>();
            stall.activeWaypoint = path.pathWaypoints[1];
            var holder = building.GetComponent<WaypointPathHolder>();
            // Path already added a holder with no paths. Here that list is replaced by two named
            // crowd paths, npc1 and npc2.
            holder.possiblePaths = new WaypointPathHolder.WaypointPaths[2];
            for (int i = 0; i < 2; i++)
                holder.possiblePaths[i] = new WaypointPathHolder.WaypointPaths { name = "npc" + (i + 1),
                    path = Path(Node("Crowd" + i, building.transform), new Vector3(150 - 300 * i, -30), new Vector3(0, -30)) };
            building.AddComponent<Market>().tradeWaypoint = holder.possiblePaths[0].path.pathWaypoints[1];
            // The second crowd path's end is swapped for the first's, so both crowds meet at the
            // market's trade waypoint. The waypoint object made under Crowd1 remains but is no
            // longer on its path.
            holder.possiblePaths[1].path.pathWaypoints[1] = building.GetComponent<Market>().tradeWaypoint;
        }
        else if (type == "ixnenex_mansion")
        {
            var mansion = building.AddComponent<MansionDisplay>();
            mansion.tilePrefab = Art(EngineHost.NewPrefab("MansionTile"), 16, 16);
            mansion.cursor = Art(Node("Cursor", building.transform, typeof(SpriteRenderer)), 16, 16).GetComponent<SpriteRenderer>();
        }
        else if (type == "ixnenex_tradeguild" || type == "ixnenex_postoffice")
        {
            // The new-mail marker; a guild shows it only once its mailbox is built.
            building.AddComponent<BuildingCoordinateAdjuster>();
            // Both the guild and the post office get a coordinate adjuster and a new-mail sprite;
            // only the trade guild gets a mailbox.
            building.AddComponent<MailChecker>().newMailSprite = Art(Node("NewMail", building.transform, typeof(SpriteRenderer)), 8, 8).GetComponent<SpriteRenderer>();
            if (type == "ixnenex_tradeguild")
                building.AddComponent<TradeGuild>().mailbox = Art(Node("Mailbox", building.transform), 8, 8);
        }
        else if (type == "ixnenex_tradepost")
        {
            // The storehouses shown up to the post's level, and the flag going up and down.
            building.AddComponent<BuildingCoordinateAdjuster>();
            // The trade post gets three blank storehouse tiles.
            building.AddComponent<TradePost>().storageTiles = Array.ConvertAll(new int[3], i => Art(Node("Storehouse", building.transform), 16, 16));
            var flag = building.AddComponent<FlagHandler>();
            // Each flag state gets an array holding one animation whose end calls the matching
            // callback. Normal pairs with UpDone, going down with LowerDone, down with LowDone,
            // and going up with UppingDone, so reordering either array breaks the pairing.
            UnityAction[] done = { flag.UpDone, flag.LowerDone, flag.LowDone, flag.UppingDone };
            var flags = Array.ConvertAll(done, call => new[] { Animation("Flag", building.transform) });
            for (int i = 0; i < 4; i++)
                EngineHost.AddPersistentListener(flags[i][0].onAnimationDone, done[i]);
            flag.normalAnimations = flags[0];
            flag.goingDownAnimation = flags[1];
            flag.downAnimations = flags[2];
            flag.goingUpAnimations = flags[3];
            // Only the normal flag animation starts enabled; Animation leaves the others off.
            flags[0][0].enabled = true;
        }
        else if (type == "ixnenex_storage")
        {
            // Crates handed to the walkers that reach the pile.
            var pile = building.AddComponent<CrateIsland>();
            // The storage pile works at the right-hand point and holds three crates.
            pile.activeWaypoint = path.pathWaypoints[1];
            pile.crates = Array.ConvertAll(new int[3], i => Art(Node("Crate", building.transform), 8, 8));
        }
        else if (type == "ixnenex_house")
        {
            // Dust kicked up where walkers reach the door.
            var dust = building.AddComponent<ParticleDropper>();
            // The dust drops at index 0, the left point (-24, -20), from a particle system on the
            // building itself.
            dust.activeWaypoint = path.pathWaypoints[0];
            dust.particleSystem = building.AddComponent<ParticleSystem>();
        }
        else if (type == "ixnenex_lighthouse")
        {
            var tower = building.AddComponent<OldTower>();
            // There is one sprite per lighthouse step, from 0 to MAX_LIGHTHOUSE_STEP_PROGRESS,
            // each 16 units taller than the last. For example, step 0 is 96x64 and step 2 is
            // 96x96.
            tower.upgradeLevels = new Sprite[MultipleConditions.MAX_LIGHTHOUSE_STEP_PROGRESS + 1];
            for (int i = 0; i < tower.upgradeLevels.Length; i++)
                tower.upgradeLevels[i] = Sprite(96, 64 + 16 * i);
            tower.upgradeAnimations = new BasicAnimation[0];
        }
        // Every building passes through Landmark, and types that Landmark does not match get
        // nothing more.
        Landmark(building, type);
        return new IslandRenderer.IslandDisplay { buildingType = type, buildingDisplay = new[] { building } };
    }

    // A walker: crew, customers and animals follow waypoint paths.
    static GameObject Walker(string name, params Type[] more)
    {
        // Each walker starts as an 8x16 prefab with Human and WaypointFollower; the extra types
        // are added in the order given.
        var walker = Art(EngineHost.NewPrefab(name, typeof(Human), typeof(WaypointFollower)), 8, 16);
        foreach (var type in more)
            walker.AddComponent(type);
        var walk = walker.GetComponent<BasicAnimation>();
        // This setup runs only when more included BasicAnimation. The walk does not return on
        // finish, runs at 0.25 seconds, and has a single frame: the walker's own sprite.
        if (walk != null)
        {
            walk.returnOnFinish = false;
            walk.animTime = 0.25f;
            walk.animationParts = new[] { walker.GetComponent<SpriteRenderer>().sprite };
        }
        return walker;
    }

    // A walker with a hat (or none) that takes on its colour and draws over it.
    static GameObject Hatted(GameObject walker)
    {
        var hat = Fill(Node("Hat", walker.transform, typeof(SpriteRenderer), typeof(Hat), typeof(ColorInheritor), typeof(SpriteOrderAdjuster)).GetComponent<Hat>());
        // In this chained assignment, the hat's renderer becomes the main renderer of both
        // helpers, and the walker's renderer becomes the parent for both. The hat therefore copies
        // the walker's colour and orders its drawing against it.
        hat.GetComponent<ColorInheritor>().mainRenderer = hat.GetComponent<SpriteOrderAdjuster>().mainRenderer = hat.GetComponent<SpriteRenderer>();
        hat.GetComponent<ColorInheritor>().parentRenderer = hat.GetComponent<SpriteOrderAdjuster>().parentSprite = walker.GetComponent<SpriteRenderer>();
        return walker;
    }

    // A default walking path through points relative to go.
    static WaypointPath Path(GameObject go, params Vector3[] points)
    {
        var path = go.AddComponent<WaypointPath>();
        foreach (var point in points)
        {
            // Waypoints are children of go at the given local positions, added in order, so index
            // 0 is the first point passed in.
            var waypoint = Node("Waypoint", go.transform, typeof(Waypoint));
            waypoint.transform.localPosition = point;
            path.pathWaypoints.Add(waypoint.GetComponent<Waypoint>());
        }
        // A holder with an empty path list is added only when none exists, so a second call to
        // Path on the same object keeps the first holder.
        if (go.GetComponent<WaypointPathHolder>() == null)
            go.AddComponent<WaypointPathHolder>().possiblePaths = new WaypointPathHolder.WaypointPaths[0];
        return path;
    }

    // Gives go a SpriteRenderer showing a blank sprite of the given size.
    static GameObject Art(GameObject go, int width, int height)
    {
        // An existing SpriteRenderer is reused, otherwise one is added; each call makes a new
        // blank sprite.
        var sr = go.GetComponent<SpriteRenderer>() ?? go.AddComponent<SpriteRenderer>();
        sr.sprite = Sprite(width, height);
        var bridge = go.GetComponent<Bridge>();
        if (bridge != null)
        {
            // A new bridge is drawn in by its build animation.
            bridge.sr = sr;
            bridge.buildAnimation = go.AddComponent<BasicAnimation>();
            // The build animation starts disabled and plays once over a single frame, the bridge's
            // sprite, at 0.1 seconds per frame, then disables itself.
            bridge.buildAnimation.enabled = bridge.buildAnimation.loop = bridge.buildAnimation.returnOnFinish = false;
            bridge.buildAnimation.disableComponentOnFinish = true;
            bridge.buildAnimation.animTime = 0.1f;
            bridge.buildAnimation.animationParts = new[] { sr.sprite };
        }
        return go;
    }
}
