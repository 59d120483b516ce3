// The story part of the game scene: the quests, Luna on the shore, the dialog window, the quest
// journal with its side list, the tutorial banner and the end of the demo.
using NorviVan.LevelScripts;
using NorviVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace NorviVan.Host
{
    public static class Story
    {
        /// <summary>
        /// Luna's greeting when first talked to (her rod and its banner), her fish quest (bring her
        /// two fish, get 20 coins and the resources banner), then her harbour quest (bring her
        /// wood), whose end offers the end of the demo. Each root step has the text keys the journal
        /// and the side list read.
        /// </summary>
        public const string Quests = "<QuestList xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'><quests>"
            + "<Quest id='Greeting' defaultState='Unlocked'><character>Luna</character><steps><shortDescription>quest.greeting</shortDescription><longDescription>quest.greeting.long</longDescription><ChildSteps>"
            + "<QuestStep xsi:type='UpgradeSetStep' upgrade='fishing_enabled'/><QuestStep xsi:type='TutorialStep' kind='FishingRod'/>"
            + "</ChildSteps></steps></Quest>"
            + "<Quest id='Fish' defaultState='Started'><character>Luna</character><steps><shortDescription>quest.fish</shortDescription><longDescription>quest.fish.long</longDescription><ChildSteps>"
            + "<QuestStep xsi:type='ItemQuestStep' stepId='fish' itemType='Fish' receiver='Luna' count='2'/>"
            + "<QuestStep xsi:type='GiveMoneyStep' amount='20'/><QuestStep xsi:type='TutorialStep' kind='Resources'/>"
            + "</ChildSteps></steps></Quest>"
            + "<Quest id='Harbour' defaultState='Unlocked'><character>Luna</character><steps><shortDescription>quest.harbour</shortDescription><longDescription>quest.harbour.long</longDescription><ChildSteps>"
            + "<QuestStep xsi:type='ItemQuestStep' stepId='wood' itemId='wood' receiver='Luna'/>"
            + "</ChildSteps></steps></Quest></quests></QuestList>";

        /// <summary>
        /// Fills the level whose UI root (holding UIFlyingEffects) and engine (with the quest runner) are
        /// still inactive, and puts Luna on the shore at x -40.
        /// </summary>
        public static QuestCharacter Build(Transform ui, SceneControls controls, string quests)
        {
            var runner = controls.GetComponent<QuestRunner>();
            runner.questData = new TextAsset(quests);
            var effects = ui.GetComponent<UIFlyingEffects>();
            runner.characterDescriptions = effects.characters = ScriptableObject.CreateInstance<CharacterDescriptions>();
            effects.characters.items = new[] { new CharacterDescription { id = "Luna", portrait = Harbour.Sprite(32, 32),
                talkSounds = new[] { Resources.Load<AudioClip>("sound/talk_Luna") } } };
            effects.messageWindow = Dialog(ui, effects.characters);
            effects.itemGainedWindow = Banner(ui);
            controls.questMenu = Journal(ui);
            var luna = Menus.Hidden("Luna", null, typeof(BoxCollider2D), typeof(Interactable), typeof(QuestCharacter), typeof(Luna));
            luna.transform.position = new Vector3(-40, 10);
            luna.GetComponent<BoxCollider2D>().size = new Vector2(20, 20);
            luna.GetComponent<BoxCollider2D>().isTrigger = true;
            luna.GetComponent<Interactable>().mask = 1;
            luna.GetComponent<Interactable>().message = "interaction.talk";
            luna.GetComponent<QuestCharacter>().character = "Luna";
            luna.SetActive(true);
            return luna.GetComponent<QuestCharacter>();
        }

        /// <summary>
        /// The dialog window: typed message, portrait and a list of answers, each passing its
        /// submit and cancel on to the box, which alone decides when it closes.
        /// </summary>
        static DialogRunner Dialog(Transform ui, CharacterDescriptions characters)
        {
            var menu = Menus.Menu("Dialog", ui, typeof(DialogBox), typeof(DialogRunner));
            menu.closeOnCancel = false;
            var box = menu.GetComponent<DialogBox>();
            box.message = Menus.Part("Message", menu.window.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            box.portrait = Menus.Part("Portrait", menu.window.transform, typeof(Image)).GetComponent<Image>();
            box.responseList = Menus.Part("Answers", menu.window.transform, typeof(SelectedChildTracker), typeof(DataItemContainer)).GetComponent<DataItemContainer>();
            var row = EngineHost.NewPrefab("Answer", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(Selectable), typeof(SelectionReporter), typeof(AcceptHandler), typeof(CancelHandler), typeof(DialogResponseItem));
            row.GetComponent<DialogResponseItem>().text = row.GetComponent<TextMeshProUGUI>();
            row.GetComponent<AcceptHandler>().onSubmit = new UnityEvent();
            row.GetComponent<CancelHandler>().onCancel = new UnityEvent();
            box.responseList.itemPrefab = row;
            menu.GetComponent<DialogRunner>().characters = characters;
            return menu.GetComponent<DialogRunner>();
        }

        /// <summary>
        /// The banner of a newly gained kind of thing; it stays active and closes on cancel.
        /// </summary>
        static ItemGainedBanner Banner(Transform ui)
        {
            var banner = Menus.Part("Banner", ui, typeof(Image), typeof(SimpleMenu), typeof(ItemGainedBanner)).GetComponent<ItemGainedBanner>();
            banner.GetComponent<SimpleMenu>().externalVisibilityControl = true;
            banner.GetComponent<SimpleMenu>().firstSelected = banner.gameObject;
            banner.itemImage = Menus.Part("Image", banner.transform, typeof(Image)).GetComponent<Image>();
            banner.customContent = (RectTransform)Menus.Part("Custom", banner.transform).transform;
            banner.spinningEffect = Menus.Part("Spin", banner.transform, typeof(Image), typeof(BasicAnimation)).GetComponent<BasicAnimation>();
            banner.spinningEffect.animationParts = new[] { Resources.Load<Sprite>("ui/spin") };
            banner.text = Menus.Part("Text", banner.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            banner.displayConfig = new[] { new ItemGainedBanner.DisplayConfig { kind = ItemGainedBanner.Kind.Resources, message = "banner.resources" },
                new ItemGainedBanner.DisplayConfig { kind = ItemGainedBanner.Kind.FishingRod, message = "banner.fishing_rod" } };
            return banner;
        }

        /// <summary>
        /// The quest journal (a page per character) and the side list of active steps beside it.
        /// </summary>
        static QuestWindow Journal(Transform ui)
        {
            var menu = Menus.Menu("QuestWindow", ui, typeof(QuestWindow));
            var window = menu.GetComponent<QuestWindow>();
            window.portrait = Menus.Part("Portrait", menu.window.transform, typeof(Image)).GetComponent<Image>();
            window.name = Menus.Part("Name", menu.window.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            var row = (window.itemList = Rows<QuestListItem>(menu.window.transform)).itemPrefab.GetComponent<QuestListItem>();
            row.text = row.GetComponent<TextMeshProUGUI>();
            row.progress = Menus.Part("Progress", row.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            row.check = Menus.Part("Check", row.transform, typeof(Image)).GetComponent<Image>();
            var small = Menus.Part("QuestList", ui, typeof(CanvasGroup), typeof(SmallQuestList)).GetComponent<SmallQuestList>();
            var compact = (small.itemList = Rows<CompactQuestListItem>(small.transform)).itemPrefab.GetComponent<CompactQuestListItem>();
            compact.text = compact.GetComponent<TextMeshProUGUI>();
            compact.progress = Menus.Part("Progress", compact.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            small.button = Menus.Part("Button", small.transform, typeof(Image)).GetComponent<Image>();
            small.bigWindow = window;
            window.smallView = small;
            return window;
        }

        static DataItemContainer Rows<T>(Transform parent) where T : Component
        {
            var list = Menus.Part("Rows", parent, typeof(DataItemContainer)).GetComponent<DataItemContainer>();
            list.itemPrefab = EngineHost.NewPrefab("Row", typeof(RectTransform), typeof(LayoutGroup), typeof(TextMeshProUGUI), typeof(T));
            return list;
        }

        /// <summary>
        /// The end of the demo, offered when step of quest finishes: the question, and the end
        /// screen with its cursor and "main menu" and "wish list" buttons.
        /// </summary>
        public static EndOfDemo End(Transform ui, string quest, string step)
        {
            var demo = Menus.Part("EndOfDemo", ui, typeof(EndOfDemo)).GetComponent<EndOfDemo>();
            demo.quest = quest;
            demo.step = step;
            demo.confirmWindow = Menus.Message("ConfirmEnd", ui, typeof(ConfirmWindow)).GetComponent<ConfirmWindow>();
            demo.confirmWindow.label = demo.confirmWindow.GetComponentInChildren<TextMeshProUGUI>(true);
            demo.endScreen = Menus.Menu("EndScreen", ui);
            demo.background = demo.endScreen.overlay.GetComponent<Image>();
            demo.content = demo.endScreen.window;
            demo.fishCursor = Menus.Cursor(demo.content.transform);
            EngineHost.AddPersistentListener(demo.endScreen.OnOpen, demo.AnimateEndScreen);
            demo.endScreen.firstSelected = Menus.Click(Menus.Part("MainMenu", demo.content.transform, typeof(Button)), demo.ToMainMenu);
            Menus.Click(Menus.Part("WishList", demo.content.transform, typeof(Button)), demo.WishList);
            return demo;
        }
    }
}
