using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings hub of the main and pause menus: sound and music volume, and the doors to the game and
/// graphics settings pages. The opener slides it in and calls Init with what closing should do.
/// </summary>
public class SettingsMenu : MonoBehaviour
{
    public GamepadMultiRowMenu menu;
    public Slider soundVolumeSlider;
    public TextMeshProUGUI soundVolumeText;
    public Slider musicVolumeSlider;
    public TextMeshProUGUI musicVolumeText;
    public GameSettingsMenu gameSettingsMenu;
    public GraphicSettingsMenu graphicSettingsMenu;

    private MenuManager.OnActionCallback onClose;
    private bool initialized;

    public void Init(MenuManager.OnActionCallback _onClose)
    {
        onClose = _onClose;
        Settings settings = Profile.getInstance().settings;
        // The sliders are set before the handlers may react, so opening changes nothing.
        initialized = false;
        soundVolumeSlider.value = settings.soundVolume;
        musicVolumeSlider.value = settings.musicVolume;
        initialized = true;
        RefreshTexts();
    }

    /// <summary>
    /// Slider values are linear from 0 to 1; Settings turns them into the volume curve.
    /// </summary>
    public void ChangeSoundVolume()
    {
        if (!initialized)
            return;
        Profile.getInstance().settings.soundVolume = soundVolumeSlider.value;
        MusicHandler.RefreshMusicSounds();
        RefreshTexts();
        MusicHolder.instance.PlayButtonConfirm();
    }

    public void ChangeMusicVolume()
    {
        if (!initialized)
            return;
        Profile.getInstance().settings.musicVolume = musicVolumeSlider.value;
        MusicHandler.RefreshMusicSounds();
        RefreshTexts();
    }

    void RefreshTexts()
    {
        Settings settings = Profile.getInstance().settings;
        soundVolumeText.text = string.Format(TranslationHandler.Translate("sound_volume"), Mathf.RoundToInt(settings.soundVolume * 100));
        musicVolumeText.text = string.Format(TranslationHandler.Translate("music_volume"), Mathf.RoundToInt(settings.musicVolume * 100));
    }

    public void OpenGameSettings()
    {
        MusicHolder.instance.PlayButtonConfirm();
        gameSettingsMenu.Open();
    }

    public void OpenGraphicSettings()
    {
        MusicHolder.instance.PlayButtonConfirm();
        graphicSettingsMenu.Open();
    }

    public void Close()
    {
        onClose();
    }
}
