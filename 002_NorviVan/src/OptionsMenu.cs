/*
 * Binds the options screen to the profile settings. When its menu opens, it rebuilds the
 * translated input mode list and copies the settings into the widgets. Each change handler writes
 * one setting back and marks the menu dirty. Closing the menu saves the profile only if something
 * changed.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using NorviVan.UI;

public class OptionsMenu : MonoBehaviour, IMenuEventHandler
{
	public TMP_Dropdown inputMode;
	public Toggle showHints;
	
	public Toggle mouseOnlyInput;
	public Toggle simplifiedFishingMode;
	
	public Slider soundSlider;
	public Slider musicSlider;


	/// <summary>
	/// True while the widgets are filled from settings, so the change callbacks that setting them
	/// fires do not write back.
	/// </summary>
	private bool updating;
	private bool dirty;

	void Awake()
	{
	}

	// Use this for initialization
	void Start () {
		
	}
	
	private void LoadOptionsFromSettings()
	{
		updating = true;
		var settings = Profile.GetData().settings;
		// The dropdown index maps to Settings.InputMode by cast, so the option order in
		// Retranslate must match the enum order.
		inputMode.value = (int) settings.PrefferedInputMode;
		
		showHints.isOn = settings.ShowButtonHints;
		
		mouseOnlyInput.isOn = settings.ForceMouseOnlyMode;
		simplifiedFishingMode.isOn = settings.ForceSimplifiedFishingMode;

		soundSlider.value = settings.soundVolume;
		musicSlider.value = settings.musicVolume;
		
		updating = false;
	}

	private void Retranslate()
	{
		inputMode.options = new List<TMP_Dropdown.OptionData>
		{
			new TMP_Dropdown.OptionData(TranslationHandler.Translate("Keyboard or controller")),
			new TMP_Dropdown.OptionData(TranslationHandler.Translate("Mouse only"))
		};
	}

	

	public void MouseOnlyInputChanged(bool value)
	{
		if (updating)
		{
			return;
		}
		
		Profile.GetData().settings.ForceMouseOnlyMode = value;
		dirty = true;
	}
		
	public void SimplifiedFishingInputChanged(bool value)
	{
		if (updating)
		{
			return;
		}
		
		Profile.GetData().settings.ForceSimplifiedFishingMode = value;
		dirty = true;
	}
	

	public void ButtonHintsInputChanged(bool value)
	{
		if (updating)
		{
			return;
		}
		
		Profile.GetData().settings.ShowButtonHints = value;
		dirty = true;
	}

	public void InputModeChanged(int value)
	{
		if (updating)
		{
			return;
		}
		
		Profile.GetData().settings.PrefferedInputMode = (Settings.InputMode) value;
		dirty = true;

		// Refills the widgets from settings after the mode change.
		LoadOptionsFromSettings();

	}

	public void ChangeSoundVolume()
	{
		Profile.GetData().settings.soundVolume = this.soundSlider.value;
		MusicHandler.RefreshMusicSounds();
		MusicHolder.instance.PlayButtonConfirm();
		dirty = true;
	}

	public void ChangeMusicVolume()
	{
		Profile.GetData().settings.musicVolume = this.musicSlider.value;
		MusicHandler.RefreshMusicSounds();
		MusicHolder.instance.PlayButtonConfirm();
		dirty = true;
	}

	// Update is called once per frame
	void Update ()
	{
	}

    public void OnMenuEvent(MenuEvent ev)
    {
        if (ev.type == MenuEvent.Type.Opened)
        {
            Retranslate();
            LoadOptionsFromSettings();
            // Cleared after loading, so only edits made while the menu is open cause a save.
            dirty = false;
        }

        if (ev.type == MenuEvent.Type.Closed && dirty)
        {
			Profile.getInstance().Save(false);
        }
    }
}
