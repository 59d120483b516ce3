/*
 * These tests load scenes through EngineHost, advance it frame by frame and then check what the
 * game's services have done: the credits menu, the toast's timing, menus scheduled to open later,
 * typed text with its tick sounds, the object pool and achievements without Steam. Each test that
 * ends by checking that EngineHost.LastException is null also asserts that no frame threw an
 * exception.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ServiceTests
{
    [Fact]
    public void TheCreditsSlideOverTheMainMenuAndScrollInALoopUntilClosed()
    {
        TestScene.Begin();
        SceneManager.LoadScene("MainMenuScene");
        // Waits up to 300 frames for the main menu to become interactable.
        Assert.True(EngineHost.RunUntil(() => MainMenuScene.instance != null && MainMenuScene.instance.mainMenu.interactable, 300));
        var main = MainMenuScene.instance.mainMenu;
        var credits = GameObject.Find("Canvas").GetComponentsInChildren<CreditsMenu>(true)[0];
        // A height of only 20 makes the text loop several times within the frames run below.
        credits.creditsText.rectTransform.sizeDelta = new Vector2(0, 20);

        // Button 0,3 opens the credits on top of the main menu, so two menus are open and the main
        // one stops taking input.
        main.GetButtonObject(0, 3).GetComponent<Button>().onClick.Invoke();
        Assert.Equal(2, MenuManager.currentManager.CountOpen());
        Assert.False(main.interactable);
        EngineHost.RunFrames(60);
        Assert.True(credits.creditMenu.interactable);
        // 30 per second once the 0.33 s slide is over; past its height the text starts again.
        Assert.InRange(credits.creditsText.rectTransform.anchoredPosition.y, -81f, -79f);
        EngineHost.RunFrames(240);
        Assert.InRange(credits.creditsText.rectTransform.anchoredPosition.y, -100f, 20f);

        // Button 0,0 closes the credits; after 30 frames the object is inactive and the main menu
        // takes input again.
        credits.creditMenu.GetButtonObject(0, 0).GetComponent<Button>().onClick.Invoke();
        EngineHost.RunFrames(30);
        Assert.False(credits.gameObject.activeSelf);
        Assert.True(main.interactable);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void AToastStaysLongerForLongTextAndWhileABlockingOneIsHoveredAndAScheduledPopupWaitsForOpenMenus()
    {
        var session = TestScene.Session();
        TestScene.Visit(session.currentMap.capitalIsland);
        // The house tiles loader switches the command terminal off.
        Assert.False(Object.FindObjectOfType<CommandTerminal.Terminal>().enabled);
        var toast = ToastPanel.activeToastPanel;
        toast.Show("short", true);
        // The toast is still shown at 1.5 s and gone by 2 s.
        EngineHost.RunFrames(90);
        Assert.True(toast.gameObject.activeSelf);
        EngineHost.RunFrames(30);
        Assert.False(toast.gameObject.activeSelf);
        // One more second per 15 characters.
        toast.Show(new string('x', 45), true);
        EngineHost.RunFrames(240);
        Assert.True(toast.gameObject.activeSelf);
        EngineHost.RunFrames(60);
        Assert.False(toast.gameObject.activeSelf);
        // Shown as blocking; while the pointer is over it, the toast stays past 5 s, and it goes
        // within 0.5 s of the pointer leaving.
        toast.Show("short", false, true);
        toast.OnPointerEnter(null);
        EngineHost.RunFrames(300);
        Assert.True(toast.gameObject.activeSelf);
        toast.OnPointerExit(null);
        EngineHost.RunFrames(30);
        Assert.False(toast.gameObject.activeSelf);

        bool popped = false;
        TestScene.Open(session.currentMap.capitalIsland.tiles[0].buildingType);
        // The callback waits while the building menu is open and runs within 30 frames after it
        // closes.
        MenuManager.ScheduleOpen(() => popped = true);
        EngineHost.RunFrames(10);
        Assert.False(popped);
        BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
        EngineHost.RunFrames(30);
        Assert.True(popped);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void TypedTextTicksOnTheSoundChannelsOrOnItsOwnSourceAndPooledObjectsAreReused()
    {
        TestScene.Session();
        var typing = Program.Node("Text", null, typeof(TMPro.TextMeshProUGUI), typeof(GraduallyFillingText)).GetComponent<GraduallyFillingText>();
        typing.message = typing.GetComponent<TMPro.TextMeshProUGUI>();
        bool done = false;
        typing.Init("Hello", false, () => done = true);
        EngineHost.RunFrames(60);
        Assert.Equal("Hello", typing.message.text);
        Assert.True(done);
        Assert.Contains(MusicHandler.currentHandler.sfxSource, c => c.isPlaying && c.clip.name == "text-tick-2");
        // Slower typing ticks on the object's own source, pitched up.
        var own = typing.gameObject.AddComponent<AudioSource>();
        // With the object's own AudioSource and a speed of 0.125, the tick plays there at pitch
        // 2.125 instead of on the shared sfx channels.
        typing.Init("Hello", false, null, 0.125f);
        EngineHost.RunFrames(60);
        Assert.True(own.isPlaying);
        Assert.Equal(2.125f, own.pitch, 3);

        var prefab = EngineHost.NewPrefab("Spark", typeof(SpriteRenderer));
        var spark = IxnenexPoolManager.Create(prefab);
        // Returning a pooled object deactivates it and reports true; the next Create for the same
        // prefab reuses it at the given position.
        Assert.True(IxnenexPoolManager.Return(spark));
        Assert.False(spark.activeSelf);
        Assert.Same(spark, IxnenexPoolManager.Create(prefab, Vector3.one, Quaternion.identity));
        Assert.Equal(Vector3.one, spark.transform.position);
        // While the reused object is out of the pool, a further Create makes a new one, and
        // returning the prefab, which did not come from the pool, gives false.
        Assert.NotSame(spark, IxnenexPoolManager.Create(prefab));
        Assert.False(IxnenexPoolManager.Return(prefab));
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void WithoutASteamClientAchievementsAreSkippedAndPlayGoesOn()
    {
        TestScene.Begin();
        // With no Steam client there is no wrapper, and Complete neither records the achievement
        // nor throws.
        EngineHost.SteamClientRunning = false;
        Assert.Null(Profile.getInstance().steamWrapper);
        AchievementWrapper.Complete(AchievementWrapper.AType.GET_RICH);
        Assert.False(GoalTests.Achieved("achievement_got_rich"));
    }
}
