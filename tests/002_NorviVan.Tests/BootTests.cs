using System;
using System.Collections.Generic;
using System.IO;
using NorviVan.Host;
using NorviVan.UI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BootTests
{
    [Fact]
    public void NewUserPressesAnyButtonAndFadesIntoTheMainMenu()
    {
        TestScene.Launch();
        // A new user: no save file and no language chosen yet in this run.
        TestScene.LoadProfile(clear: true);
        Profile.preliminaryLanguage = "";
        EngineHost.RunFrame();
        var loading = UnityEngine.Object.FindObjectOfType<LoadingScene>();
        Assert.NotNull(loading);

        // The bar fills while the main menu loads in the background, then the panels swap.
        var fills = new List<float>();
        Assert.True(EngineHost.RunUntil(() => {
            fills.Add(loading.progressBarFront.fillAmount);
            return loading.anyButtonPanel.activeSelf;
        }, 60));
        Assert.Contains(fills, f => f > 0f && f < 1f);
        Assert.Equal(1f, loading.progressBarFront.fillAmount, 3);
        Assert.False(loading.loadingPanel.activeSelf);

        // Nothing happens until a button is pressed.
        EngineHost.RunFrames(30);
        Assert.Equal(Program.BootScene, SceneManager.GetActiveScene().name);
        Assert.True(loading.anyButtonPanel.activeSelf);

        EngineHost.Press("UISubmit");
        Assert.True(EngineHost.RunUntil(() => !loading.anyButtonPanel.activeSelf, 10));
        // A new user has no saved language: English is chosen for the session.
        Assert.Equal("en", Profile.preliminaryLanguage);
        Assert.Equal("en", TranslationHandler.getInstance().language);

        // The screen fades to black before the main menu is shown.
        EngineHost.RunFrame();
        var fader = UnityEngine.Object.FindObjectOfType<Fader>().GetComponent<Image>();
        Assert.True(fader.color.a < 0.5f);
        var alpha = 0f;
        Assert.True(EngineHost.RunUntil(() => {
            if (fader) alpha = fader.color.a;
            return SceneManager.GetActiveScene().name == "MainMenu";
        }, 120));
        Assert.Equal(1f, alpha, 3);

        // The main menu scene starts with the menu open on "start", as no slot holds a game.
        EngineHost.RunFrames(2);
        var mainMenu = UnityEngine.Object.FindObjectOfType<MainMenu>();
        Assert.NotNull(mainMenu);
        Assert.True(mainMenu.gameObject.activeInHierarchy);
        Assert.Equal("main_menu.start", mainMenu.startContinueButton.GetComponentInChildren<TMP_Text>().text);
        Assert.False(mainMenu.loadButton.activeSelf);
        Assert.Null(EngineHost.LastException);
    }
}
