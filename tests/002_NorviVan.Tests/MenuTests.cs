/*
 * Tests the main menu scene the host builds, the menu stack and the game's pause menu, all through
 * EngineHost frames and the profile saved on disk. Menu launches the host, prepares a profile,
 * optionally changes it and saves it, then opens the MainMenu scene; Used marks a save slot as
 * played. Top reads whichever menu has input focus, and most checks compare it with the expected
 * menu. Quit sets a static isQuitting flag on each singleton, so the tests that quit clear it
 * again in a finally block through Relaunch. Saving is checked by reading the profile file back
 * with TestScene.LoadProfile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using NorviVan;
using NorviVan.Host;
using NorviVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The main menu scene the host builds (start/continue, load, options, quit, first-launch prompts),
/// the menu stack, and the pause menu of the game scene.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// The main menu open, over a profile that was saved after setup (a new one without setup).
    /// </summary>
    static MainMenu Menu(Action<ProfileData> setup = null, bool firstLaunch = false)
    {
        TestScene.Launch();
        // With setup, the changed data is saved and loaded again, so the menu reads what came back
        // from the file rather than the object in memory.
        var profile = TestScene.LoadProfile(true);
        if (setup != null)
        {
            setup(profile.data);
            profile.Save(true);
            profile = TestScene.LoadProfile();
        }
        // justLaunched decides whether the first-launch prompts show when the menu opens.
        profile.justLaunched = firstLaunch;
        SceneManager.LoadScene("MainMenu");
        EngineHost.RunFrames(2);
        return UnityEngine.Object.FindObjectOfType<MainMenu>();
    }

    /// <summary>
    /// It sets only the fields the menus read: used, which level, and money; slot indexes the
    /// profile's sessions.
    /// </summary>
    internal static void Used(ProfileData data, int slot, long money)
    {
        data.sessions[slot].empty = false;
        data.sessions[slot].levelScene = GameLevel.Name;
        data.sessions[slot].money = money;
    }

    /// <summary>
    /// The as cast gives null when the focused menu isn't an IMenu, so a wrong menu fails the Same
    /// checks instead of throwing.
    /// </summary>
    static IMenu Top => NorviVan.InputFocusManager.currentManager.getCurrentMenu() as IMenu;
    /// <summary>
    /// In these tests the label holds the localisation key, such as main_menu.start or
    /// main_menu.continue.
    /// </summary>
    static string Label(MainMenu main) => main.startContinueButton.GetComponentInChildren<TMP_Text>().text;
    static bool InGame() => SceneManager.GetActiveScene().name == GameLevel.Name;

    /// <summary>
    /// Quitting marks the singletons as shutting down for the rest of the process; the next test is a new launch.
    /// </summary>
    static void Relaunch()
    {
        // Every type in the assembly that holds SceneSwitcher is scanned, but only direct
        // subclasses of SingletonTemplate<> match. Each closed generic type has its own static
        // isQuitting, so the field is reset once per type.
        foreach (var type in typeof(SceneSwitcher).Assembly.GetTypes())
            if (type.BaseType != null && type.BaseType.IsGenericType && type.BaseType.GetGenericTypeDefinition() == typeof(SingletonTemplate<>))
                type.BaseType.GetField("isQuitting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    }

    [Fact]
    public void FirstLaunchAsksControlModeThenShowsDemoThenStartsANewGameInTheFirstSlot()
    {
        var main = Menu(firstLaunch: true);
        var modes = main.controlSelectionMenu.GetComponent<ControlModeSelection>();
        Assert.Same(main.controlSelectionMenu, Top);
        // The keyboard mode is preselected; the test moves the selection to mouse-only before
        // submitting.
        Assert.Same(modes.keyboardMode.gameObject, EventSystem.current.currentSelectedGameObject);
        EventSystem.current.SetSelectedGameObject(modes.mouseMode.gameObject);
        TestScene.Submit();
        Assert.Equal(Settings.InputMode.MouseOnly, Profile.GetData().settings.PrefferedInputMode);
        Assert.Same(main.demoMessageMenu, Top);
        EngineHost.RunFrame();
        TestScene.Submit();
        // Closing the demo message ends the first-launch state.
        Assert.False(Profile.getInstance().justLaunched);
        Assert.Same(main.startContinueButton, EventSystem.current.currentSelectedGameObject);
        Assert.Equal("main_menu.start", Label(main));
        // With no used slot, the load button stays hidden and the label offers a new start.
        Assert.False(main.loadButton.activeSelf);

        TestScene.Submit();
        // Menu input is turned off while the cursor's confirm animation plays, so a second submit
        // can't start twice.
        Assert.False(main.GetComponent<SimpleMenu>().InputEnabled);
        Assert.True(main.fishCursor.confirmAnimation.gameObject.activeSelf);
        // The game starts once the cursor's confirm animation has played.
        EngineHost.RunFrames(10);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.True(EngineHost.RunUntil(InGame, 30));
        var data = Profile.GetData();
        // A new game goes into slot 0 and becomes the last active session.
        Assert.Equal(0, data.lastActiveSession);
        Assert.Same(data.sessions[0], Profile.GetSession());
        Assert.Equal(GameLevel.Name, Profile.GetSession().levelScene);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void ReturningPlayerGetsOnlyTheDemoMessageAndContinuesTheLastSlot()
    {
        // Slots 0 and 2 are used, 2 played last; with justLaunched set, only the demo message
        // shows.
        var main = Menu(data => { Used(data, 0, 10); Used(data, 2, 50); data.lastActiveSession = 2; }, true);
        Assert.Same(main.demoMessageMenu, Top);
        main.demoMessageMenu.Close();
        Assert.Same(main.GetComponent<SimpleMenu>(), Top);
        Assert.Equal("main_menu.continue", Label(main));
        Assert.True(main.loadButton.activeSelf);
        // Continue loads the last active slot, 2, whose money is 50.
        main.StartOrContinue();
        Assert.True(EngineHost.RunUntil(InGame, 60));
        Assert.Same(Profile.GetData().sessions[2], Profile.GetSession());
        Assert.Equal(50, Profile.GetSession().money);
    }

    [Fact]
    public void LoadMenuListsTheSlotsErasesOneAfterConfirmationAndLoadsAnother()
    {
        var main = Menu(data => { Used(data, 0, 10); Used(data, 2, 30); });
        EventSystem.current.SetSelectedGameObject(main.loadButton);
        TestScene.Submit();
        var load = main.loadMenu.GetComponent<LoadMenu>();
        var window = (RectTransform)main.loadMenu.window.transform;
        // The load menu counts as open once it is on top and its window has slid to anchored zero.
        Assert.True(EngineHost.RunUntil(() => ReferenceEquals(Top, main.loadMenu) && window.anchoredPosition == Vector2.zero, 60));
        var rows = load.sessionItems.GetComponentsInChildren<LoadProfileItem>();
        Assert.Equal(new[] { "Profile 1", "Empty profile", "Profile 3" }, rows.Select(r => r.label.text));
        Assert.Equal("30", rows[2].moneyLabel.text);
        Assert.False(rows[1].moneyLabel.gameObject.activeSelf);
        // The first row is selected when the menu opens.
        Assert.Same(rows[0].gameObject, load.sessionSelection.CurrentSelectedChild);

        EventSystem.current.SetSelectedGameObject(rows[2].gameObject);
        // The DestroyBuilding action doubles as erase in the load menu.
        EngineHost.Press("DestroyBuilding");
        EngineHost.RunFrames(2);
        Assert.Same(load.confirmWindow.GetComponent<SimpleMenu>(), Top);
        Assert.Equal("Do you really want to erase Profile 3? Progress will be lost.", load.confirmWindow.label.text);
        // Confirming empties slot 2 on disk and relabels its row at once.
        TestScene.Submit();
        Assert.True(Profile.GetData().sessions[2].empty);
        Assert.Equal("Empty profile", rows[2].label.text);
        Assert.Same(main.loadMenu, Top);

        // A double click loads the slot it clicks, not the one chosen before.
        EngineHost.RunFrames(2);
        // The selection was on the erased third row, yet the session loaded is slot 0.
        Program.Press("DoubleClick Slot(Clone)");
        Assert.True(EngineHost.RunUntil(InGame, 10));
        Assert.Same(Profile.GetData().sessions[0], Profile.GetSession());
    }

    [Fact]
    public void EraseIsOfferedOnlyForUsedSlotsAndCancellingKeepsTheSlot()
    {
        var main = Menu(data => Used(data, 0, 10));
        main.loadMenu.Open();
        EngineHost.RunFrames(30);
        var load = main.loadMenu.GetComponent<LoadMenu>();
        var rows = load.sessionItems.GetComponentsInChildren<LoadProfileItem>();
        Assert.True(load.eraseButton.activeSelf);
        EventSystem.current.SetSelectedGameObject(rows[1].gameObject);
        // The erase button follows the selection: shown for the used first row, hidden for the
        // empty second.
        Assert.False(load.eraseButton.activeSelf);
        // Erase on an empty row opens no confirmation, so the load menu stays on top.
        EngineHost.Press("DestroyBuilding");
        EngineHost.RunFrames(2);
        Assert.Same(main.loadMenu, Top);

        EventSystem.current.SetSelectedGameObject(rows[0].gameObject);
        load.Erase();
        EngineHost.RunFrame();
        // Cancelling the confirmation returns to the load menu and leaves slot 0 used.
        TestScene.Cancel();
        Assert.Same(main.loadMenu, Top);
        Assert.False(Profile.GetData().sessions[0].empty);
        Assert.Equal("Profile 1", rows[0].label.text);
    }

    [Fact]
    public void OptionsShowTheSettingsChangeThemAndTheProfileKeepsThemWhenQuitting()
    {
        // Only soundVolume is set, so the later check shows it survives the options changes.
        var main = Menu(data => data.settings.soundVolume = 0.5f);
        // A negative vertical press before Submit reaches the options entry, awaited below until
        // its input is on.
        Program.Press("-UIVertical");
        TestScene.Submit();
        var menu = main.optionsMenu;
        Assert.True(EngineHost.RunUntil(() => menu.InputEnabled, 60));
        var options = menu.GetComponent<OptionsMenu>();
        Assert.Equal(new[] { "Keyboard or controller", "Mouse only" }, options.inputMode.options.Select(o => o.text));
        Assert.Equal(0.5f, options.soundSlider.value);
        Assert.True(options.showHints.isOn);
        Assert.False(options.mouseOnlyInput.isOn);

        options.simplifiedFishingMode.isOn = true;
        options.musicSlider.value = 0;
        // Setting the music slider to 0 mutes the music source at once.
        Assert.True(MusicHandler.currentHandler.musicSource.mute);
        // The dropdown's list opens on submit; the second option is chosen.
        TestScene.Submit();
        Program.Press("-UIVertical");
        TestScene.Submit();
        Assert.Equal(1, options.inputMode.value);
        Assert.False(options.showHints.isOn);
        // Choosing mouse-only also turns button hints off and ticks the mouse-only toggle.
        Assert.True(options.mouseOnlyInput.isOn);

        // Closing saves at most once in five minutes: right after the launch the file stays as it was.
        var path = Profile.GetFileSavePath();
        // The file's bytes are read before closing; equal bytes afterwards show that closing
        // didn't save so soon after launch.
        var before = File.ReadAllBytes(path);
        TestScene.Cancel();
        Assert.Same(main.GetComponent<SimpleMenu>(), Top);
        Assert.Equal(before, File.ReadAllBytes(path));

        // The finally block clears the quitting flags even when an assertion fails, so later tests
        // can launch.
        try
        {
            main.Quit();
            Assert.True(EngineHost.QuitRequested);
            // Reading the profile back shows that Quit saved every changed setting.
            var settings = TestScene.LoadProfile().data.settings;
            Assert.Equal(Settings.InputMode.MouseOnly, settings.PrefferedInputMode);
            Assert.False(settings.ShowButtonHints);
            Assert.True(settings.ForceSimplifiedFishingMode);
            Assert.Equal(0f, settings.musicVolume);
            Assert.Equal(0.5f, settings.soundVolume);
        }
        finally { Relaunch(); }
    }

    /// <summary>
    /// Over the main menu, its options menu a and its demo message b, both open, b on top.
    /// </summary>
    static (SimpleMenu a, SimpleMenu b) Stack()
    {
        var main = Menu();
        main.optionsMenu.Open();
        main.demoMessageMenu.Open();
        return (main.optionsMenu, main.demoMessageMenu);
    }

    [Fact]
    public void OnlyTheTopMenuTakesInputAndHearsItsOpenAndClose()
    {
        // heard collects the order of open and close events.
        var (a, b) = Stack();
        var heard = "";
        a.OnOpen.AddListener(() => heard += "a");
        b.OnOpen.AddListener(() => heard += "b");
        b.OnClose.AddListener(() => heard += "-b");
        Assert.True(a.gameObject.activeSelf && b.gameObject.activeSelf);
        Assert.False(a.InputEnabled);
        Assert.True(b.InputEnabled);

        // Only the top menu can close.
        a.Close();
        Assert.True(a.gameObject.activeSelf);
        b.Toggle();
        Assert.False(b.gameObject.activeSelf);
        Assert.True(a.InputEnabled);
        b.Toggle();
        Assert.True(b.InputEnabled);
        // -b and then b: a's OnOpen never fires when it gets input back.
        Assert.Equal("-bb", heard);
    }

    [Fact]
    public void OverlayOpenLiftsAMenuAlreadyOpenWithoutReopeningItAndSlidesWhilePaused()
    {
        var (a, b) = Stack();
        // Time is stopped to show that the slide still runs while paused.
        Time.timeScale = 0;
        bool slid = false, reopened = false;
        a.OnOpen.AddListener(() => reopened = true);
        // a is already open, so it is lifted above b without OnOpen firing.
        MenuManager.OpenWithOverlay(a, new Vector2(0, 500), () => slid = true);
        Assert.True(a.InputEnabled);
        Assert.False(b.InputEnabled || reopened);
        Assert.True(EngineHost.RunUntil(() => slid, 30));
        Assert.Equal(Vector2.zero, ((RectTransform)a.window.transform).anchoredPosition);

        // Closing takes input away at once and leaves the stack when the slide ends.
        MenuManager.CloseWithOverlay(a, new Vector2(0, 500), null);
        // Closing takes input away at once, while the window stays active until the slide ends and
        // b gets input back.
        Assert.False(a.InputEnabled);
        Assert.True(a.gameObject.activeSelf);
        Assert.True(EngineHost.RunUntil(() => b.InputEnabled, 30));
        Assert.False(a.gameObject.activeSelf);
    }

    [Fact]
    public void PauseStopsTimeResumeGivesBackControlAndMainMenuSavesTheSessionToContinue()
    {
        TestScene.Launch();
        var profile = TestScene.LoadProfile(true);
        profile.justLaunched = false;
        // A new session in slot 1, so the later checks read sessions[1].
        profile.PrepareNewSession(1, true);
        SceneManager.LoadScene(GameLevel.Name);
        EngineHost.RunFrames(3);
        var pause = SceneControls.current.pauseMenu;
        var player = SceneControls.current.playerOnTheGround;
        var window = (RectTransform)pause.activeMenu.window.transform;

        EngineHost.Press("Pause");
        EngineHost.RunFrames(3);
        // Pausing stops time and disables walking.
        Assert.Equal(0f, Time.timeScale);
        Assert.False(player.GetComponent<GroundPlayerInput>().enabled);
        Assert.True(EngineHost.RunUntil(() => window.anchoredPosition == Vector2.zero, 60));
        // Submit on the pause menu's default choice resumes: time runs again and the menu closes.
        TestScene.Submit();
        Assert.Equal(1f, Time.timeScale);
        Assert.True(EngineHost.RunUntil(() => !pause.gameObject.activeSelf, 60));
        Assert.True(player.GetComponent<GroundPlayerInput>().enabled);

        // The flag pole's flag, raised, is saved with the level's buildings.
        GameObject.Find("FlagPole").GetComponent<TestTree>().OnInteract(null);
        EngineHost.Press("Pause");
        EngineHost.RunFrames(3);
        // The position is taken before leaving, to compare with the saved session.
        var at = (Vector2)player.transform.position;
        pause.MainMenu();
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 60));
        var session = Profile.GetData().sessions[1];
        Assert.False(session.empty);
        Assert.Equal(at, session.playerPos);
        // Returning to the main menu sets the time scale back to 1.
        Assert.Equal(1f, Time.timeScale);
        EngineHost.RunFrame();
        Assert.Equal("main_menu.continue", Label(UnityEngine.Object.FindObjectOfType<MainMenu>()));
        UnityEngine.Object.FindObjectOfType<MainMenu>().StartOrContinue();
        Assert.True(EngineHost.RunUntil(InGame, 60));
        EngineHost.RunFrames(3);
        Assert.True(GameObject.Find("FlagPole").GetComponent<TestTree>().Flag);
        Assert.Null(EngineHost.LastException);

        // Quitting from the pause menu saves the session though the last save was moments ago.
        player = SceneControls.current.playerOnTheGround;
        // Moving the player makes the saved position differ from the save made moments ago.
        player.transform.position += new Vector3(10, 0);
        EngineHost.Press("Pause");
        EngineHost.RunFrames(3);
        try
        {
            SceneControls.current.pauseMenu.Quit();
            Assert.True(EngineHost.QuitRequested);
            // Quitting from pause saves at once, unlike closing the options.
            Assert.Equal((Vector2)player.transform.position, TestScene.LoadProfile().data.sessions[1].playerPos);
        }
        finally { Relaunch(); }
    }
}
