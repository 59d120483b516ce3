/*
 * Tests the debug console in the scene built by GameLevel.Build: F11 toggles it and takes input
 * from the walking player, and its commands change money, items, upgrades and quests. Console
 * builds the scene and returns the console object, and Run submits one input line and returns only
 * what that line printed. A line can hold several commands separated by semicolons, with a space
 * allowed after a semicolon. Each command is run in turn, a wrong one prints its own error line,
 * and the commands after it still run.
 */
using NorviVan;
using NorviVan.Host;
using NorviVan.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// The debug console of the game scene the host builds, with the level's item "wood" and upgrade
/// "building_enabled".
/// </summary>
public class DebugConsoleTests
{
    static DebugConsoleUI Console()
    {
        TestScene.Begin();
        GameLevel.Build();
        EngineHost.RunFrames(2);
        return Object.FindObjectOfType<DebugConsoleUI>();
    }

    static string Run(DebugConsoleUI console, string line)
    {
        // Clearing the output first makes the return value hold only the output of this line.
        console.text.text = "";
        console.input.text = line;
        console.Submit();
        return console.text.text;
    }

    [Fact]
    public void F11OpensTheConsoleOverThePlayerAndItsCommandsChangeTheGame()
    {
        var console = Console();
        var walking = SceneControls.current.playerOnTheGround.GetComponent<GroundPlayerInput>();
        long money = Profile.GetSession().money;
        var heard = new MoneyChangeEvent();
        // The listener keeps the last MoneyChangeEvent; it starts as a new event so a missing
        // event fails on the value, not on null.
        ObserverEngine.instance.AddListener<MoneyChangeEvent>((o, e) => heard = e);

        EngineHost.PressKey(KeyCode.F11);
        EngineHost.RunFrame();
        Assert.True(console.uiRoot.gameObject.activeSelf);
        Assert.Same(console.input.gameObject, EventSystem.current.currentSelectedGameObject);
        Assert.False(walking.enabled);

        // The spaces around the third command check that the separator tolerates them.
        var output = Run(console, "gold 50;give_item wood 2; upgrade building_enabled 1;get_upgrade building_enabled;echo hello");
        Assert.Equal(money + 50, Profile.GetSession().money);
        Assert.Equal(money + 50, heard.newValue);
        Assert.Equal(2, SceneControls.current.boat.Items.AmountAvailable("wood"));
        Assert.True(Profile.GetSession().upgrades.HasUpgrade(UPGRADE_IDS.BUILDING_ENABLED));
        // Only get_upgrade and echo write output; gold, give_item and upgrade succeed silently.
        Assert.Equal("Upgrad building_enabled currently 1\necho hello\n", output);
        Assert.Equal("", console.input.text);

        EngineHost.RunFrame();
        EngineHost.PressKey(KeyCode.F11);
        EngineHost.RunFrame();
        Assert.False(console.uiRoot.gameObject.activeSelf);
        Assert.True(walking.enabled);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void ConsoleAnswersWrongCommandsAndFillsTheHoldOnlyToItsCapacity()
    {
        var console = Console();
        // Five bad commands in one line give five error lines in order, one of them a format error
        // for an upgrade without a level.
        Assert.Equal("Upgrade sail not recognized\nArg format 'upgrade id N'\nItem 'rope' not recognized\n"
            + "Quest 'q1' not found\nCommand 'fly' not recognized.\n",
            Run(console, "upgrade sail 1;upgrade sail;give_item rope;set_quest q1 s1;fly"));

        long money = Profile.GetSession().money;
        // gold without an amount adds 1234.
        Run(console, "gold");
        Assert.Equal(money + 1234, Profile.GetSession().money);
        Run(console, "give_item wood 25");
        // Asking for 25 wood puts only 20 in the hold, its capacity.
        Assert.Equal(20, SceneControls.current.boat.Items.AmountAvailable("wood"));

        // Output is seeded with text so the check shows that clear empties earlier output, not
        // just nothing new.
        console.text.text = "log";
        console.input.text = "clear";
        console.Submit();
        Assert.Equal("", console.text.text);
    }
}
