// Builds what the world-map scene ("NavigationScene") and the octopus scene ("EventScene") hold.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Program;

/// <summary>
/// Builds the scenes with Program's helpers, imported statically. Objects are mostly created
/// inactive, wired, then activated together at the end of each builder.
/// </summary>
public static class NavigationScene
{
    // Descriptor cards of the island info panel ("buildinginfo/<name>") and the display each carries.
    static readonly object[] Cards = {
        "bank", typeof(BankInfoDisplay), "chicken", typeof(ChickenInfoDisplay), "companyOffice", typeof(CompanyOfficeDisplay),
        "inn", typeof(InnInfoDisplay), "lighthouse", typeof(LighthouseInfoDisplay), "market", typeof(MarketInfoDisplay),
        "fuelDepot", typeof(RefuelStationInfoDisplay), "storage", typeof(StorageInfoDisplay), "mansion", typeof(StorageInfoDisplay),
        "tradePost", typeof(TradePostInfoDisplay), "waterTower", typeof(WaterTowerInfoDisplay),
        "genericProductionBuildingDisplay", typeof(ProductionBuildingDisplay), "botanical", typeof(LighthouseInfoDisplay),
        "abandonedTradePost", null, "hands", null, "wisemen", null, "appleGarden", null, "carrot", null, "forest", null, "gemMine", null,
        "giants", null, "house", null, "hubStatue", null, "hugeFish", null, "ironMine", null, "lake", null, "postOffice", null,
        "sandPit", null, "shipShop", null, "shipWorkshop", null, "shipwreck", null, "spiceField", null, "stoneMine", null,
        "teaField", null, "tradeguild", null, "wheatField", null,
    };

    /// <summary>
    /// The world map with the ship, the bottom bar, pause menu, weekly summary and ship info.
    /// </summary>
    public static NavigationSceneControls Build()
    {
        // Canvas() also prepares the shared effects, toasts and lookup data, and returns the
        // canvas still inactive; it is switched on last.
        var canvas = Canvas();
        var ui = canvas.transform;
        // The controls object stays inactive until the activation loop near the end, so its fields
        // are all assigned before it wakes.
        var controls = Inactive<NavigationSceneControls>("NavigationScene", ui);
        controls.mainCanvas = canvas;
        controls.mapWindow = Map(ui, canvas);

        // The weekly display is not in the activation list below, so it is still inactive when
        // Build returns.
        var week = controls.newWeekDisplay = Inactive<NewWeekDisplay>("NewWeekDisplay", ui, typeof(Image));
        week.menu = Rows(Node("Menu", week.transform), null, week.Close);
        Fill(week);
        // menuContainer is read right after Fill, so Fill must run before the menu rows are built.
        var info = controls.shipInfoMenu = Fill(Inactive<ShipInfoMenu>("ShipInfo", ui, typeof(Image)));
        info.menu = Rows(info.menuContainer.gameObject, null, info.Close);
        Closer(info, info.Close);
        info.statsDisplay = Fill(Node("Stats", info.menuContainer, typeof(ShipStatsDisplay)).GetComponent<ShipStatsDisplay>());

        controls.priceComparer = PriceTable.Build(ui);
        // The fuel gauge gets a single 16×16 sprite in its weekImages array.
        Fill(Node("FuelGauge", ui, typeof(FuelInfoDisplay)).GetComponent<FuelInfoDisplay>()).weekImages = new[] { Sprite(16, 16) };
        Fill(Node("WeekClock", ui, typeof(WeekClockIndicator)).GetComponent<WeekClockIndicator>());
        Fill(Node("Crew", info.menuContainer, typeof(HumanDisplayUI)).GetComponent<HumanDisplayUI>());
        // The info panel, nav pointer and tip are created inactive and left so by this method.
        Inactive<GenericInfoDisplay>("InfoPanel", ui, typeof(Image));
        Inactive<UINavHelper>("NavPointer", ui, typeof(Image));
        var tip = Inactive<GameTip>("GameTip", ui, typeof(Image));
        tip.hintMenu = Rows(Node("Tip", tip.transform), null, tip.Hide);
        // The ship sprites by type, loaded when the scene wakes.
        var ships = Inactive<ShipLoader>("ShipLoader", null);
        // There is one ShipStruct per SHIP_TYPE value. The enum name becomes shipName, and its
        // lowercase form becomes the sprite path: a value Foo gives "Foo" and "foo".
        ships.defaultShips = Array.ConvertAll((ShipData.SHIP_TYPE[])Enum.GetValues(typeof(ShipData.SHIP_TYPE)),
            type => new ShipLoader.ShipStruct { shipName = type.ToString(), shipSpritePath = type.ToString().ToLower() });
        // Activating only after defaultShips is set means the loader's Awake/OnEnable already sees
        // the full list.
        ships.gameObject.SetActive(true);
        // BottomBar returns the bar and, through the out parameter, the pause menu the controls
        // hold.
        var bar = controls.bottomActionMenu = IslandScene.BottomBar(ui, canvas, out controls.pauseMenu);
        // The bar's add-caravan button calls straight into the map window, which must already
        // exist.
        EngineHost.AddPersistentListener(bar.addCaravanButton.onClick, controls.mapWindow.StartUnusedCaravan);
        Fill(Node("UnusedCaravans", bar.addCaravanButton.transform, typeof(UnusedCaravanDisplay)).GetComponent<UnusedCaravanDisplay>());
        EngineHost.AddPersistentListener(bar.priceTableButton.onClick, controls.OpenPriceComparer);
        Progress.Captain(ui, bar.characterPerkButton);
        // A week's upkeep can leave the player broke here: the defeat (or the bank's bailout) shows.
        Progress.Goals(canvas);
        // The ship info, bottom bar and controls wake together here, then the map window, and the
        // canvas last.
        foreach (var panel in new Component[] { info, bar, controls })
            panel.gameObject.SetActive(true);
        controls.mapWindow.gameObject.SetActive(true);
        canvas.gameObject.SetActive(true);
        return controls;
    }

    /// <summary>
    /// The octopus ambush: the docking ship by type, the octopus, the dialog box and the fight panel.
    /// </summary>
    public static EventScene BuildEvent()
    {
        var canvas = Canvas();
        // The event scene object has no parent, so it sits outside the canvas, as do the
        // backgrounds created below.
        var scene = Inactive<EventScene>("EventScene", null);
        scene.possibleDockingShips = IslandScene.DockingShips();
        // One empty array is shared by both fields, so neither has any layers.
        scene.backgrounds = scene.cloudLayers = new ParallaxBackground[0];
        scene.giantCloudLayers = Node("GiantClouds", null);
        scene.staticBackground = Node("Background", null, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        // Fill runs after the scene's own fields are set.
        Fill(scene);

        scene.tutorialIntroMenu = IslandScene.IntroDialog(canvas.transform);
        // The pixel-perfect camera that places the low background at the bottom, and clouds passing.
        Camera.main.gameObject.AddComponent<UnityEngine.U2D.PixelPerfectCamera>().assetsPPU = 1;
        Node("LowBackground", null, typeof(SpriteRenderer), typeof(Lowbackground)).GetComponent<SpriteRenderer>().sprite = Sprite(320, 45);
        Node("Clouds", null, typeof(SpriteRenderer), typeof(CutsceneClouds)).GetComponent<SpriteRenderer>().sprite = Sprite(64, 32);

        // The battle lives on the canvas. Its panel starts hidden, and the attack button inside it
        // calls PlayerAttack.
        var battle = scene.octoBattle = Fill(Inactive<OctoBattle>("OctoBattle", canvas.transform));
        battle.battlePanel = Node("BattlePanel", battle.transform);
        battle.battlePanel.SetActive(false);
        battle.attackButton = Button(battle.battlePanel.transform, battle.PlayerAttack);
        // The octopus is a world object with a SpriteRenderer, not a UI element.
        var octopus = battle.octopus = Inactive<Octopus>("Octopus", null, typeof(SpriteRenderer));
        // Every public field of Octopus is filled by reflection. A GameObject field gets a child
        // node, and any other field gets whatever IslandScene.Animation returns. A public field of
        // another type would make SetValue throw.
        foreach (var field in typeof(Octopus).GetFields())
            field.SetValue(octopus, field.FieldType == typeof(GameObject) ? Node(field.Name, octopus.transform)
                : (object)IslandScene.Animation(field.Name, octopus.transform));
        // defeatedEyes and defaultAnimation are two of the fields filled above: the eyes start
        // hidden and the default animation starts running.
        octopus.defeatedEyes.SetActive(false);
        octopus.defaultAnimation.enabled = true;
        foreach (var part in new Component[] { octopus, battle, scene })
            part.gameObject.SetActive(true);
        canvas.gameObject.SetActive(true);
        return scene;
    }

    /// <summary>
    /// The world map window: tiles, island icons and markers, fog, the ship, random events, the
    /// island info panel, the caravan route editor and the quick-navigation popup.
    /// </summary>
    public static MapWindow Map(Transform ui, Canvas canvas)
    {
        // The window is stretched to its parent: anchors span 0 to 1 and sizeDelta is zero.
        var window = Inactive<MapWindow>("MapWindow", ui, typeof(Image));
        window.mainCanvas = canvas;
        ((RectTransform)window.transform).anchorMin = Vector2.zero;
        ((RectTransform)window.transform).anchorMax = Vector2.one;
        ((RectTransform)window.transform).sizeDelta = Vector2.zero;
        // The nesting is MapWindow, then Window, then Map (the plane). Tiles, Fog and
        // Scaler/Islands hang from the plane.
        window.mapWindow = (RectTransform)Node("Window", window.transform).transform;
        var plane = window.mapDisplay = (RectTransform)Node("Map", window.mapWindow).transform;
        window.tileContainer = (RectTransform)Node("Tiles", plane).transform;
        window.fogOfWar = Node("Fog", plane).AddComponent<FogOfWar>();
        window.mapPointContainer = Node("Islands", Node("Scaler", plane).transform);
        // Every public field still null is filled by type. A RectTransform gets a plane child. A
        // GameObject gets a prefab if its name ends in "Prefab" or "Appearance" or is "mapPoint",
        // else a plane node with Image and Button. An Image or Button gets a node with that
        // component. Fields assigned above are skipped, so explicit assignments must come first.
        foreach (var field in typeof(MapWindow).GetFields())
            if (field.FieldType == typeof(RectTransform) && field.GetValue(window) == null)
                field.SetValue(window, Node(field.Name, plane).transform);
            else if (field.FieldType == typeof(GameObject) && field.GetValue(window) == null)
                field.SetValue(window, field.Name.EndsWith("Prefab") || field.Name.EndsWith("Appearance") || field.Name == "mapPoint"
                    ? EngineHost.NewPrefab(field.Name, typeof(RectTransform), typeof(Image)) : Node(field.Name, plane, typeof(Image), typeof(Button)));
            else if ((field.FieldType == typeof(Image) || field.FieldType == typeof(Button)) && field.GetValue(window) == null)
                field.SetValue(window, Node(field.Name, plane, typeof(Image), field.FieldType == typeof(Button) ? typeof(Button) : typeof(RectTransform))
                    .GetComponent(field.FieldType));
        // The visit button's highlight graphic is its own Image.
        window.visitButton.targetGraphic = window.visitButton.GetComponent<Image>();
        EngineHost.AddPersistentListener(window.quickNavButton.GetComponent<Button>().onClick, window.ShowQuickNavMenu);
        window.starMarkPrefabFollowing.AddComponent<ObjectFollower>();
        plane.gameObject.AddComponent<MapRenderer>();
        // The star mark prefab pulses with scaleMin 0.9 and scaleDiff 0.2.
        var pulse = window.starMarkPrefab.AddComponent<AutoScaler>();
        pulse.scaleMin = 0.9f;
        pulse.scaleDiff = 0.2f;
        var glow = window.islandSelector.gameObject.AddComponent<ColorStrengthChanger>();
        glow.target = window.islandSelector;
        glow.strengthDiff = 1f;
        window.caravanShipPrefab.AddComponent<CaravanMapShip>();
        var icon = window.mapPoint.AddComponent<MapIcon>();
        icon.icon = window.mapPoint.GetComponent<Image>();
        icon.nameText = Text("Name", window.mapPoint.transform);
        // The island's trigger area is 240×160. Unity reports trigger contacts only when one
        // collider has a Rigidbody2D, which the ship's body below supplies.
        var area = window.mapPoint.AddComponent<BoxCollider2D>();
        area.isTrigger = true;
        area.size = new Vector2(240, 160);
        var pointer = window.objectivePointerPrefab.AddComponent<ObjectivePointer>();
        pointer.returnHint = Node("ReturnHint", pointer.transform);
        window.caravanPointPrefab.AddComponent<ScalePing>();
        // Caravan routes draw point markers from caravanPointPrefab; the player's path gets a null
        // point prefab, so no markers.
        Line(window.caravanLineRendererPrefab, window.caravanPointPrefab);
        window.playerPathRenderer = Line(Node("PlayerPath", plane), null);
        // One icon entry per IslandType value, each with a fresh Sprite().
        window.islandIcons = Array.ConvertAll((IslandMapStruct.IslandType[])Enum.GetValues(typeof(IslandMapStruct.IslandType)),
            type => new MapWindow.MapPointImage { islandType = type, uiIcon = Sprite() });
        // There are twelve tile prefabs, each with one sprite row holding one sprite.
        window.tilePrefabs = new GameObject[12];
        for (int i = 0; i < 12; i++)
        {
            var tile = EngineHost.NewPrefab("Tile" + i, typeof(RectTransform), typeof(Image), typeof(UIMapTile)).GetComponent<UIMapTile>();
            tile.target = tile.GetComponent<Image>();
            tile.possibleSprites = new[] { new UIMapTile.TileSpriteRow { sprites = new[] { Sprite() } } };
            window.tilePrefabs[i] = tile.gameObject;
        }

        // The ship carries the revealer of the fog and the body whose contact with an island's area
        // offers a visit.
        window.shipImage.gameObject.AddComponent<Revealer>();
        window.shipImage.gameObject.AddComponent<ShipIcon>().spriteVariations = new[] { Sprite() };
        window.shipImage.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(8, 8);
        // A gravity scale of 0 keeps the ship's body from falling while it still takes part in
        // trigger contacts.
        window.shipImage.gameObject.AddComponent<Rigidbody2D>().gravityScale = 0f;
        // Moving the ship last among its siblings draws it above the other plane children.
        window.shipImage.transform.SetAsLastSibling();
        window.visitText = Text("Text", window.visitButton.transform);
        EngineHost.AddPersistentListener(window.visitButton.onClick, window.ConfirmVisit);
        window.towButtonText = Text("Text", window.towButton.transform);
        EngineHost.AddPersistentListener(window.towButton.onClick, window.TowToPort);
        // The event button reacts to press and release through an EventTrigger, not onClick, so it
        // can show a hold progress bar.
        var pressed = window.eventInteractButton.gameObject.AddComponent<EventInteractionButton>();
        pressed.progressBar = Node("Progress", pressed.transform);
        pressed.progressBarFill = Node("Fill", pressed.progressBar.transform, typeof(Image)).GetComponent<Image>();
        var hold = pressed.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
        Util.AddEventTriggerListener(hold, UnityEngine.EventSystems.EventTriggerType.PointerDown, pressed.OnBtnDown);
        Util.AddEventTriggerListener(hold, UnityEngine.EventSystems.EventTriggerType.PointerUp, pressed.OnBtnUp);
        window.eventFactory = Events(plane);

        // The island info card is placed on the ui, not inside the map window.
        var card = window.islandInfoDisplay = Fill(Node("IslandInfo", ui, typeof(Image)).AddComponent<IslandDescriptor>());
        card.hiddenIndicator = Node("Hidden", card.transform);
        var costs = Fill(EngineHost.NewPrefab("UpgradeCost", typeof(RectTransform)).AddComponent<ResourceCostDisplays>());
        costs.resourceDescPrefab = Good();
        card.resourceCostPrefab = costs.gameObject;
        card.questDisplayPrefab = Fill(EngineHost.NewPrefab("Quest", typeof(RectTransform)).AddComponent<QuestDataDisplay>()).gameObject;
        // Cards holds name/type pairs, so i steps by 2. For i = 0, "buildinginfo/bank" is
        // registered with a BankInfoDisplay card. For a pair like "hands", null, a text-only card
        // is registered. An odd-length array would overrun at Cards[i + 1].
        for (int i = 0; i < Cards.Length; i += 2)
            EngineHost.RegisterResource("buildinginfo/" + Cards[i], Card((string)Cards[i], (Type)Cards[i + 1]));

        // The five route actions become rows in this order: next stop, next action, next detail,
        // repeat toggle, close.
        var route = window.caravanMenu = Fill(Inactive<CaravanMenu>("CaravanMenu", ui, typeof(Image)));
        route.menu = Rows(Node("RouteButtons", route.transform), null, route.ChooseNextStop, route.NextAction, route.NextDetail,
            route.ToggleRepeat, route.Close);
        Closer(route, route.Close);
        // The list node is both the parent that nav entries are placed in and the root of the menu
        // rows.
        var nav = window.mapNavMenu = Inactive<MapQuickNavMenu>("QuickNav", ui, typeof(Image));
        nav.targetParent = (RectTransform)Node("List", nav.transform).transform;
        nav.menu = Rows(nav.targetParent.gameObject, null);
        Closer(nav, nav.Close);
        nav.navigationPrefab = EngineHost.NewPrefab("NavigationEntry", typeof(RectTransform), typeof(Image), typeof(Button), typeof(MultirowMenuButton));
        Text("Label", nav.navigationPrefab.transform);
        // The tow and event buttons, created by the reflection loop, start hidden.
        window.towButton.gameObject.SetActive(false);
        window.eventInteractButton.gameObject.SetActive(false);
        return window;
    }

    /// <summary>
    /// A caravan office's fleet list (plot a route, sell, view the hold per ship) and the map its
    /// route buttons open, as the island scene holds them.
    /// </summary>
    public static ShipFleetMenu Fleet(Transform ui, Canvas canvas)
    {
        var fleet = Fill(Inactive<ShipFleetMenu>("ShipFleet", ui, typeof(Image)));
        fleet.menu = Rows(fleet.menuContainer.gameObject, null);
        Closer(fleet, fleet.Close);
        // The close button sits in the menu container alongside the rows, besides the closer set
        // on the page.
        fleet.closeButton = Button(fleet.menuContainer, fleet.Close).gameObject;
        // Each fleet entry prefab holds three buttons wired to its own route, sell and storage
        // handlers.
        var entry = Fill(EngineHost.NewPrefab("FleetShip", typeof(RectTransform)).AddComponent<ShipFleetMenuButton>());
        entry.plotRouteButton = Button(entry.transform, entry.OnClickSetRoutes);
        entry.sellButton = Button(entry.transform, entry.OnClickSell);
        entry.seeStorageButton = Button(entry.transform, entry.OnClickStorage);
        fleet.shiphandlingButtonPrefab = entry.gameObject;
        // The fleet gets its own MapWindow instance, built by the same Map method and activated
        // with the fleet.
        fleet.map = Map(ui, canvas);
        fleet.map.gameObject.SetActive(true);
        fleet.gameObject.SetActive(true);
        return fleet;
    }

    /// <summary>
    /// The canvas (inactive) with what every game scene holds besides the host's common objects:
    /// effects and their hints, toasts, ambient sounds and the caravan colours.
    /// </summary>
    public static Canvas Canvas()
    {
        // Common runs before UILookup.instance is read.
        Common();
        // The caravan colours and ship sprites (one per office slot) and the coin icons.
        var lookup = UILookup.instance;
        lookup.caravanColors = new[] { Color.red, Color.green, Color.blue, Color.yellow, Color.cyan, Color.magenta };
        // ConvertAll yields one sprite per colour, so six caravan sprites.
        lookup.caravanSprites = Array.ConvertAll(lookup.caravanColors, c => Sprite());
        // The gold and ticket icons share one sprite.
        lookup.goldCoinResource = lookup.ticketResource = Sprite();
        var canvas = Node("Canvas", null, typeof(Canvas), typeof(CanvasScaler));
        canvas.SetActive(false);
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        var effects = Fill(Node("Effects", canvas.transform).AddComponent<EffectDirector>());
        effects.errorHintPrefab = Prefab<BasicHint>("ErrorHint").gameObject;
        var costHint = Prefab<ResourceCostHint>("CostHint", typeof(BasicHint));
        costHint.resourceDescPrefab = Prefab<InfoDayDisplay>("CostRow", typeof(TextMeshProUGUI)).gameObject;
        Fill(costHint.GetComponent<BasicHint>());
        effects.resourceCostHintPrefab = costHint.gameObject;
        effects.flyingTextPrefab = Prefab<FlyUpText>("FlyingText").gameObject;
        effects.waterPrefab = Prefab<FeedingApple>("Water").gameObject;
        effects.uiBurstParticlePrefabNoGlow = Prefab<BurstParticle>("Burst").gameObject;
        // Every null GameObject field of the director is filled. Names starting with "ui" get a
        // node under the canvas, and the rest get prefabs. uiBurstParticlePrefabNoGlow was already
        // set to a prefab, so the loop leaves it.
        foreach (var field in typeof(EffectDirector).GetFields())
            if (field.FieldType == typeof(GameObject) && field.GetValue(effects) == null)
                field.SetValue(effects, field.Name.StartsWith("ui") ? Node(field.Name, canvas.transform)
                    : EngineHost.NewPrefab(field.Name, typeof(RectTransform), typeof(Image)));
        // The gold panel counts up; the marks over walkers fly up and fade, the hearts burst once.
        Fill(effects.uiGoldPanel.AddComponent<AnimatedTextIncrease>());
        // The yes, no and thinking marks each get an 8×8 sprite and fly up for 1 second at ySpeed
        // 10.
        foreach (var mark in new[] { effects.yesEffectPrefab, effects.noEffectPrefab, effects.thinkingPrefab })
        {
            var fly = mark.AddComponent<FlyUpCoinParticle>();
            mark.AddComponent<SpriteRenderer>().sprite = Sprite(8, 8);
            fly.flyUpTime = 1f;
            fly.ySpeed = 10f;
        }
        // The resetter's activeSystem is a ParticleSystem on the same heart object.
        effects.heartEffect.AddComponent<ParticleResetter>().activeSystem = effects.heartEffect.AddComponent<ParticleSystem>();
        var toast = Inactive<ToastPanel>("Toast", canvas.transform, typeof(Image));
        toast.img = toast.GetComponent<Image>();
        Fill(toast).gameObject.SetActive(true);
        // Each IslandType gets one loop entry holding the same clip from "sounds/ambient".
        // Resources.Load returns null if no such clip exists.
        var ambient = Inactive<AmbientPlayer>("Ambient", null, typeof(DictionaryHolder));
        ambient.GetComponent<DictionaryHolder>().AMBIENT_LOOPS = Array.ConvertAll((IslandMapStruct.IslandType[])Enum.GetValues(typeof(IslandMapStruct.IslandType)),
            t => new DictionaryHolder.LoopType { island = t, clips = new[] { Resources.Load<AudioClip>("sounds/ambient") } });
        ambient.gameObject.SetActive(true);
        // The canvas object is still inactive here; Build and BuildEvent activate it last.
        return canvas.GetComponent<Canvas>();
    }

    // Random events: a storm (batteries for a lightning catcher), a wind gust, a goods crate and a
    // scrap crate (repairs a module).
    static EventFactory Events(Transform plane)
    {
        var factory = Node("Events", plane).AddComponent<EventFactory>();
        var storm = Event<StormEvent>("Storm");
        // A storm charges between 2 and 4. It requires the LIGHTNING_CATCHER addon and wears
        // modules by 0.05 per piece.
        storm.minCharge = 2;
        storm.maxCharge = 4;
        storm.necessaryAddon = ShipData.SHIP_ADDON.LIGHTNING_CATCHER;
        storm.module_wearoff_per_piece = 0.05f;
        factory.stormEventPrefab = storm.gameObject;
        var wind = Event<WindEvent>("Wind");
        // Wind boosts range from 0.5 to 1.
        wind.minBoost = 0.5f;
        wind.maxBoost = 1f;
        factory.windEventPrefabs = new[] { wind.gameObject };
        var crate = Event<ResourceGatherEvent>("Crate");
        // A crate yields 2 to 5 of res_wood.
        crate.minCharge = 2;
        crate.maxCharge = 5;
        crate.res_key = "res_wood";
        factory.resourceEventPrefabs = new[] { crate.gameObject };
        var scrap = Event<ResourceGatherEvent>("Scrap");
        // Setting min and max equal fixes the scrap yield at 3.
        scrap.minCharge = scrap.maxCharge = 3;
        scrap.res_key = "res_scrap";
        factory.scrapEventPrefabs = new[] { scrap.gameObject };
        return factory;
    }

    static T Event<T>(string name) where T : MapRandomEvent
    {
        // The event's icon is the Image on its own prefab.
        var prefab = EngineHost.NewPrefab(name, typeof(RectTransform), typeof(Image));
        var e = prefab.AddComponent<T>();
        e.icon = prefab.GetComponent<Image>();
        // The body a mouse press on the event hits (OnMouseDown).
        var body = prefab.AddComponent<BoxCollider2D>();
        body.isTrigger = true;
        // The mouse-press body is a 64×64 trigger box.
        body.size = new Vector2(64, 64);
        return e;
    }

    // A descriptor card: a prefab with the display (its texts and rows filled) or a plain text.
    static GameObject Card(string name, Type display)
    {
        var card = EngineHost.NewPrefab(name, typeof(RectTransform), typeof(Image));
        // A null type gives a card with only a text child.
        if (display == null)
        {
            Text("Text", card.transform);
            return card;
        }
        var c = Fill((Component)card.AddComponent(display));
        // Fields are filled by type. A GameObject ending in "Prefab" gets a Good() prefab, and any
        // other GameObject gets a child node. A GameObject[] gets DAYS_IN_A_WEEK same-named
        // children. A ResourceCostDisplays gets a "Costs" node. Fields of other types are left as
        // they are.
        foreach (var field in display.GetFields())
            if (field.FieldType == typeof(GameObject))
                field.SetValue(c, field.Name.EndsWith("Prefab") ? Good() : Node(field.Name, card.transform));
            else if (field.FieldType == typeof(GameObject[]))
                field.SetValue(c, Array.ConvertAll(new int[InGameTimer.DAYS_IN_A_WEEK], i => Node(field.Name, card.transform)));
            else if (field.FieldType == typeof(ResourceCostDisplays))
            {
                var rc = Fill(Node("Costs", card.transform).AddComponent<ResourceCostDisplays>());
                rc.resourceDescPrefab = Good();
                field.SetValue(c, rc);
            }
        return card;
    }

    // A good's icon with its amount, as the cards and cost lists show them.
    static GameObject Good()
    {
        var good = EngineHost.NewPrefab("Good", typeof(RectTransform), typeof(Image), typeof(InfoDayDisplay));
        // The good's icon Image is its own root Image; its amount text is a child.
        good.GetComponent<InfoDayDisplay>().resourceImage = good.GetComponent<Image>();
        Text("Amount", good.transform);
        return good;
    }

    // A line renderer drawing segments with a blank texture, and markers when pointPrefab is given.
    static AnimatedLineRenderer Line(GameObject go, GameObject pointPrefab)
    {
        var line = go.AddComponent<AnimatedLineRenderer>();
        line.uiLinePrefab = EngineHost.NewPrefab("Segment", typeof(RectTransform), typeof(RawImage));
        // Every segment shares one blank 32×8 texture.
        line.uiLinePrefab.GetComponent<RawImage>().texture = new Texture2D(32, 8);
        line.pointPrefab = pointPrefab;
        // The three lists start empty.
        line.points = new List<Vector2>();
        line.pointObjectList = new List<GameObject>();
        line.lineObjectList = new List<GameObject>();
        return line;
    }

    static Button Button(Transform parent, UnityEngine.Events.UnityAction click)
    {
        // The node is named after the click target's method name, so Button(parent,
        // battle.PlayerAttack) creates "PlayerAttack".
        var button = Node(click.Method.Name, parent, typeof(Image), typeof(Button), typeof(MultirowMenuButton)).GetComponent<Button>();
        EngineHost.AddPersistentListener(button.onClick, click);
        return button;
    }
}
