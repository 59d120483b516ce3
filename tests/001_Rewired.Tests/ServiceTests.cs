using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ServiceTests
{
    [Fact]
    public void TheCreditsSlideOverTheMainMenuScrollAndLoopAndAScheduledPopupWaitsUntilNoMenuIsOpen()
    {
        TestScene.Begin();
        SceneManager.LoadScene("MainMenuScene");
        Assert.True(EngineHost.RunUntil(() => MainMenuScene.instance != null && MainMenuScene.instance.mainMenu.interactable, 300));
        var main = MainMenuScene.instance.mainMenu;
        bool popped = false;
        MenuManager.ScheduleOpen(() => popped = true);
        var credits = Object.FindObjectOfType<CreditsMenu>(true) ?? GameObject.Find("Canvas").GetComponentsInChildren<CreditsMenu>(true)[0];
        credits.creditsText.rectTransform.sizeDelta = new Vector2(0, 20);

        main.GetButtonObject(3, 0).GetComponent<Button>().onClick.Invoke();
        Assert.Equal(2, MenuManager.currentManager.CountOpen());
        Assert.False(main.interactable);
        EngineHost.RunFrames(60);
        Assert.True(credits.creditMenu.interactable);
        Assert.InRange(credits.creditsText.rectTransform.anchoredPosition.y, -100f + 0.6f * 30 - 1, -100f + 0.6f * 30 + 1);
        EngineHost.RunFrames(240);
        Assert.InRange(credits.creditsText.rectTransform.anchoredPosition.y, -100f, 20f);

        credits.creditMenu.GetButtonObject(0, 0).GetComponent<Button>().onClick.Invoke();
        EngineHost.RunFrames(30);
        Assert.False(credits.gameObject.activeSelf);
        Assert.True(main.interactable);
        Assert.False(popped);
        Assert.Null(EngineHost.LastException);
    }
}
