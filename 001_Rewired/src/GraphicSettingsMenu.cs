/*
 * Edits display, resolution, frame-rate cap and cursor settings in the profile and applies them
 * through Unity's Screen, Display, Application and Cursor APIs. Frame-rate, fullscreen and cursor
 * changes take effect at once. Display and resolution choices are held in selectedDisplayIndex and
 * selectedResolutionIndex until ApplyMonitor or ApplyResolution commits them. Awake builds the
 * list of distinct resolution sizes that every resolution index refers to. RefreshGraphicSettings
 * re-syncs all sliders and labels with the stored settings.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GraphicSettingsMenu : MonoBehaviour
{
    /// <summary>
    /// These label keys run parallel to Settings.FRAMERATE_CAPS, and both are indexed by
    /// frameLimitIndex. Each entry is passed through the translator.
    /// </summary>
    private static readonly string[] FRAMERATE_CAP_NAMES = { "30", "60", "90", "120", "144", "cap_none" };

    public Slider resolutionSlider;
    public Button resolutionButton;
    /// <summary>
    /// Holds the distinct width/height pairs built from availableResolutions, the raw
    /// Screen.resolutions list.
    /// </summary>
    private Resolution[] resolutions;
    private Resolution[] availableResolutions;

    public TextMeshProUGUI selectedResolutionText;
    [HideInInspector]
    public int selectedResolutionIndex;

    public Slider displaySlider;
    public TextMeshProUGUI selectedDisplayText;
    [HideInInspector]
    public int selectedDisplayIndex;

    public Slider framerateCapSlider;
    public TextMeshProUGUI selectedFramerateCapText;

    public TextMeshProUGUI customCursorText;
    public Slider disableCustomCursorSlider;

    private Profile profile;
    public GamepadMultiRowMenu menu;

    public void Open()
    {
        menu.interactable = false;
        MenuManager.OpenWithOverlay(gameObject, menu.gameObject, menu, new Vector2(0f, -2048f), delegate
        {
            menu.interactable = true;
        });
        RefreshGraphicSettings();
    }

    public void Close()
    {
        menu.interactable = false;
        MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, new Vector2(0f, -2048f), delegate
        {
        }, 0.33f, true, true);
    }

    public void ChangeFramerateCap()
    {
        profile.settings.frameLimitIndex = (int)framerateCapSlider.value;
        // The cap is applied immediately. The slider's maximum is the last index of
        // FRAMERATE_CAPS, which bounds the index.
        Application.targetFrameRate = Settings.FRAMERATE_CAPS[profile.settings.frameLimitIndex];
        RefreshFramecap();
        MusicHolder.instance.PlayButtonConfirm();
    }

    public void ChangeDisplay()
    {
        // Only the pending index and its label change here. The Apply button is enabled so the
        // choice can be committed.
        resolutionButton.interactable = true;
        selectedDisplayIndex = (int)displaySlider.value;
        RefreshDisplayList();
        MusicHolder.instance.PlayButtonConfirm();
    }

    public void ChangeResolution()
    {
        resolutionButton.interactable = true;
        selectedResolutionIndex = (int)resolutionSlider.value;
        RefreshResolutionOptions();
        MusicHolder.instance.PlayButtonConfirm();
    }

    public void RefreshFramecap()
    {
        selectedFramerateCapText.text = string.Format(TranslationHandler.Translate("framerate_cap"), TranslationHandler.Translate(FRAMERATE_CAP_NAMES[profile.settings.frameLimitIndex]));
    }

    public void RefreshResolutionOptions()
    {
        selectedResolutionText.text = resolutions[selectedResolutionIndex].width + "x" + resolutions[selectedResolutionIndex].height;
    }

    public void ApplyMonitor()
    {
        profile.settings.displayIndex = selectedDisplayIndex;
        // Activation is skipped for an index beyond the connected displays, but the index is still
        // stored.
        if (profile.settings.displayIndex < Display.displays.Length)
        {
            Display.displays[profile.settings.displayIndex].Activate();
        }
        // The resolution list is rebuilt from Screen.resolutions after switching monitors.
        RecalcResolutions();
    }

    public void ApplyResolution()
    {
        // The Apply button stays disabled until the next slider change marks a new pending choice.
        resolutionButton.interactable = false;
        profile.settings.screenW = resolutions[selectedResolutionIndex].width;
        profile.settings.screenH = resolutions[selectedResolutionIndex].height;
        Screen.SetResolution(profile.settings.screenW, profile.settings.screenH, profile.settings.fullScreenMode);
        MusicHolder.instance.PlayButtonConfirm();
        // Re-deriving the settings makes the resolution slider point at the size just applied.
        RefreshGraphicSettings();
    }

    public void ToggleFullscreen()
    {
        MusicHolder.instance.PlayButtonConfirm();
        profile.settings.fullScreenMode = !profile.settings.fullScreenMode;
        Screen.fullScreen = profile.settings.fullScreenMode;
        if (profile.settings.fullScreenMode)
        {
            // In fullscreen the cursor is confined to the game window; windowed mode frees it.
            Cursor.lockState = CursorLockMode.Confined;
        }
        else
        {
            Cursor.lockState = CursorLockMode.None;
        }
    }

    private void Awake()
    {
        RecalcResolutions();
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void ChangeCustomCursor()
    {
        // A slider value of 1 turns the hardware cursor on. SetCursor with a null texture restores
        // the system default; otherwise the custom texture is drawn in software.
        GameSettingsMenu.SetOnOffOption((int)disableCustomCursorSlider.value, ref profile.settings.hardwareCursor);
        GameSettingsMenu.SetOnOffText(customCursorText, "hardware_cursor", profile.settings.hardwareCursor);
        if (profile.settings.hardwareCursor)
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
        else
        {
            Cursor.SetCursor(UILookup.instance.customMouseCursor, Vector2.zero, CursorMode.ForceSoftware);
        }
    }

    public void RefreshDisplayList()
    {
        selectedDisplayText.text = selectedDisplayIndex.ToString();
    }

    public void RefreshGraphicSettings()
    {
        selectedResolutionIndex = 0;
        // Finds the first entry matching the saved size. With no match, the index stays 0, which
        // is the first listed resolution.
        for (int i = 0; i < resolutions.Length; i++)
        {
            if (resolutions[i].width == profile.settings.screenW && resolutions[i].height == profile.settings.screenH)
            {
                selectedResolutionIndex = i;
                break;
            }
        }
        resolutionSlider.maxValue = (float)(resolutions.Length - 1);
        resolutionSlider.value = (float)selectedResolutionIndex;

        displaySlider.maxValue = (float)(Display.displays.Length - 1);
        displaySlider.value = (float)selectedDisplayIndex;

        framerateCapSlider.maxValue = (float)(Settings.FRAMERATE_CAPS.Length - 1);
        framerateCapSlider.value = (float)profile.settings.frameLimitIndex;

        resolutionButton.interactable = false;
        // Clamps a saved display index to the connected displays; for example, a stored 2 with one
        // monitor becomes 0.
        if (profile.settings.displayIndex >= Display.displays.Length)
        {
            profile.settings.displayIndex = Display.displays.Length - 1;
        }
        selectedDisplayIndex = profile.settings.displayIndex;

        GameSettingsMenu.SetBoolSlider(disableCustomCursorSlider, Profile.getInstance().settings.hardwareCursor);
        GameSettingsMenu.SetOnOffText(customCursorText, "hardware_cursor", Profile.getInstance().settings.hardwareCursor);
        RefreshDisplayList();
        RefreshResolutionOptions();
        RefreshFramecap();
    }

    private void OnEnable()
    {
        profile = Profile.getInstance();
    }

    private void RecalcResolutions()
    {
        availableResolutions = Screen.resolutions;

        // This works in two passes. The first counts the entries whose size differs from the
        // previous one, and the second copies those entries. Only neighbouring duplicates merge:
        // 1280x720@60, 1280x720@144, 1920x1080@60 yields 2 entries, keeping the first of each run.
        int resCount = 1;
        for (int i = 1; i < availableResolutions.Length; i++)
        {
            if (availableResolutions[i].width != availableResolutions[i - 1].width ||
                availableResolutions[i].height != availableResolutions[i - 1].height)
            {
                resCount++;
            }
        }

        resolutions = new Resolution[resCount];
        resolutions[0] = availableResolutions[0];

        int resIndex = 1;
        for (int i = 1; i < availableResolutions.Length; i++)
        {
            if (availableResolutions[i].width != availableResolutions[i - 1].width ||
                availableResolutions[i].height != availableResolutions[i - 1].height)
            {
                resolutions[resIndex] = availableResolutions[i];
                resIndex++;
            }
        }
    }
}
