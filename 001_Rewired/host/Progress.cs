// Builds what the game scenes hold for the player's progress: the game-state events with the victory,
// defeat and campaign ending screens, and the captain's info and skill windows.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Progress
{
    /// <summary>
    /// Each id names a skill button and becomes its skill_id, and the buttons are created in this
    /// order.
    /// </summary>
    static readonly string[] Skills = { "travel_time", "fuel_efficiency", "tax_optimization", "plentiful", "market_percentage", "market_bargaining",
        "recruiter", "economical", "island_expansion", "upgrade_efficiency", "gatherer", "tool_durability", "farmer", "glassmaker", "blacksmith",
        "baker", "mine_supervisor", "banking" };

    /// <summary>
    /// Each call adds a child named name under parent and returns its TextMeshProUGUI.
    /// </summary>
    static TextMeshProUGUI Text(string name, Transform parent)
    {
        return Program.Node(name, parent, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// The captain's info window, opened by the bottom bar's perks button, and its skill tree with a
    /// button per skill.
    /// </summary>
    public static CharacterSkillWindow Captain(Transform ui, Button perksButton)
    {
        // The window is kept inactive while it is built, so CharacterSkillWindow sees its menu and
        // texts only once it is first activated.
        var skills = Program.Node("SkillWindow", ui, typeof(Image));
        skills.SetActive(false);
        var tree = skills.AddComponent<CharacterSkillWindow>();
        // Close is the only button passed to Rows, and AddButton places it at row index
        // rows.rows.Length.
        tree.characterMenu = Program.Rows(Program.Node("Skills", skills.transform), null, tree.Close);
        Program.Closer(tree, tree.Close);
        foreach (string id in Skills)
        {
            // Each skill is a menu button of its own, named by its id and holding a Level text
            // that shows its level.
            var button = Program.Node(id, tree.characterMenu.transform, typeof(Button), typeof(MultirowMenuButton));
            var skill = button.AddComponent<SkillUpgradeButton>();
            skill.skill_id = id;
            skill.levelIndicator = Text("Level", button.transform);
            // A click calls the button's own OnPress, which gets the skill from the skill_id set
            // above.
            EngineHost.AddPersistentListener(button.GetComponent<Button>().onClick, skill.OnPress);
            // All 18 skill buttons go into row 1, in the order of Skills.
            tree.characterMenu.Add(button.GetComponent<Button>(), 1);
        }
        tree.spareKnwoledgePoints = Text("SparePoints", skills.transform);
        tree.levelProgress = Program.Node("LevelProgress", skills.transform, typeof(Image)).GetComponent<Image>();

        // The info window is built inactive in the same way, and it opens the skill window through
        // the reference set below.
        var info = Program.Node("CharacterInfo", ui, typeof(Image));
        info.SetActive(false);
        var menu = info.AddComponent<CharacterInfoMenu>();
        Program.Closer(menu, menu.Close);
        menu.characterSkillWindow = tree;
        // The info menu's buttons are ShowSkillWindow, then Close.
        menu.characterMenu = Program.Rows(Program.Node("Character", info.transform), null, menu.ShowSkillWindow, menu.Close);
        menu.expTextExplanation = Text("Exp", info.transform);
        menu.levelIndicatorText = Text("Level", info.transform);
        // The perks button has no other listener here, so pressing it only opens the info window.
        EngineHost.AddPersistentListener(perksButton.onClick, menu.Show);
        // The badge of unspent skill points on the perks button.
        Program.Fill(Program.Node("SkillPoints", perksButton.transform, typeof(UnspentSkillpointDisplay)).GetComponent<UnspentSkillpointDisplay>());
        return tree;
    }

    /// <summary>
    /// The GameEvents object stays inactive until all three end screens are assigned to it, and
    /// then it is switched on.
    /// </summary>
    public static MajorGameEvents Goals(Canvas canvas)
    {
        var ui = canvas.transform;
        Program.Node("ResourceHolder", ui);
        var events = Program.Node("GameEvents", ui);
        events.SetActive(false);
        var major = events.AddComponent<MajorGameEvents>();

        var victory = Program.Node("VictoryMenu", ui, typeof(Image));
        victory.SetActive(false);
        var fireworks = victory.AddComponent<VictoryMenu>();
        fireworks.canvas = canvas;
        fireworks.fireworkPrefabs = new[] { EngineHost.NewPrefab("Firework", typeof(RectTransform), typeof(Image)) };
        // The victory menu sits on the screen itself, and its one button, BackToMenu, goes under
        // Container.
        major.victoryMenu = Program.Rows(victory, Program.Node("Container", victory.transform).transform, fireworks.BackToMenu);

        var defeat = Program.Node("DefeatMenu", ui, typeof(Image));
        defeat.SetActive(false);
        // The same DefeatMenu is both MajorGameEvents' defeat screen and the target of the defeat
        // button.
        var defeatMenu = major.defeatMenu = defeat.AddComponent<DefeatMenu>();
        defeatMenu.canvas = canvas;
        defeatMenu.defeatMenuContainer = Program.Node("Container", defeat.transform);
        // Here the menu and its BackToMenu button both sit on the container, since buttons is
        // null.
        defeatMenu.defeatMenu = Program.Rows(defeatMenu.defeatMenuContainer, null, defeatMenu.BackToMenu);
        defeatMenu.defeatMessage = Program.Node("Message", defeat.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();

        var ending = Program.Node("CampaignVictoryMenu", ui, typeof(Image));
        ending.SetActive(false);
        var slides = major.campaignVictoryMenu = ending.AddComponent<CampaignVictoryMenu>();
        slides.menu = Program.Rows(Program.Node("Container", ending.transform), null);
        slides.targetImage = Program.Node("Picture", slides.menu.transform, typeof(Image)).GetComponent<Image>();
        // The quote text fills in gradually, and its message points to the TextMeshProUGUI on the
        // same object.
        slides.fillText = Program.Node("Quote", slides.menu.transform, typeof(TextMeshProUGUI), typeof(GraduallyFillingText)).GetComponent<GraduallyFillingText>();
        slides.fillText.message = slides.fillText.GetComponent<TextMeshProUGUI>();
        // Resources.Load returns null for a path that is not in Resources, so a missing picture or
        // clip leaves a null entry.
        slides.endingSprites = new[] { Resources.Load<Sprite>("ending/ending_0"), Resources.Load<Sprite>("ending/ending_1") };
        slides.endingTextQuotes = new[] { "ending_quote_0", "ending_quote_1", "ending_quote_2" };
        slides.endingMusic = Resources.Load<AudioClip>("sounds/ending");
        // Activating the object last lets MajorGameEvents start with its victory, defeat and
        // campaign menus already set.
        events.SetActive(true);
        return major;
    }
}
