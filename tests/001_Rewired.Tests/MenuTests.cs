// Job 1: boot, language choice and the main menu.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each fact drives the real scenes with simulated input and waits on TestScene.Until before
/// asserting, then checks EngineHost.LastException so an error in any frame fails the test.
/// </summary>
public class MenuTests
{
    // The scene's language menu offers a second language.
    static void AddGerman(LanguageChoiceMenu languages)
    {
        // Keeps the scene's first button and appends a new Button node under the menu;
        // languageCodes must stay index-aligned with languageButtons, so button 1 selects "de".
        languages.languageButtons = new[] { languages.languageButtons[0], Program.Node("German", languages.menu.transform, typeof(Button)).GetComponent<Button>() };
        languages.languageCodes = new[] { "en", "de" };
    }

    [Fact]
    public void NewPlayerBootsThroughLanguageChoiceToMainMenu()
    {
        TestScene.Begin();
        SceneManager.LoadScene("LoadingScene");
        TestScene.Until(() => GameObject.Find("PressAnyButton") != null);
        // An empty preloaded language shows the profile starts with no saved choice.
        Assert.Equal("", Profile.PreloadLanguage());
        var languages = Object.FindObjectOfType<LoadingScene>().languageChoiceMenu;
        // Done before Submit opens the menu, so the appended button is already there when the
        // cursor moves onto it.
        AddGerman(languages);

        TestScene.Input("Submit");
        TestScene.Until(() => languages.menu.interactable);
        // One step down moves from the first button to the appended German one.
        TestScene.Input("-Vertical", "Submit");
        TestScene.Until(() => SceneManager.GetActiveScene().name == "MainMenuScene" && MainMenuScene.instance.mainMenu.interactable);

        Assert.Equal("de", TranslationHandler.getInstance().language);
        Assert.Equal("current_language", MainMenuScene.instance.languageText.text);
        Assert.Same(MainMenuScene.instance.mainMenu, MenuManager.currentManager.getCurrentMenu());
        // The new profile holds three session slots.
        Assert.Equal(3, Profile.getInstance().sessions.Length);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void MainMenuOpensSettingsLanguageAndCreditsAndExitSavesTheProfile()
    {
        var scene = TestScene.MainMenu();
        // Each later "-Vertical" press goes one item below the one opened before it: settings,
        // then language, credits and exit.
        TestScene.Input("-Vertical", "Submit");
        TestScene.Until(() => scene.settingsMenu.menu.interactable);
        Assert.Same(scene.settingsMenu.menu, MenuManager.currentManager.getCurrentMenu());
        scene.settingsMenu.Close();
        TestScene.Until(() => scene.mainMenu.interactable);

        AddGerman(scene.languageMenu);
        TestScene.Input("-Vertical", "Submit");
        TestScene.Until(() => scene.languageMenu.menu.interactable);
        TestScene.Input("-Vertical", "Submit");
        TestScene.Until(() => scene.mainMenu.interactable);
        Assert.Equal("de", TranslationHandler.getInstance().language);

        var credits = scene.mainCanvas.transform.Find("Credits").GetComponent<CreditsMenu>();
        TestScene.Input("-Vertical", "Submit");
        TestScene.Until(() => credits.creditMenu.interactable);
        EngineHost.RunFrames(60);
        // The credits text must have scrolled above -75 after 60 frames.
        Assert.True(credits.creditsText.rectTransform.anchoredPosition.y > -100f + 25f);
        credits.Close();
        TestScene.Until(() => scene.mainMenu.interactable);

        TestScene.Input("-Vertical", "Submit");
        Assert.True(EngineHost.QuitRequested);
        // Exiting saved "de" into the profile, so the next boot preloads it.
        Assert.Equal("de", Profile.PreloadLanguage());
        Assert.Null(EngineHost.LastException);
    }
}
