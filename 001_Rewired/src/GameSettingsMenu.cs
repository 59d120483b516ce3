/*
 * Binds gameplay preferences in the profile's settings to toggles, sliders and their labels. Open
 * disables input until the overlay finishes sliding in, and it pushes the current settings into
 * every control. Each Change handler copies one control back into the settings and rewrites its
 * label. GraphicSettingsMenu also calls the static helpers. The profile reference comes from
 * OnEnable, so it is only available once this object has been enabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameSettingsMenu : MonoBehaviour
{
    private Profile profile;
    public GamepadMultiRowMenu menu;

    public TextMeshProUGUI upgradeDisplayText;
    public Toggle upgradeDisplayToggle;
    public TextMeshProUGUI dockingText;
    public Toggle dockingAnimToggle;
    public TextMeshProUGUI mouseWheelText;
    public Slider mousewheelSensitivitySlider;
    public TextMeshProUGUI islandSensitivityText;
    public Slider islandViewSensitivitySlider;
    public TextMeshProUGUI weeklySummaryText;
    public Toggle showWeeklySummaryToggle;
    public TextMeshProUGUI fixedIslandScrollText;
    public Toggle fixedIslandScrollToggle;
    /// <summary>
    /// Translates the template and fills its {0} with the translated on or off word.
    /// </summary>
    public static void SetOnOffText(TextMeshProUGUI targetText, string template, bool isOn)
    {
        targetText.text = string.Format(TranslationHandler.Translate(template), (isOn) ? TranslationHandler.Translate("settings_on") : TranslationHandler.Translate("settings_off"));
    }
    /// <summary>
    /// Only 1 means on; 0 or any other value sets the target to false.
    /// </summary>
    public static void SetOnOffOption(int val, ref bool target)
    {
        target = (val == 1);
    }
    /// <summary>
    /// Maps a bool onto a two-position slider: 1 for on, 0 for off.
    /// </summary>
    public static void SetBoolSlider(Slider slider, bool isOn)
    {
        if (isOn)
        {
            slider.value = 1f;
        }
        else
        {
            slider.value = 0f;
        }
    }
    public static void SetCheckbox(Toggle checkBox, bool isOn)
    {
        checkBox.isOn = isOn;
    }
    public void Open()
    {
        // Input stays off until the open callback, so the menu cannot be used mid-animation.
        menu.interactable = false;
        MenuManager.OpenWithOverlay(gameObject, menu.gameObject, menu, new Vector2(0f, -2048f), delegate
        {
            menu.interactable = true;
        });
        // The controls are refilled from the stored settings on every open.
        RefreshGameSettings();
    }

    public void Close()
    {
        // Input is disabled before the close animation, so no handler runs while the menu slides
        // out.
        menu.interactable = false;
        MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, new Vector2(0f, -2048f), delegate
        {
        }, 0.33f, true, true);
    }

    private void Awake()
    {
        
    }
    void RefreshSensitivityText()
    {
        this.mouseWheelText.text = string.Format(TranslationHandler.Translate("mousewheel_sensitivity"), this.profile.settings.mouseScrollwheelSensitivity);
    }
    void RefreshIslandScrollText()
    {
        this.islandSensitivityText.text = string.Format(TranslationHandler.Translate("island_scroll_sensitivity"), this.profile.settings.islandScrollSensitivity);
    }
    private void RefreshGameSettings()
    {
        Settings settings = profile.settings;
        // In Unity UI, the Toggle.isOn and Slider.value setters raise onValueChanged when the
        // value changes, so filling the controls here can reach any listeners wired to them.
        SetCheckbox(upgradeDisplayToggle, settings.showUpgradeCosts);
        SetOnOffText(upgradeDisplayText, "upgrade_costs_island_view", settings.showUpgradeCosts);
        SetCheckbox(dockingAnimToggle, settings.dockingAnimations);
        SetOnOffText(dockingText, "docking_animation", settings.dockingAnimations);
        SetCheckbox(showWeeklySummaryToggle, settings.showWeeklySummary);
        SetOnOffText(weeklySummaryText, "weekly_summary_display", settings.showWeeklySummary);
        SetCheckbox(fixedIslandScrollToggle, settings.fixedIslandScrollSpeed);
        SetOnOffText(fixedIslandScrollText, "fixed_island_scroll", settings.fixedIslandScrollSpeed);
        // Sensitivities are stored as ints and shown on the sliders as floats.
        mousewheelSensitivitySlider.value = (float)settings.mouseScrollwheelSensitivity;
        RefreshSensitivityText();
        islandViewSensitivitySlider.value = (float)settings.islandScrollSensitivity;
        RefreshIslandScrollText();
    }
    
    public void ChangeWeeklyStatus()
    {
        profile.settings.showWeeklySummary = showWeeklySummaryToggle.isOn;
        SetOnOffText(weeklySummaryText, "weekly_summary_display", profile.settings.showWeeklySummary);
    }

    public void ChangeFixedScrollToggle()
    {
        profile.settings.fixedIslandScrollSpeed = fixedIslandScrollToggle.isOn;
        SetOnOffText(fixedIslandScrollText, "fixed_island_scroll", profile.settings.fixedIslandScrollSpeed);
    }

    public void ChangeDockingAnim()
    {
        profile.settings.dockingAnimations = dockingAnimToggle.isOn;
        SetOnOffText(dockingText, "docking_animation", profile.settings.dockingAnimations);
    }
    public void ChangeUpgradeInfoDisplay()
    {
        profile.settings.showUpgradeCosts = upgradeDisplayToggle.isOn;
        SetOnOffText(upgradeDisplayText, "upgrade_costs_island_view", profile.settings.showUpgradeCosts);
    }
    public void ChangeMouseWheelSensitivity()
    {
        // The cast truncates: a slider value of 3.8 becomes 3, unless the slider is set to whole
        // numbers.
        profile.settings.mouseScrollwheelSensitivity = (int)mousewheelSensitivitySlider.value;
        RefreshSensitivityText();
    }

    public void ChangeIslandScrollSensitivity()
    {
        profile.settings.islandScrollSensitivity = (int)islandViewSensitivitySlider.value;
        RefreshIslandScrollText();
    }

    /// <summary>
    /// The profile is assigned here rather than in Awake, so the reference is fetched anew each
    /// time the object becomes active.
    /// </summary>
    private void OnEnable()
    {
        profile = Profile.getInstance();
    }
}
