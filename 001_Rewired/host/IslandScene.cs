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

public static partial class IslandScene
{
    // Buildings where crew gather raw goods at a waypoint.
    static readonly string[] GatheringSites = { "ixnenex_forest", "ixnenex_gems", "ixnenex_stone", "ixnenex_iron", "ixnenex_sandpit",
        "ixnenex_spice_isle", "ixnenex_tea_isle", "ixnenex_wheat_field", "ixnenex_apples" };

    public static LocalMapScene Build()
    {
        Program.Common();
        var canvas = Program.Node("Canvas", null, typeof(Canvas));
        canvas.SetActive(false);
        var ui = canvas.transform;
        var crate = Art(EngineHost.NewPrefab("Crate"), 8, 8);

        var effects = Fill(Program.Node("Effects", ui, typeof(EffectDirector)).GetComponent<EffectDirector>());
        effects.errorHintPrefab = Prefab<BasicHint>("ErrorHint").gameObject;
        var costHint = Prefab<ResourceCostHint>("CostHint", typeof(BasicHint));
        costHint.resourceDescPrefab = Prefab<InfoDayDisplay>("CostRow", typeof(TextMeshProUGUI)).gameObject;
        Fill(costHint.GetComponent<BasicHint>());
        effects.resourceCostHintPrefab = costHint.gameObject;
        effects.flyingTextPrefab = Prefab<FlyUpText>("FlyingText").gameObject;
        effects.waterPrefab = Prefab<FeedingApple>("Water").gameObject;
        effects.uiBurstParticlePrefabNoGlow = Prefab<BurstParticle>("Burst").gameObject;
        foreach (var field in typeof(EffectDirector).GetFields())
            if (field.FieldType == typeof(GameObject) && field.GetValue(effects) == null)
                field.SetValue(effects, field.Name.StartsWith("ui") ? Program.Node(field.Name, ui) : Art(EngineHost.NewPrefab(field.Name, typeof(RectTransform), typeof(Image)), 8, 8));

        // Parts under the canvas wake when it is switched on at the end.
        Fill(Program.Node("Toast", ui, typeof(Image), typeof(ToastPanel)).GetComponent<ToastPanel>());
        Fill(Program.Node("FactionPanel", ui, typeof(Image), typeof(FactionPanel)).GetComponent<FactionPanel>());
        Fill(Program.Node("Objective", ui, typeof(ObjectiveInfoDisplay)).GetComponent<ObjectiveInfoDisplay>());
        Fill(Program.Node("FuelGauge", ui, typeof(FuelInfoDisplay)).GetComponent<FuelInfoDisplay>()).weekImages = new[] { Sprite(16, 16) };
        // The house designer's tiles: walls of wood or stone, and a lamp in the garden.
        Program.Node("MansionTiles", null, typeof(CommandTerminal.Terminal), typeof(MansionTileLoader)).GetComponent<MansionTileLoader>().preloadtiles = new[] {
            HouseTile("wall_wood", MansionTileStruct.MansionLayer.STRUCTURE_BASICS, 2, "res_wood"),
            HouseTile("wall_stone", MansionTileStruct.MansionLayer.STRUCTURE_BASICS, 2, "res_stone"),
            HouseTile("lamp", MansionTileStruct.MansionLayer.GROUND_DECOR, 1, "res_iron") };
        var modal = Program.Node("ModalMenu", ui, typeof(Image), typeof(ModalMenu)).GetComponent<ModalMenu>();
        modal.menu = Program.Rows(Program.Node("Dialog", modal.transform), null, modal.PressLeft, modal.PressRight);
        modal.message = Program.Node("Message", modal.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        modal.leftLabel = modal.menu.GetButtonObject(0, 0).AddComponent<TextMeshProUGUI>();
        modal.rightLabel = modal.menu.GetButtonObject(0, 1).AddComponent<TextMeshProUGUI>();

        var scene = Inactive<LocalMapScene>("MapScene", null);
        scene.islandRenderer = Inactive<IslandRenderer>("Island", null);
        scene.islandRenderer.mainCanvas = canvas.GetComponent<Canvas>();
        scene.islandRenderer.buildingMaterial = new Material((Shader)null);
        scene.islandRenderer.normalMaterial = new Material((Shader)null);
        scene.islandRenderer.islandList = new List<GameObject>();
        scene.islandRenderer.waypointConnector = scene.islandRenderer.gameObject.AddComponent<MultipathConnector>();
        scene.islandRenderer.bridgeVariations = new GameObject[4];
        for (int i = 0; i < 4; i++)
            scene.islandRenderer.bridgeVariations[i] = Art(EngineHost.NewPrefab("Bridge" + i, typeof(Bridge)), 32, 16);
        // One building per type the map generator and the build menu can place.
        var kinds = new HashSet<string>(GatheringSites) { "ixnenex_mansion", "ixnenex_wisemen", "ixnenex_shipwreck", "ixnenex_botanical", "ixnenex_ora_workshop",
            "ixnenex_watertower", "ixnenex_griette_explorer", "ixnenex_griette_merchant", "ixnenex_griette_builder", "ixnenex_griette_musician" };
        foreach (var field in typeof(IslandTileStruct).GetFields())
            if (field.IsLiteral && field.Name.EndsWith("_IDENTIFICATOR"))
                kinds.Add((string)field.GetValue(null));
        kinds.UnionWith(BuildingRequirements.POSSIBLE_BUILDINGS.Keys);
        scene.islandRenderer.possibleIslandSprites = kinds.Select(type => Building(type, crate)).ToArray();

        scene.crewRenderer = scene.islandRenderer.gameObject.AddComponent<CrewRenderer>();
        scene.crewRenderer.cratePrefab = crate;
        scene.crewRenderer.humanPrefab = Walker("Crew");
        scene.crewRenderer.captainPrefab = Walker("Captain");
        scene.crewRenderer.customerPrefabs = new[] { Walker("Customer", typeof(Customer), typeof(BasicAnimation)) };
        scene.crewRenderer.packAnimalPrefabs = new[] { Walker("PackAnimal") };
        var shipTypes = (ShipData.SHIP_TYPE[])Enum.GetValues(typeof(ShipData.SHIP_TYPE));
        scene.possibleDockingShips = new EventScene.DockingShipSelector[shipTypes.Length];
        for (int i = 0; i < shipTypes.Length; i++)
        {
            var ship = Art(EngineHost.NewPrefab("Ship" + shipTypes[i], typeof(ParticleSystem), typeof(Docking)), 64, 32);
            Path(ship, new Vector3(0, -10));
            ship.GetComponent<Docking>().ps = ship.GetComponent<ParticleSystem>();
            ship.GetComponent<Docking>().flightTime = 2f;
            scene.possibleDockingShips[i] = new EventScene.DockingShipSelector { dockingShipPrefab = ship, dockingShipType = shipTypes[i] };
        }
        var ambient = Inactive<AmbientPlayer>("Ambient", null, typeof(DictionaryHolder));
        var islandTypes = (IslandMapStruct.IslandType[])Enum.GetValues(typeof(IslandMapStruct.IslandType));
        ambient.GetComponent<DictionaryHolder>().AMBIENT_LOOPS = Array.ConvertAll(islandTypes, t =>
            new DictionaryHolder.LoopType { island = t, clips = new[] { Resources.Load<AudioClip>("sounds/ambient") } });
        ambient.gameObject.SetActive(true);

        var controls = scene.sceneControls = Inactive<ResourceGatheringSceneControls>("SceneControls", ui);
        controls.mainCanvas = canvas.GetComponent<Canvas>();
        controls.containerControls = Containers(ui, crate);
        controls.tutorialIntroMenu = IntroDialog(ui);
        var pause = Inactive<PauseMenu>("PauseMenu", ui, typeof(Image));
        pause.canvas = canvas.GetComponent<Canvas>();
        pause.menu = Program.Rows(Program.Node("PauseButtons", pause.transform), null, pause.Continue, pause.Quit);
        controls.pauseMenu = pause;
        controls.buildTileMenu = BuildMenu(ui);
        var bar = controls.bottomActionMenu = Inactive<BottomActionMenu>("BottomBar", ui);
        bar.bottomMenu = Program.Rows(Program.Node("BottomMenu", bar.transform), null);
        foreach (var field in typeof(BottomActionMenu).GetFields())
            if (field.FieldType == typeof(Button))
                field.SetValue(bar, Program.Node(field.Name, bar.bottomMenu.transform, typeof(Image), typeof(Button), typeof(MultirowMenuButton)).GetComponent<Button>());
        EngineHost.AddPersistentListener(bar.manageIslandButton.onClick, controls.OpenIslandManagement);
        EngineHost.AddPersistentListener(bar.travelButton.onClick, controls.Travel);
        EngineHost.AddPersistentListener(bar.pauseButton.onClick, pause.Show);
        controls.characterPerkWindow = Progress.Captain(ui, bar.characterPerkButton);
        bar.gameObject.SetActive(true);

        var menu = Inactive<BuildingInteractionMenu>("BuildingMenu", ui, typeof(Image));
        menu.menuContainer = Program.Node("Options", menu.transform).transform;
        menu.menu = Program.Rows(menu.menuContainer.gameObject, null);
        menu.leftBorder = Program.Node("LeftBorder", menu.transform, typeof(RawImage)).transform as RectTransform;
        menu.rightBorder = Program.Node("RightBorder", menu.transform, typeof(RawImage)).transform as RectTransform;
        menu.header = Program.Node("Header", menu.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        menu.fillingText = Fill(Program.Node("Speech", menu.transform, typeof(GraduallyFillingText)).GetComponent<GraduallyFillingText>());
        menu.producedGoods = Fill(Program.Node("Goods", Program.Node("GoodsPanel", menu.transform).transform, typeof(ProductionBuildingDisplay)).GetComponent<ProductionBuildingDisplay>());
        menu.producedGoods.resourceDescPrefab = costHint.resourceDescPrefab;
        menu.characterPortrait = Fill(Program.Node("Portrait", menu.transform, typeof(CharacterPortrait)).GetComponent<CharacterPortrait>());
        menu.optionPrefab = Prefab<BuildingOptionUI>("Option", typeof(Image), typeof(Button), typeof(MultirowMenuButton)).gameObject;
        menu.optionPrefab.GetComponent<BuildingOptionUI>().possibleIcons = new BuildingOptionUI.IconRecord[0];
        EngineHost.AddPersistentListener(menu.optionPrefab.GetComponent<Button>().onClick, menu.optionPrefab.GetComponent<BuildingOptionUI>().OnClick);
        menu.blankTextPrefab = EngineHost.NewPrefab("BlankText", typeof(RectTransform));
        Program.Node("Text", menu.blankTextPrefab.transform, typeof(TextMeshProUGUI));
        menu.resourceSliderPrefab = Prefab<LimitSliderUI>("LimitSlider", typeof(Slider)).gameObject;
        menu.resourceSliderPrefab.GetComponent<LimitSliderUI>().limitSlider = menu.resourceSliderPrefab.GetComponent<Slider>();
        // Limits of up to ten stacks; the top position means no limit.
        menu.resourceSliderPrefab.GetComponent<Slider>().maxValue = 10;
        EngineHost.AddPersistentListener(menu.resourceSliderPrefab.GetComponent<Slider>().onValueChanged, menu.resourceSliderPrefab.GetComponent<LimitSliderUI>().OnValueChanged);
        menu.gameObject.SetActive(true);

        var nav = Inactive<NavigationMenu>("NavigationMenu", ui, typeof(Image));
        nav.targetParent = Program.Node("List", nav.transform).transform as RectTransform;
        nav.menu = Program.Rows(nav.targetParent.gameObject, null);
        nav.navigationPrefab = EngineHost.NewPrefab("NavigationEntry", typeof(RectTransform), typeof(Image), typeof(Button), typeof(MultirowMenuButton));
        Program.Node("Label", nav.navigationPrefab.transform, typeof(TextMeshProUGUI));
        var navButton = Program.Node("NavigationButton", ui, typeof(Image), typeof(Button));
        EngineHost.AddPersistentListener(navButton.GetComponent<Button>().onClick, () => nav.Show(scene.islandRenderer, navButton));

        var prices = scene.priceSetter = Fill(Inactive<PriceSetter>("PriceSetter", ui));
        prices.menu = Program.Rows(Program.Node("PriceButtons", prices.transform), null, prices.ValueConfirmed, prices.ValueCancelled);
        prices.gameObject.SetActive(true);
        var quest = scene.questWindow = Inactive<QuestOfferWindow>("QuestOffer", ui, typeof(Image));
        quest.questData = Fill(Program.Node("Quest", quest.transform, typeof(QuestDataDisplay)).GetComponent<QuestDataDisplay>());
        quest.menu = Program.Rows(Program.Node("QuestButtons", quest.transform), null, quest.Accept, quest.Close);
        var item = scene.itemMenu = Fill(Inactive<ItemReceivedMenu>("ItemReceived", ui, typeof(Image)));
        item.menu = Program.Rows(Program.Node("ItemButtons", item.transform), null, item.Close);
        Progress.Goals(canvas.GetComponent<Canvas>());
        Landmarks(scene, ui);
        // The caravan office's fleet list and the world map its route buttons open (the map scales
        // its borders by the canvas).
        NavigationScene.Caravans();
        canvas.AddComponent<CanvasScaler>();
        scene.shipFleetMenu = NavigationScene.Fleet(ui, canvas.GetComponent<Canvas>());
        scene.mansionTileSelector = HouseDesigner(ui, costHint.resourceDescPrefab);

        controls.gameObject.SetActive(true);
        scene.islandRenderer.gameObject.SetActive(true);
        canvas.SetActive(true);
        scene.gameObject.SetActive(true);
        return scene;
    }

    // The storage window: a panel per side whose slots move goods across when pressed.
    static ContainerControls Containers(Transform ui, GameObject crate)
    {
        var controls = Inactive<ContainerControls>("Storage", ui, typeof(Image));
        controls.menu = Program.Rows(Program.Node("Slots", controls.transform), null);
        for (int i = 0; i < 2; i++)
        {
            controls.panels[i] = Program.Node("Panel" + i, controls.menu.transform).transform as RectTransform;
            controls.headers[i] = Program.Node("Header" + i, controls.panels[i], typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        }
        var slot = Prefab<InfoDayDisplay>("Slot", typeof(Image), typeof(Button), typeof(MultirowMenuButton));
        Program.Node("Amount", slot.transform, typeof(TextMeshProUGUI));
        controls.slotPrefab = slot.gameObject;
        controls.closeButton = Program.Node("Close", controls.menu.transform, typeof(Image), typeof(Button), typeof(MultirowMenuButton)).GetComponent<Button>();
        EngineHost.AddPersistentListener(controls.closeButton.onClick, controls.Close);
        return controls;
    }

    static IntroDialogMenu IntroDialog(Transform ui)
    {
        var dialog = Fill(Inactive<IntroDialogMenu>("IntroDialog", ui, typeof(Image)));
        dialog.choiceMenu = Program.Rows(Program.Node("Choice", dialog.transform), null, dialog.Close);
        dialog.closeButton = dialog.choiceMenu.GetButtonObject(0, 0);
        dialog.charPortrait = Fill(Program.Node("Portrait", dialog.transform, typeof(CharacterPortrait)).GetComponent<CharacterPortrait>());
        return dialog;
    }

    static MansionTileLoader.PredefinedTile HouseTile(string name, MansionTileStruct.MansionLayer layer, int amount, string good)
    {
        return new MansionTileLoader.PredefinedTile { name = name, icon = Sprite(16, 16), tileStage = layer,
            groupIdx = layer == MansionTileStruct.MansionLayer.GROUND_DECOR ? "tab_ground" : "tab_structure",
            costs = new[] { new ResourceCostHint.ResourceCostRecord(amount, ResourceCostHint.ResourceCostRecord.resType.item, good) } };
    }

    // The house designer: a tab per layer listing its tiles, the eraser, and the running costs.
    static MansionTileSelector HouseDesigner(Transform ui, GameObject costRow)
    {
        var designer = Fill(Inactive<MansionTileSelector>("HouseDesigner", ui, typeof(Image)));
        designer.menu = Program.Rows(Program.Node("TileMenu", designer.transform), null);
        designer.scrollableRect = Program.Node("Scroll", designer.transform, typeof(ScrollRect)).GetComponent<ScrollRect>();
        designer.eraserButton = Program.AddButton(designer.menu, 0, designer.transform, designer.EnableDeleteMode);
        designer.eraserButton.image = designer.eraserButton.gameObject.AddComponent<Image>();
        UnityEngine.Events.UnityAction[] tabs = { designer.SwitchToStructureSelection, designer.SwitchToStairColumnSelection, designer.SwitchToFacadeSelection,
            designer.SwitchToStructureDecorSelection, designer.SwitchToGroundDecorSelection };
        designer.modeButtons = Array.ConvertAll(tabs, tab => Program.AddButton(designer.menu, 0, designer.transform, tab));
        designer.sampleImages = Array.ConvertAll(tabs, tab => Sprite(32, 32));
        designer.tileButtonPrefab = EngineHost.NewPrefab("HouseTile", typeof(RectTransform), typeof(Image), typeof(Button), typeof(EventTrigger));
        designer.sectionPrefab = EngineHost.NewPrefab("HouseSection", typeof(RectTransform));
        Program.Node("Title", designer.sectionPrefab.transform, typeof(TextMeshProUGUI));
        designer.blockPriceHint = Fill(Program.Node("BlockPrice", designer.transform, typeof(ResourceCostDisplays)).GetComponent<ResourceCostDisplays>());
        designer.blockPriceHint.resourceDescPrefab = costRow;
        designer.mansionCostWindow = Fill(Program.Node("HouseCosts", ui, typeof(MansionCostsWindow)).GetComponent<MansionCostsWindow>());
        designer.mansionCostWindow.resourceDescPrefab = costRow;
        return designer;
    }

    // The building picker: a grid of pooled buttons, each asking to build its building when pressed.
    static BuildTileMenu BuildMenu(Transform ui)
    {
        var build = Fill(Inactive<BuildTileMenu>("BuildMenu", ui, typeof(Image)));
        build.buildingMenu = Program.Rows(Program.Node("Grid", build.transform), null);
        build.buildingButtonContainer = build.buildingMenu.transform as RectTransform;
        build.exitButton = Program.Node("Exit", build.transform, typeof(Image), typeof(Button), typeof(MultirowMenuButton)).GetComponent<Button>();
        EngineHost.AddPersistentListener(build.exitButton.onClick, build.Close);
        var button = Prefab<BuildTileButton>("BuildButton", typeof(Image), typeof(Button), typeof(MultirowMenuButton));
        button.GetComponent<Button>().targetGraphic = button.GetComponent<Image>();
        button.GetComponent<Button>().interactable = false;
        EngineHost.AddPersistentListener(button.GetComponent<Button>().onClick, button.OnPress);
        build.buildingButtonPrefab = button.gameObject;
        build.possibleBuildingButtonImages = new BuildTileMenu.BuildingSpriteStruct[0];
        return build;
    }

    // A building of the strip: its sprite, the clickable icon, a walking path, and what the building
    // itself runs (gathering, market stall, mansion, lighthouse).
    static IslandRenderer.IslandDisplay Building(string type, GameObject crate)
    {
        var building = Art(EngineHost.NewPrefab(type), 96, 64);
        Art(Program.Node("Icon", building.transform, typeof(SpriteRenderer), typeof(BuildingInteractionIcon)), 16, 16);
        var path = Path(building, new Vector3(-24, -20), new Vector3(24, -20));
        if (Array.IndexOf(GatheringSites, type) >= 0)
        {
            var site = building.AddComponent<ResourceGatheringPoint>();
            site.chopWaypoint = path.pathWaypoints[1];
            site.gatheringSounds = new AudioClip[0];
            site.resourcePrefab = crate;
        }
        else if (type == "ixnenex_market")
        {
            var stall = building.AddComponent<CrateStorage>();
            stall.cratesPerRow = 4;
            stall.crates = new List<GameObject>();
            stall.activeWaypoint = path.pathWaypoints[1];
            var holder = building.GetComponent<WaypointPathHolder>();
            holder.possiblePaths = new WaypointPathHolder.WaypointPaths[2];
            for (int i = 0; i < 2; i++)
                holder.possiblePaths[i] = new WaypointPathHolder.WaypointPaths { name = "npc" + (i + 1),
                    path = Path(Program.Node("Crowd" + i, building.transform), new Vector3(150 - 300 * i, -30), new Vector3(0, -30)) };
            building.AddComponent<Market>().tradeWaypoint = holder.possiblePaths[0].path.pathWaypoints[1];
            holder.possiblePaths[1].path.pathWaypoints[1] = building.GetComponent<Market>().tradeWaypoint;
        }
        else if (type == "ixnenex_mansion")
        {
            var mansion = building.AddComponent<MansionDisplay>();
            mansion.tilePrefab = Art(EngineHost.NewPrefab("MansionTile"), 16, 16);
            mansion.cursor = Art(Program.Node("Cursor", building.transform, typeof(SpriteRenderer)), 16, 16).GetComponent<SpriteRenderer>();
        }
        else if (type == "ixnenex_tradeguild" || type == "ixnenex_postoffice")
        {
            // The new-mail marker; a guild shows it only once its mailbox is built.
            building.AddComponent<BuildingCoordinateAdjuster>();
            building.AddComponent<MailChecker>().newMailSprite = Art(Program.Node("NewMail", building.transform, typeof(SpriteRenderer)), 8, 8).GetComponent<SpriteRenderer>();
            if (type == "ixnenex_tradeguild")
                building.AddComponent<TradeGuild>().mailbox = Art(Program.Node("Mailbox", building.transform), 8, 8);
        }
        else if (type == "ixnenex_lighthouse")
        {
            var tower = building.AddComponent<OldTower>();
            tower.upgradeLevels = new Sprite[MultipleConditions.MAX_LIGHTHOUSE_STEP_PROGRESS + 1];
            for (int i = 0; i < tower.upgradeLevels.Length; i++)
                tower.upgradeLevels[i] = Sprite(96, 64 + 16 * i);
            tower.upgradeAnimations = new BasicAnimation[0];
        }
        Landmark(building, type);
        return new IslandRenderer.IslandDisplay { buildingType = type, buildingDisplay = new[] { building } };
    }

    // A walker: crew, customers and animals follow waypoint paths.
    static GameObject Walker(string name, params Type[] more)
    {
        var walker = Art(EngineHost.NewPrefab(name, typeof(Human), typeof(WaypointFollower)), 8, 16);
        foreach (var type in more)
            walker.AddComponent(type);
        var walk = walker.GetComponent<BasicAnimation>();
        if (walk != null)
        {
            walk.returnOnFinish = false;
            walk.animTime = 0.25f;
            walk.animationParts = new[] { walker.GetComponent<SpriteRenderer>().sprite };
        }
        return walker;
    }

    // A default walking path through points relative to go.
    static WaypointPath Path(GameObject go, params Vector3[] points)
    {
        var path = go.AddComponent<WaypointPath>();
        foreach (var point in points)
        {
            var waypoint = Program.Node("Waypoint", go.transform, typeof(Waypoint));
            waypoint.transform.localPosition = point;
            path.pathWaypoints.Add(waypoint.GetComponent<Waypoint>());
        }
        if (go.GetComponent<WaypointPathHolder>() == null)
            go.AddComponent<WaypointPathHolder>().possiblePaths = new WaypointPathHolder.WaypointPaths[0];
        return path;
    }

    static Sprite Sprite(int width, int height)
    {
        return UnityEngine.Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
    }

    // Gives go a SpriteRenderer showing a blank sprite of the given size.
    static GameObject Art(GameObject go, int width, int height)
    {
        var sr = go.GetComponent<SpriteRenderer>() ?? go.AddComponent<SpriteRenderer>();
        sr.sprite = Sprite(width, height);
        var bridge = go.GetComponent<Bridge>();
        if (bridge != null)
        {
            // A new bridge is drawn in by its build animation.
            bridge.sr = sr;
            bridge.buildAnimation = go.AddComponent<BasicAnimation>();
            bridge.buildAnimation.enabled = bridge.buildAnimation.loop = bridge.buildAnimation.returnOnFinish = false;
            bridge.buildAnimation.disableComponentOnFinish = true;
            bridge.buildAnimation.animTime = 0.1f;
            bridge.buildAnimation.animationParts = new[] { sr.sprite };
        }
        return go;
    }

    static T Inactive<T>(string name, Transform parent, params Type[] more) where T : Component
    {
        var go = Program.Node(name, parent, more);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    // A prefab holding T (after the other components), with its text and image fields filled.
    static T Prefab<T>(string name, params Type[] more) where T : Component
    {
        var go = EngineHost.NewPrefab(name, typeof(RectTransform));
        foreach (var type in more)
            go.AddComponent(type);
        return Fill(go.AddComponent<T>());
    }

    // Gives each empty text, image, slider or rect field of c a child holding one, as the scene's
    // hierarchy does.
    static T Fill<T>(T c) where T : Component
    {
        foreach (var field in c.GetType().GetFields())
        {
            Type type = field.FieldType;
            if (field.GetValue(c) == null && (type == typeof(TextMeshProUGUI) || type == typeof(Image) || type == typeof(RawImage) || type == typeof(Slider)))
                field.SetValue(c, Program.Node(field.Name, c.transform, type).GetComponent(type));
            else if (field.GetValue(c) == null && (type == typeof(RectTransform) || type == typeof(Transform)))
                field.SetValue(c, Program.Node(field.Name, c.transform).transform);
            else if (type == typeof(Sprite) && field.GetValue(c) == null)
                field.SetValue(c, Sprite(16, 16));
        }
        return c;
    }
}
