// Job 5: options, graphics settings and the pause menu.
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void SettingsPagesWriteTheProfileSettingsAndReapplyTheVolumes()
    {
        var scene = TestScene.MainMenu();
        var settings = Profile.getInstance().settings;
        var menu = scene.settingsMenu;
        scene.OpenSettings();
        TestScene.Until(() => menu.menu.interactable);
        // Each press lowers a volume by 0.1: two presses leave sound at 0.8 (one press in the
        // pause test gives 0.9), then "-Vertical" moves to the music row.
        TestScene.Input("-Horizontal", "-Horizontal", "-Vertical", "-Horizontal");
        Assert.Equal(0.8f, settings.soundVolume, 3);
        Assert.Equal(0.4f, settings.musicVolume, 3);
        Assert.Equal(settings.getMusicVolume(), MusicHandler.currentHandler.musicSource.volume, 3);
        // A music slider at 0 mutes only the music source; the sfx channels keep playing.
        menu.musicVolumeSlider.value = 0f;
        Assert.True(MusicHandler.currentHandler.musicSource.mute);
        Assert.False(MusicHandler.currentHandler.sfxSource[0].mute);

        menu.OpenGameSettings();
        var game = menu.gameSettingsMenu;
        TestScene.Until(() => game.menu.interactable);
        Assert.True(game.dockingAnimToggle.isOn);
        // Docking animation off, mouse wheel sensitivity up by one.
        TestScene.Input("-Vertical", "Submit", "-Vertical", "Horizontal");
        Assert.False(settings.dockingAnimations);
        Assert.Equal(2, settings.mouseScrollwheelSensitivity);
        // The caption stays the untranslated key, since no language was chosen.
        Assert.Equal("docking_animation", game.dockingText.text);
        game.Close();
        TestScene.Until(() => menu.menu.interactable);

        menu.OpenGraphicSettings();
        var graphics = menu.graphicSettingsMenu;
        TestScene.Until(() => graphics.menu.interactable);
        Assert.Equal("1920x1080", graphics.selectedResolutionText.text);
        // Slider index 3 sets a cap of 120 fps, and the index itself is kept in frameLimitIndex.
        graphics.framerateCapSlider.value = 3f;
        Assert.Equal(120, Application.targetFrameRate);
        // Index 0 is 1280x720; since it differs from the current resolution, the apply button is
        // enabled, and clicking it changes both the screen and the saved height.
        graphics.resolutionSlider.value = 0f;
        Assert.True(graphics.resolutionButton.interactable);
        graphics.resolutionButton.onClick.Invoke();
        Assert.Equal(1280, Screen.width);
        Assert.Equal(720, settings.screenH);
        graphics.disableCustomCursorSlider.value = 1f;
        Assert.True(settings.hardwareCursor);
        graphics.ToggleFullscreen();
        // After toggling, both the engine and the setting end up not in fullscreen.
        Assert.False(Screen.fullScreen || settings.fullScreenMode);
        graphics.Close();
        TestScene.Until(() => menu.menu.interactable);
        menu.Close();
        TestScene.Until(() => scene.mainMenu.interactable);
        Assert.Equal(3, settings.frameLimitIndex);
        Assert.Null(EngineHost.LastException);
    }

    [Fact]
    public void PauseMenuStopsTimeAndQuitSavesAndReturnsToTheMainMenu()
    {
        var session = TestScene.Session();
        var pause = TestScene.Navigation().pauseMenu;
        // "Start" opens the pause menu, which stops time; Submit on its first entry resumes.
        TestScene.Input("Start");
        TestScene.Until(() => pause.menu.interactable);
        Assert.Equal(0f, Time.timeScale);
        TestScene.Input("Submit");
        TestScene.Until(() => !pause.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        TestScene.Input("Start");
        TestScene.Until(() => pause.menu.interactable);
        // The second entry opens settings, and time stays stopped when coming back from them.
        TestScene.Input("-Vertical", "Submit");
        TestScene.Until(() => pause.settingsMenu.menu.interactable);
        TestScene.Input("-Horizontal");
        pause.settingsMenu.Close();
        TestScene.Until(() => pause.menu.interactable);
        Assert.Equal(0f, Time.timeScale);

        session.resources.ChangeMoneyBy(77);
        // One more step down reaches quit, which saves and loads the main menu with time running
        // again.
        TestScene.Input("-Vertical", "Submit");
        TestScene.Until(() => SceneManager.GetActiveScene().name == "MainMenuScene");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(File.Exists(Profile.SAVE_FILE_PATH));
        var loaded = TestScene.Reload();
        // 227 is the session's starting 150 gold plus the 77 added before quitting.
        Assert.Equal(227, loaded.sessions[0].resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
        // The one "-Horizontal" in settings lowered the sound from 1.0 to 0.9, and the quit saved
        // it.
        Assert.Equal(0.9f, loaded.settings.soundVolume, 3);
        Assert.Null(EngineHost.LastException);
    }
}
