// The game scene: the level's objects with the fields the scene sets (player, boat, dock, camera, hint, console).
using System;
using NorviVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NorviVan.Host
{
    public static class GameLevel
    {
        public const string Name = "SampleScene";

        /// <summary>
        /// Ground from x -200 to 200 with its top at y 0, the player standing at x 0, a dock at x 60
        /// reaching from the shore down to the water, and the boat at (100, -60).
        /// </summary>
        public static SceneControls Build()
        {
            Music();
            new GameObject("EventSystem", typeof(EventSystem));
            var itemDB = ScriptableObject.CreateInstance<ItemDB>();
            itemDB.items = new ItemDescription[0];
            itemDB.fishDB = ScriptableObject.CreateInstance<FishDB>();
            itemDB.fishDB.fishes = new FishDescription[0];
            var upgrades = ScriptableObject.CreateInstance<UpgradeDescriptions>();
            upgrades.items = new UpgradeDescription[0];

            var shore = Node("Ground", new Vector3(0, -10), typeof(BoxCollider2D));
            shore.GetComponent<BoxCollider2D>().size = new Vector2(400, 20);
            var dock = Node("Dock", new Vector3(60, -20), typeof(BoxCollider2D), typeof(Interactable), typeof(BoatSwitcher));
            dock.GetComponent<BoxCollider2D>().size = new Vector2(20, 100);
            dock.GetComponent<BoxCollider2D>().isTrigger = true;
            dock.GetComponent<Interactable>().message = "";

            var ui = Node("UI", Vector3.zero, typeof(RectTransform), typeof(Canvas), typeof(UIFlyingEffects));
            var effects = ui.GetComponent<UIFlyingEffects>();
            effects.interactionPlacementTop = UiNode("HintAbove", ui.transform).GetComponent<RectTransform>();
            effects.screenSpaceInteractionPlacement = UiNode("HintBottom", ui.transform).GetComponent<RectTransform>();
            var hint = UiNode("InteractionHint", ui.transform, typeof(Image), typeof(InteractionButton), typeof(InteractionHint)).GetComponent<InteractionHint>();
            hint.text = UiNode("Text", hint.transform, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
            hint.thinBackground = UiNode("ThinBackground", hint.transform, typeof(Image));
            var console = UiNode("DebugConsole", ui.transform, typeof(DebugConsoleUI)).GetComponent<DebugConsoleUI>();
            console.uiRoot = UiNode("Panel", console.transform, typeof(ScrollRect)).GetComponent<RectTransform>();
            console.scrollView = console.uiRoot.GetComponent<ScrollRect>();
            console.text = UiNode("Log", console.uiRoot, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
            console.input = UiNode("Input", console.uiRoot, typeof(TMP_InputField)).GetComponent<TMP_InputField>();
            console.uiRoot.gameObject.SetActive(false);

            var player = Node("Player", new Vector3(0, 10), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer),
                typeof(BasicAnimation), typeof(BasicAnimation), typeof(Interactor), typeof(GroundPlayer), typeof(GroundPlayerInput));
            player.GetComponent<BoxCollider2D>().size = new Vector2(10, 20);
            var ground = player.GetComponent<GroundPlayer>();
            var anims = player.GetComponents<BasicAnimation>();
            ground.idleAnim = Frames(anims[0], "player_idle");
            ground.walkAnim = Frames(anims[1], "player_walk");
            ground.walkAnim.enabled = false;
            EngineHost.AddPersistentListener(ground.walkAnim.onAnimationDone, ground.SwitchToIdle);
            ground.rigidbody = player.GetComponent<Rigidbody2D>();
            ground.spriteRenderer = player.GetComponent<SpriteRenderer>();
            player.GetComponent<Interactor>().hint = hint;

            var boatObject = Node("Boat", new Vector3(100, -60), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Animator),
                typeof(NorviVan.Inventory), typeof(Interactor), typeof(BoatPlayer), typeof(BoatPlayerInput));
            boatObject.GetComponent<Rigidbody2D>().gravityScale = 0;
            boatObject.GetComponent<BoxCollider2D>().size = new Vector2(40, 10);
            var boat = boatObject.GetComponent<BoatPlayer>();
            boat.itemDb = itemDB;
            boat.boatSprite = Node("BoatSprite", Vector3.zero, typeof(SpriteRenderer), typeof(BigFloatingObject));
            boat.boatSprite.transform.SetParent(boatObject.transform, false);
            boat.floatingComponent = boat.boatSprite.GetComponent<BigFloatingObject>();
            boat.bobber = Node("Bobber", Vector3.zero, typeof(SpriteRenderer), typeof(Animator)).GetComponent<SpriteRenderer>();
            boat.bobber.transform.SetParent(boatObject.transform, false);
            boat.cassie = Node("Cassie", Vector3.zero, typeof(SpriteRenderer));
            boat.cassie.transform.SetParent(boatObject.transform, false);
            boatObject.GetComponent<Interactor>().hint = hint;
            // The boat's input and reach wake only when the player boards.
            boatObject.GetComponent<Interactor>().enabled = false;
            boatObject.GetComponent<BoatPlayerInput>().enabled = false;

            var camera = Node("Main Camera", new Vector3(0, 0, -10), typeof(Camera), typeof(CameraControl));
            camera.tag = "MainCamera";
            camera.GetComponent<Camera>().orthographicSize = 90;
            camera.GetComponent<CameraControl>().target = player;

            var engine = Node("GameEngine", Vector3.zero, typeof(GameEngine), typeof(SceneControls), typeof(InputFocusManager), typeof(FishingIO), typeof(LevelData), typeof(QuestRunner));
            var controls = engine.GetComponent<SceneControls>();
            controls.playerOnTheGround = ground;
            controls.boat = boat;
            controls.engine = engine.GetComponent<GameEngine>();
            controls.itemDB = itemDB;
            engine.GetComponent<FishingIO>().itemDB = itemDB;
            var level = engine.GetComponent<LevelData>();
            level.items = itemDB;
            level.fishes = itemDB.fishDB;
            level.upgades = upgrades;

            Menus.Pause(ui.transform, controls);
            Harbour.Build(ui.transform, controls);
            Story.Build(ui.transform, controls, engine.GetComponent<QuestRunner>(), Story.Quests);
            Story.End(ui.transform, "Harbour", "wood");
            foreach (var go in new[] { camera, engine, ui, player, boatObject, dock, shore })
                go.SetActive(true);
            return controls;
        }

        /// <summary>
        /// The music object the scenes share (kept across scenes), its sound channels and clips.
        /// </summary>
        public static void Music()
        {
            if (MusicHandler.currentHandler != null)
                return;
            var music = new GameObject("Music");
            music.SetActive(false);
            var soundPlayer = new GameObject("SoundPlayer");
            soundPlayer.transform.SetParent(music.transform, false);
            for (var i = 0; i < 4; i++)
                new GameObject("Channel" + i, typeof(AudioSource)).transform.SetParent(soundPlayer.transform, false);
            music.AddComponent<MusicHandler>().musicSource = music.AddComponent<AudioSource>();
            var clips = music.AddComponent<MusicHolder>();
            foreach (var field in typeof(MusicHolder).GetFields())
                if (field.FieldType == typeof(AudioClip[]))
                    field.SetValue(clips, new[] { Resources.Load<AudioClip>("sound/" + field.Name) });
                else if (field.FieldType == typeof(AudioClip))
                    field.SetValue(clips, Resources.Load<AudioClip>("sound/" + field.Name));
            music.SetActive(true);
        }

        static BasicAnimation Frames(BasicAnimation animation, string sprite)
        {
            animation.animationParts = new[] { Resources.Load<Sprite>(sprite) };
            animation.animTime = 0.1f;
            animation.returnOnFinish = false;
            animation.onAnimationDone = new UnityEngine.Events.UnityEvent();
            return animation;
        }

        static GameObject Node(string name, Vector3 position, params Type[] components)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = position;
            foreach (var type in components)
                go.AddComponent(type);
            return go;
        }

        static GameObject UiNode(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            foreach (var type in components)
                go.AddComponent(type);
            return go;
        }
    }
}
