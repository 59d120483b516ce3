// Job 1: boot, language choice and the main menu.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void NewPlayerBootsThroughLanguageChoiceToMainMenu()
    {
        TestScene.Begin();
        SceneManager.LoadScene("LoadingScene");
        Assert.True(EngineHost.RunUntil(() => GameObject.Find("PressAnyButton") != null, 120));
        Assert.Equal("", Profile.PreloadLanguage());
        // The scene offers a second language, chosen by moving down the menu.
        var languages = Object.FindObjectOfType<LoadingScene>().languageChoiceMenu;
        languages.languageButtons = new[] { languages.languageButtons[0], Program.Node("German", languages.menu.transform, typeof(Button)).GetComponent<Button>() };
        languages.languageCodes = new[] { "en", "de" };

        EngineHost.Press("Submit");
        Assert.True(EngineHost.RunUntil(() => languages.menu.interactable, 120));
        Program.Press("-Vertical");
        EngineHost.Press("Submit");
        Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenuScene"
            && MainMenuScene.instance.mainMenu.interactable, 300));

        Assert.Equal("de", TranslationHandler.getInstance().language);
        Assert.Equal("current_language", MainMenuScene.instance.languageText.text);
        Assert.Same(MainMenuScene.instance.mainMenu, MenuManager.currentManager.getCurrentMenu());
        Assert.Equal(3, Profile.getInstance().sessions.Length);
        Assert.Null(EngineHost.LastException);
    }
}
