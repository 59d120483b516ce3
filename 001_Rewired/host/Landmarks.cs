// Builds what the island scene holds for the landmarks: the note sheet, its player and note buttons,
// the water gauge, the ship purchase panels, the ship store and upgrade screen, and the scene parts of the carrot, fish, garden, hands,
// statues, shipwreck and Ora's workshop.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Program;

public static partial class IslandScene
{
    // One colour per note of the note minigame.
    static readonly Color[] NoteColors = { Color.red, Color.green, Color.blue, Color.yellow };

    /// <summary>
    /// Sets the sheet sprites on UILookup, then builds the note sheet, the note buttons, the spell
    /// player, the water gauge, the ship windows and the ship store and upgrade parts. It stores
    /// them on the scene and canvas.
    /// </summary>
    static void Landmarks(LocalMapScene scene, Transform ui)
    {
        // Every public field of UILookup whose name starts with "sheet" gets a 160x120 sprite, set
        // on UILookup.instance, which must already exist at this point.
        foreach (var field in typeof(UILookup).GetFields())
            if (field.Name.StartsWith("sheet"))
                field.SetValue(UILookup.instance, Sprite(160, 120));
        var sheet = scene.sheet = Fill(Inactive<SoundSheet>("Sheet", ui, typeof(Image)));
        // There is one outline and one note sprite per entry in NoteColors, four of each, plus two
        // glyph variants.
        sheet.noteOutlines = Array.ConvertAll(NoteColors, c => Sprite(8, 12));
        sheet.noteVariations = Array.ConvertAll(NoteColors, c => Sprite(6, 10));
        sheet.encryptionVariations = new[] { Sprite(8, 12), Sprite(8, 12) };
        sheet.noteImagePrefab = EngineHost.NewPrefab("SheetNote", typeof(RectTransform), typeof(Image));
        Node("Inner", sheet.noteImagePrefab.transform, typeof(Image));
        sheet.encryptedImagePrefab = EngineHost.NewPrefab("SheetGlyph", typeof(RectTransform), typeof(Image));
        sheet.noteCursor = Node("Cursor", sheet.transform);
        sheet.fakeMenu = Rows(Node("SheetMenu", sheet.transform), null);
        Fill(Node("Result", sheet.transform, typeof(MusicResultDisplay)).GetComponent<MusicResultDisplay>());

        var notes = Inactive<CarrotMinigameMenu>("NoteButtons", ui, typeof(Image));
        notes.choiceMenu = Rows(Node("Notes", notes.transform), null);
        // The buttons and note images are sized by NoteColors, so adding a colour adds a note
        // button.
        notes.buttons = new Button[NoteColors.Length];
        notes.noteSprites = new Image[NoteColors.Length];
        for (int i = 0; i < NoteColors.Length; i++)
        {
            // note copies i so each lambda keeps its own index. In C# a for loop shares i across
            // iterations, so capturing i directly would hand every button the final value, 4.
            int note = i;
            notes.buttons[i] = AddButton(notes.choiceMenu, 0, notes.choiceMenu.transform, () => notes.ButtonPress(note));
            // The button's image is an Image added to its own object, and a child Image shows the
            // note.
            notes.buttons[i].image = notes.buttons[i].gameObject.AddComponent<Image>();
            notes.noteSprites[i] = Node("Note", notes.buttons[i].transform, typeof(Image)).GetComponent<Image>();
        }
        notes.gameObject.SetActive(true);
        // Dress is given no icon, so any BuildingInteractionIcon field stays null. The sheet built
        // above is then set on the spell player before it is switched on.
        var spell = scene.spellPlayMenu = Dress(Inactive<SpellPlaying>("SpellPlaying", ui), null);
        spell.sheet = sheet;
        spell.gameObject.SetActive(true);

        Fill(Node("WaterGauge", ui, typeof(WaterDisplayUI)).GetComponent<WaterDisplayUI>());
        var bought = Fill(Inactive<ShipPurchasedMenu>("ShipPurchased", ui, typeof(Image)));
        bought.menu = Rows(bought.menuContainer.gameObject, null, bought.SellOldShip, bought.CaravanNewShip, bought.CaravanOldShip);
        var purchase = Node("ShipPurchase", ui).AddComponent<ShipPurchaseMenu>();
        // ui is the canvas's transform, so this finds the canvas itself.
        purchase.canvas = ui.GetComponent<Canvas>();
        // A panel manager with no parent lists both ship windows.
        Node("Panels", null).AddComponent<SingletonPanelManager>().singletonPanelList = new SingletonPanel[] { purchase, bought };

        // The ship store: a stats card per ship on sale and a close button; the upgrade screen: a
        // button per module (each with its icon) and the ship's slots with their wear bars.
        UILookup.instance.moduleSprites = ((ShipData.SHIP_ADDON[])Enum.GetValues(typeof(ShipData.SHIP_ADDON))).Where(a => a != ShipData.SHIP_ADDON.NONE)
            .Select(a => new UILookup.ShipModuleSprite { addon = a, sprite = Sprite(16, 16) }).ToArray();
        scene.shipStoreMenu = Shop("ShipStore", ui);
        scene.shipOfferPrefab = Prefab<ShipStatsDisplay>("ShipOffer", typeof(Image), typeof(Button), typeof(MultirowMenuButton)).gameObject;
        scene.shipStoreCloseButton = Node("Close", scene.shipStoreMenu.transform, typeof(Image), typeof(Button), typeof(MultirowMenuButton)).GetComponent<Button>();
        scene.shipUpgradeMenu = Shop("ShipUpgrade", ui);
        // The slots hang off the upgrade overlay, which is the parent of the menu Shop returned,
        // so they sit beside that menu.
        scene.shipSlotContainer = Node("Slots", scene.shipUpgradeMenu.transform.parent).transform;
        scene.upgradePartPrefab = Prefab<UpgradePartButton>("UpgradePart", typeof(Image), typeof(Button), typeof(MultirowMenuButton)).gameObject;
        // The slot prefab has a fill image inside a bar, which its ExistingPartButton uses as
        // barFill.
        var slot = EngineHost.NewPrefab("ShipSlot", typeof(RectTransform)).AddComponent<ExistingPartButton>();
        slot.barFill = Node("Fill", Node("Bar", slot.transform).transform, typeof(Image)).GetComponent<Image>();
        scene.existingPartPrefab = Fill(slot).gameObject;
    }

    // A window sliding in over a switched-off overlay: the menu its entries go into.
    static GamepadMultiRowMenu Shop(string name, Transform ui)
    {
        // The overlay is switched off at once, so the menu under it stays hidden until the overlay
        // is switched on. Callers receive the menu and reach the overlay through its parent.
        var overlay = Node(name, ui, typeof(Image));
        overlay.SetActive(false);
        return Rows(Node("Menu", overlay.transform), null);
    }

    // The landmark's scene component on its building, joined to the building's icon.
    static void Landmark(GameObject building, string type)
    {
        // Finds the icon that Building added, including when that icon is switched off.
        var icon = building.GetComponentInChildren<BuildingInteractionIcon>(true);
        if (type == "ixnenex_carrot")
        {
            var carrot = Dress(building.AddComponent<SingingCarrot>(), icon);
            // These listeners attach to the animations that Dress just created for the component's
            // null BasicAnimation fields.
            EngineHost.AddPersistentListener(carrot.appearAnimation.onAnimationDone, carrot.CarrotAppeared);
            EngineHost.AddPersistentListener(carrot.miniCarrotsAppear.onAnimationDone, carrot.LoopMiniCarrots);
        }
        else if (type == "ixnenex_hugefish")
            Dress(building.AddComponent<FishGod>(), icon);
        else if (type == "ixnenex_hands")
        {
            var arms = Dress(building.AddComponent<GiantArms>(), icon);
            EngineHost.AddPersistentListener(arms.buildingAnimation.onAnimationDone, arms.OnBuildingAnimationDone);
        }
        else if (type.StartsWith("ixnenex_griette_"))
        {
            var statue = Dress(building.AddComponent<GrietteStatue>(), icon);
            // The suffix after the 16-character prefix "ixnenex_griette_" picks the flag: explorer
            // gives G1, merchant G2, builder G3 and musician G4. Any other suffix gives -1 + 1,
            // which is G0.
            statue.RESTORATION_FLAG_CHECK = "G" + (Array.IndexOf(new[] { "explorer", "merchant", "builder", "musician" }, type.Substring(16)) + 1);
            EngineHost.AddPersistentListener(statue.restorationAnimation.onAnimationDone, statue.OnBuildingAnimationDone);
        }
        else if (type == "ixnenex_botanical")
        {
            var garden = building.AddComponent<BotanicalDisplay>();
            // Three level animations and two highlighters are set before Dress runs.
            garden.levelAnimations = new[] { Animation("Ruins", building.transform), Animation("Rebuilt", building.transform), Animation("Replanted", building.transform) };
            garden.highlighterAnimations = new[] { Animation("Highlight1", building.transform), Animation("Highlight2", building.transform) };
            garden.trees = new BotanicalTree[3];
            for (int i = 0; i < 3; i++)
            {
                garden.trees[i] = Dress(Node("Tree", building.transform, typeof(SpriteRenderer)).AddComponent<BotanicalTree>(), icon);
                // Each tree is dressed with the building's icon, and its reveal animation switches
                // off the tree's object at its end.
                garden.trees[i].revealAnimation.disableGameObjectOnFinish = true;
            }
            // The garden is dressed after its arrays and trees are set. Its final text then gets a
            // TextMeshPro on its own object, set as messageOnSprite.
            Dress(garden, icon).finalText.messageOnSprite = garden.finalText.gameObject.AddComponent<TextMeshPro>();
        }
        else if (type == "ixnenex_shipwreck")
        {
            var wreck = Dress(building.AddComponent<ShipwreckChicken>(), icon);
            // There are four chicken variants, each a separate 8x8 prefab dressed with the same
            // icon.
            wreck.chickenPrefabVariants = new GameObject[4];
            for (int i = 0; i < 4; i++)
                wreck.chickenPrefabVariants[i] = Dress(Art(EngineHost.NewPrefab("Chicken" + i), 8, 8).AddComponent<ChickenCharacter>(), icon).gameObject;
        }
        else if (type == "ixnenex_ora_workshop")
            Dress(building.AddComponent<OraWorkshop>(), icon);
        else if (type == "ixnenex_wisemen")
            building.AddComponent<WisemenTurtleDisplay>();
    }

    // Fills c's empty scene fields: the building's icon and own sprite, child objects and prefabs,
    // animations, blank art, the sounds of the same name and the note colours.
    static T Dress<T>(T c, BuildingInteractionIcon icon) where T : Component
    {
        // GetFields() lists the public fields, both static and instance.
        foreach (var field in c.GetType().GetFields())
        {
            Type type = field.FieldType;
            object value = null;
            // Any value that is not null is kept. That covers reference fields already set and
            // every value-type field, since a boxed value type is never null.
            if (field.GetValue(c) != null)
                continue;
            // Branch order matters. Type checks run first, but the names notePrefab and
            // rewardPrefab are tested before the general GameObject case, so those two names win
            // over it.
            if (type == typeof(BuildingInteractionIcon))
                value = icon;
            else if (type == typeof(BasicAnimation))
                value = Animation(field.Name, c.transform);
            else if (type == typeof(SpriteRenderer))
                value = field.Name == "sr" || field.Name == "mainSr" ? c.GetComponent<SpriteRenderer>() : Art(Node(field.Name, c.transform), 16, 16).GetComponent<SpriteRenderer>();
            else if (type == typeof(GraduallyFillingText))
                value = Node(field.Name, c.transform).AddComponent<GraduallyFillingText>();
            else if (field.Name == "notePrefab")
                value = Dress(Art(EngineHost.NewPrefab("FlyingNote"), 8, 8).AddComponent<FlyingNote>(), icon).gameObject;
            else if (field.Name == "rewardPrefab")
                value = Art(Prefab<FeedingApple>("Reward").gameObject, 8, 8);
            else if (type == typeof(GameObject))
                value = field.Name.EndsWith("Prefab") ? Art(EngineHost.NewPrefab(field.Name), 8, 8) : Node(field.Name, c.transform);
            else if (type == typeof(Sprite))
                value = Sprite(16, 16);
            else if (type == typeof(Sprite[]))
                value = Array.ConvertAll(NoteColors, color => Sprite(8, 8));
            else if (type == typeof(AudioClip))
                value = Resources.Load<AudioClip>("sounds/" + field.Name);
            else if (type == typeof(AudioClip[]))
                value = Array.ConvertAll(NoteColors, color => Resources.Load<AudioClip>("sounds/" + field.Name));
            else if (type == typeof(Color[]))
                value = NoteColors;
            // Fields of any other type are written as null, which leaves them unchanged because
            // they were already null.
            field.SetValue(c, value);
        }
        return c;
    }

    // A switched-off animation of four frames; idle ones loop, the others stop and call back at
    // their end.
    public static BasicAnimation Animation(string name, Transform parent)
    {
        var animation = Art(Node(name, parent), 16, 16).AddComponent<BasicAnimation>();
        animation.enabled = false;
        animation.animTime = 0.1f;
        // Names containing "dle" (such as Idle or idleAnimation) or "Loop" make the animation
        // loop. Names like Highlight1 or appearAnimation play once.
        animation.loop = name.Contains("dle") || name.Contains("Loop");
        animation.returnOnFinish = false;
        animation.disableComponentOnFinish = true;
        // Each animation gets a new event, so callers can attach end listeners to it.
        animation.onAnimationDone = new UnityEngine.Events.UnityEvent();
        animation.animationParts = new[] { Sprite(16, 16), Sprite(16, 16), Sprite(16, 16), Sprite(16, 16) };
        return animation;
    }
}
