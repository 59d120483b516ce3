// The game scene: the level's objects with the fields the scene sets (player, boat, dock, camera, hint, console).
using System;
using NorviVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static NorviVan.Host.Menus;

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
            // When MusicHandler.currentHandler is already set, Music returns at once, so building
            // the scene again adds no second music object.
            Music();
            var itemDB = Harbour.Data();

            // The 400 by 20 box centred at y -10 spans x -200..200 and y -20..0, so the ground's
            // top is y 0.
            var shore = Node("Ground", new Vector3(0, -10), typeof(BoxCollider2D));
            shore.GetComponent<BoxCollider2D>().size = new Vector2(400, 20);
            // Centred at (60, -20) and 100 tall, the dock spans x 50..70 and y -70..30, reaching
            // below the boat's water line at -60. As a trigger it does not block the player.
            var dock = Node("Dock", new Vector3(60, -20), typeof(BoxCollider2D), typeof(Interactable), typeof(BoatSwitcher));
            dock.GetComponent<BoxCollider2D>().size = new Vector2(20, 100);
            dock.GetComponent<BoxCollider2D>().isTrigger = true;
            dock.GetComponent<Interactable>().message = "";

            var ui = Ui().transform;
            // The one hint object is handed to both the player's and the boat's Interactor below.
            var hint = Part("InteractionHint", ui, typeof(Image), typeof(InteractionButton), typeof(InteractionHint)).GetComponent<InteractionHint>();
            hint.text = Part("Text", hint.transform, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
            hint.thinBackground = Part("ThinBackground", hint.transform, typeof(Image));
            var console = Part("DebugConsole", ui, typeof(DebugConsoleUI)).GetComponent<DebugConsoleUI>();
            // The console's panel carries the ScrollRect, and the log and input are its children;
            // the panel starts hidden.
            console.uiRoot = Part("Panel", console.transform, typeof(ScrollRect)).GetComponent<RectTransform>();
            console.scrollView = console.uiRoot.GetComponent<ScrollRect>();
            console.text = Part("Log", console.uiRoot, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
            console.input = Part("Input", console.uiRoot, typeof(TMP_InputField)).GetComponent<TMP_InputField>();
            EngineHost.AddPersistentListener(console.input.onSubmit, console.Submit);
            console.uiRoot.gameObject.SetActive(false);

            // Centred at y 10 with a 20-tall box, the player's feet sit at y 0 on the ground's
            // top. The two BasicAnimation components are told apart only by order: the first
            // becomes idle, the second walk.
            var player = Node("Player", new Vector3(0, 10), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer),
                typeof(BasicAnimation), typeof(BasicAnimation), typeof(Interactor), typeof(GroundPlayer), typeof(GroundPlayerInput));
            player.GetComponent<BoxCollider2D>().size = new Vector2(10, 20);
            var ground = player.GetComponent<GroundPlayer>();
            var anims = player.GetComponents<BasicAnimation>();
            ground.idleAnim = Frames(anims[0], "player_idle");
            ground.walkAnim = Frames(anims[1], "player_walk");
            // Only idle runs at first. Frames replaces onAnimationDone with a new event, so the
            // SwitchToIdle listener has to be added after the Frames call, as here.
            ground.walkAnim.enabled = false;
            EngineHost.AddPersistentListener(ground.walkAnim.onAnimationDone, ground.SwitchToIdle);
            ground.rigidbody = player.GetComponent<Rigidbody2D>();
            ground.spriteRenderer = player.GetComponent<SpriteRenderer>();
            player.GetComponent<Interactor>().hint = hint;

            // The boat uses the same itemDB as the rest of the level, and GameLevel.Engine takes
            // its data from the boat.
            var boat = Boat(new Vector3(100, -60), itemDB);
            boat.GetComponent<Interactor>().hint = hint;
            // The boat's input and reach wake only when the player boards.
            boat.GetComponent<Interactor>().enabled = false;
            boat.GetComponent<BoatPlayerInput>().enabled = false;

            var camera = MainCamera(player);
            var controls = Engine(ground, boat);

            // Harbour.Build fills the FishingIO.upgrades that the Shop call reads, so these lines
            // must keep their order. The shop goes onto the object Story.Build returns.
            Menus.Pause(ui, controls);
            Harbour.Build(ui, controls);
            Harbour.Shop(Story.Build(ui, controls, Scenery.Quests).gameObject, ui, controls.GetComponent<FishingIO>().upgrades);
            Story.End(ui, "Harbour", "wood");
            // Objects are switched on in one pass, and only after all their fields are wired.
            foreach (var go in new[] { camera, controls.gameObject, ui.gameObject, player, boat.gameObject, dock, shore })
                go.SetActive(true);
            Scenery.Level(ui, controls);
            return controls;
        }

        /// <summary>
        /// The event system and the UI root (inactive) with its menu manager, the effects layer and the
        /// places of the interaction hint.
        /// </summary>
        public static UIFlyingEffects Ui()
        {
            // UI clicks and navigation need an EventSystem in the scene.
            new GameObject("EventSystem", typeof(EventSystem));
            var ui = Node("UI", Vector3.zero, typeof(RectTransform), typeof(Canvas), typeof(MenuManager), typeof(UIFlyingEffects));
            var effects = ui.GetComponent<UIFlyingEffects>();
            // The two hint places are empty children of the UI root.
            effects.interactionPlacementTop = Part("HintAbove", ui.transform).GetComponent<RectTransform>();
            effects.screenSpaceInteractionPlacement = Part("HintBottom", ui.transform).GetComponent<RectTransform>();
            return effects;
        }

        /// <summary>
        /// The boat at "at" (inactive), carrying items of itemDB, with its floating hull, bobber and Cassie.
        /// </summary>
        public static BoatPlayer Boat(Vector3 at, ItemDB itemDB)
        {
            var boat = Node("Boat", at, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Animator),
                typeof(NorviVan.Inventory), typeof(Interactor), typeof(BoatPlayer), typeof(BoatPlayerInput)).GetComponent<BoatPlayer>();
            // With zero gravity the boat keeps its height on the water line instead of falling.
            boat.GetComponent<Rigidbody2D>().gravityScale = 0;
            boat.GetComponent<BoxCollider2D>().size = new Vector2(40, 10);
            boat.itemDb = itemDB;
            boat.boatSprite = Part("BoatSprite", boat.transform, typeof(SpriteRenderer), typeof(BigFloatingObject));
            boat.floatingComponent = boat.boatSprite.GetComponent<BigFloatingObject>();
            boat.bobber = Part("Bobber", boat.transform, typeof(SpriteRenderer), typeof(Animator)).GetComponent<SpriteRenderer>();
            boat.cassie = Part("Cassie", boat.transform, typeof(SpriteRenderer));
            return boat;
        }

        /// <summary>
        /// The main camera (inactive) following target, 320 units across.
        /// </summary>
        public static GameObject MainCamera(GameObject target)
        {
            // z -10 puts the camera in front of the sprites at z 0.
            var camera = Node("Main Camera", new Vector3(0, 0, -10), typeof(Camera), typeof(CameraControl));
            camera.tag = "MainCamera";
            // The orthographic size is half the view height. 90 gives 180 units tall, and at 16:9
            // that is 320 across.
            camera.GetComponent<Camera>().orthographicSize = 90;
            camera.GetComponent<CameraControl>().target = target;
            return camera;
        }

        /// <summary>
        /// "GameEngine" (inactive): the scene's controls, input focus, fishing, the level's data (the items
        /// the boat knows, no upgrades yet) and the quest runner.
        /// </summary>
        public static SceneControls Engine(GroundPlayer ground, BoatPlayer boat)
        {
            // The boat's ItemDB is handed to the controls, the fishing and the level, so all of
            // them share one database.
            var itemDB = boat.itemDb;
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
            // The list is empty here; Harbour's fishing setup later replaces it with the rod,
            // building and line upgrades.
            level.upgades = ScriptableObject.CreateInstance<UpgradeDescriptions>();
            level.upgades.items = new UpgradeDescription[0];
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
            // The object stays inactive while its components are added and filled. MusicHandler
            // and MusicHolder therefore only wake once their sources and clips are in place.
            music.SetActive(false);
            var soundPlayer = new GameObject("SoundPlayer");
            soundPlayer.transform.SetParent(music.transform, false);
            for (var i = 0; i < 4; i++)
                new GameObject("Channel" + i, typeof(AudioSource)).transform.SetParent(soundPlayer.transform, false);
            music.AddComponent<MusicHandler>().musicSource = music.AddComponent<AudioSource>();
            var clips = music.AddComponent<MusicHolder>();
            // Each public field of MusicHolder gets the clip under sound/ with the field's own
            // name, and array fields get a one-element array. Resources.Load leaves null for a
            // missing clip.
            foreach (var field in typeof(MusicHolder).GetFields())
                if (field.FieldType == typeof(AudioClip[]))
                    field.SetValue(clips, new[] { Resources.Load<AudioClip>("sound/" + field.Name) });
                else if (field.FieldType == typeof(AudioClip))
                    field.SetValue(clips, Resources.Load<AudioClip>("sound/" + field.Name));
            music.SetActive(true);
        }

        internal static BasicAnimation Frames(BasicAnimation animation, string sprite)
        {
            // Each animation has one sprite and 0.1 animTime, and it does not return when it
            // finishes.
            animation.animationParts = new[] { Resources.Load<Sprite>(sprite) };
            animation.animTime = 0.1f;
            animation.returnOnFinish = false;
            // A fresh event drops any listeners the component already had.
            animation.onAnimationDone = new UnityEngine.Events.UnityEvent();
            return animation;
        }

        static GameObject Node(string name, Vector3 position, params Type[] components)
        {
            // Hidden receives no parent here, and the object is then placed in world space.
            var go = Hidden(name, null, components);
            go.transform.position = position;
            return go;
        }
    }
}
