/*
 * Drives a game-mode setup screen where the player cycles through six win conditions and their
 * length presets, toggles tutorial replay, and starts a session. Left and right input is routed by
 * the menu row to the swap methods. Each swap method plays a confirm sound, wraps conditionIndex
 * or lengthIndex, and calls RefreshLength, which rewrites the length, description, mode-name and
 * tutorial labels. StartGame builds map settings from the selected entry. A sandbox selection
 * hands width, height and settings to the sandbox menu, while every other mode prepares a profile
 * session, generates a map and fades into the map scene.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ModeSetupMenu : MonoBehaviour
{
	/// <summary>
	/// Index into possibleConditions. SwapMode and SwapModeBack wrap it within 0..Length-1.
	/// </summary>
	public int conditionIndex;
	/// <summary>
	/// Index into the selected condition's conditionTypes list. It is kept across mode changes and
	/// wraps within that list's count in SwapLength and ReduceLength.
	/// </summary>
	public int lengthIndex;
	/// <summary>
	/// Toggled by SwapTutorial. StartGame uses it to choose the session's first tutorial step.
	/// </summary>
	public bool replayTutorial;
	public GamepadMultiRowMenu menu;
	public Canvas mainCanvas;
	public SandboxSetupMenu sandboxMenu;
	public SessionChoiceMenu sessionChoiceMenu;

	public TextMeshProUGUI modeDescription;

	/// <summary>
	/// Menu entries in cycling order. The last entry is a sandbox preset whose values are square
	/// map sizes: SHORT gives 6, so StartGame opens the sandbox with a 6x6 map.
	/// </summary>
	Wincondition[] possibleConditions = new Wincondition[6]
	{
		new MultipleConditions(),
		new BuildLighthouseWincondition(),
		new SupplyInnsCondition(),
		new FeedTheMonsterCondition(),
		new GatherGoldWincondition(),
		new Wincondition(Wincondition.ConditionType.NONE, new List<KeyValuePair<Wincondition.ConditionLength, int>>{
			new KeyValuePair<Wincondition.ConditionLength, int>(Wincondition.ConditionLength.SHORT, 6),
			new KeyValuePair<Wincondition.ConditionLength, int>(Wincondition.ConditionLength.MEDIUM, 8),
			new KeyValuePair<Wincondition.ConditionLength, int>(Wincondition.ConditionLength.LONG, 12),
			new KeyValuePair<Wincondition.ConditionLength, int>(Wincondition.ConditionLength.VERY_LONG, 16)
		})
	};

	public TextMeshProUGUI modeTypeText;
	public TextMeshProUGUI modeLengthText;
	public TextMeshProUGUI tutorialText;

	/// <summary>
	/// Passed to Profile.PrepareNewSession and logged by StartGame, and hidden from the Inspector.
	/// </summary>
	[HideInInspector] public int activeGameIndex;

	/// <summary>
	/// Reverses OpenSandbox by sliding the sandbox panel out and then this panel back in. The
	/// indicator is hidden as soon as the open starts and is re-shown and refreshed only once this
	/// panel has arrived.
	/// </summary>
	public void CloseSandbox()
    {
		MenuManager.CloseWithOverlay(sandboxMenu.gameObject, sandboxMenu.transform.GetChild(0).gameObject, sandboxMenu.menu, new Vector2(0f, -1500f), delegate ()
		{
			MenuManager.OpenWithOverlay(gameObject, transform.GetChild(0).gameObject, menu, new Vector2(0f, -1500f), delegate ()
			{
				menu.selectionIndicator.gameObject.SetActive(true);
				menu.RefreshIndicator();
			});
			menu.selectionIndicator.gameObject.SetActive(false);
		}, 0.33f);
	}

	/// <summary>
	/// Keeps the labels in step with the current indices whenever the panel is shown.
	/// </summary>
	void OnEnable()
    {
		RefreshLength();
	}

	public void SwapMode()
    {
		MusicHolder.instance.PlayButtonConfirm();
		// Wraps forward, so moving past the sixth entry returns to 0.
		conditionIndex++;
		if (conditionIndex >= possibleConditions.Length)
			conditionIndex = 0;
		RefreshLength();
	}
	public void SwapLength()
	{
		MusicHolder.instance.PlayButtonConfirm();
		// Length changes apply only to conditions with length presets. Otherwise nothing happens,
		// not even a refresh.
		if (possibleConditions[conditionIndex].conditionTypes != null && possibleConditions[conditionIndex].conditionTypes.Count > 0)
        {
			lengthIndex++;
			if (lengthIndex >= possibleConditions[conditionIndex].conditionTypes.Count)
				lengthIndex = 0;
			RefreshLength();
		}
	}
	public void SwapTutorial()
    {
		MusicHolder.instance.PlayButtonConfirm();
		replayTutorial = !replayTutorial;
		RefreshTutorial();
	}
	public void ReduceLength()
    {
		MusicHolder.instance.PlayButtonConfirm();
		if (possibleConditions[conditionIndex].conditionTypes != null && possibleConditions[conditionIndex].conditionTypes.Count > 0)
		{
			// Wraps backward, so dropping below 0 jumps to the last preset; for example, a count
			// of 4 gives index 3.
			lengthIndex--;
			if (lengthIndex < 0)
				lengthIndex = possibleConditions[conditionIndex].conditionTypes.Count - 1;
			RefreshLength();
		}
	}
	public void SwapModeBack()
    {
		MusicHolder.instance.PlayButtonConfirm();
		conditionIndex--;
		if (conditionIndex < 0)
			conditionIndex = possibleConditions.Length - 1;
		RefreshLength();
	}

	/// <summary>
	/// Single refresh entry point: writes the length label, then calls RefreshMode and
	/// RefreshTutorial. Lighthouse and campaign show "-" without reading conditionTypes, sandbox
	/// formats the size into the map_size_select text, and the rest show the raw preset value.
	/// </summary>
	public void RefreshLength()
	{
		if (possibleConditions[conditionIndex].conditionType == Wincondition.ConditionType.BUILD_A_LIGHTHOUSE ||
			possibleConditions[conditionIndex].conditionType == Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE)
			modeLengthText.text = "-";
		else if (possibleConditions[conditionIndex].conditionType == Wincondition.ConditionType.NONE)
			modeLengthText.text = string.Format(TranslationHandler.Translate("map_size_select"), possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value);
		else
			modeLengthText.text = possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value.ToString();
		RefreshMode();
		RefreshTutorial();
	}

	public void RefreshTutorial()
    {
		tutorialText.text = string.Format(TranslationHandler.Translate("game_replay_tutorial"), TranslationHandler.Translate(replayTutorial ? "yes" : "no"));
	}

	/// <summary>
	/// Row 0 is mode, row 1 is length and row 2 is tutorial. OnRight mirrors this, and the tutorial
	/// row toggles in either direction.
	/// </summary>
	public void OnLeft()
	{
		if (menu.GetYIndex() == 0)
			SwapModeBack();
		else if (menu.GetYIndex() == 1)
			ReduceLength();
		else if (menu.GetYIndex() == 2)
			SwapTutorial();
	}

	public void OnRight()
	{
		if (menu.GetYIndex() == 0)
			SwapMode();
		else if (menu.GetYIndex() == 1)
			SwapLength();
		else if (menu.GetYIndex() == 2)
			SwapTutorial();
	}

	/// <summary>
	/// Picks the objective text by condition type. The gold, fish and inns texts fill in the
	/// current preset value, while the lighthouse and campaign texts take no argument. Any other
	/// type leaves the previous description unchanged, but the mode name is always updated.
	/// </summary>
	public void RefreshMode()
    {
		if (possibleConditions[conditionIndex].conditionType == Wincondition.ConditionType.BUILD_A_LIGHTHOUSE)
			modeDescription.text = string.Format(TranslationHandler.Translate("objective_lighthouse"));
		else if (possibleConditions[conditionIndex].conditionType == Wincondition.ConditionType.GET_RICH)
			modeDescription.text = string.Format(TranslationHandler.Translate("objective_gold"), possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value);
		else if (possibleConditions[conditionIndex].conditionType == Wincondition.ConditionType.FEED_THE_MONSTER)
			modeDescription.text = string.Format(TranslationHandler.Translate("objective_fish"), possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value);
		else if (possibleConditions[conditionIndex].conditionType == Wincondition.ConditionType.SUPPLY_INNS)
			modeDescription.text = string.Format(TranslationHandler.Translate("objective_inns"), possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value);
		else if (possibleConditions[conditionIndex].conditionType == Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE)
			modeDescription.text = string.Format(TranslationHandler.Translate("objective_campaign"));
		else if (possibleConditions[conditionIndex].conditionType == Wincondition.ConditionType.NONE)
			modeDescription.text = TranslationHandler.Translate("sandbox_mode_description");
		modeTypeText.text = possibleConditions[conditionIndex].GetName();
	}

	/// <summary>
	/// Builds a new wincondition from the selection instead of reusing the menu entry, passing
	/// remember: true for all but the campaign. Lighthouse and campaign get the fixed arguments 5
	/// and 4 whatever the length preset.
	/// </summary>
	public void StartGame()
    {
		MusicHolder.instance.PlayButtonConfirm();

		GameMap.MapSettings mapSettings = new GameMap.MapSettings();
		switch (possibleConditions[conditionIndex].conditionType)
		{
			case Wincondition.ConditionType.BUILD_A_LIGHTHOUSE:
				mapSettings.wincondition = new BuildLighthouseWincondition(5, remember: true);
				break;
			case Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE:
				mapSettings.wincondition = new MultipleConditions(4);
				break;
			case Wincondition.ConditionType.FEED_THE_MONSTER:
				mapSettings.wincondition = new FeedTheMonsterCondition(possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value, remember: true);
				break;
			case Wincondition.ConditionType.GET_RICH:
				mapSettings.wincondition = new GatherGoldWincondition(possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value, remember: true);
				break;
			case Wincondition.ConditionType.NONE:
				mapSettings.wincondition = new Wincondition(Wincondition.ConditionType.NONE, 0, remember: true);
				break;
			case Wincondition.ConditionType.SUPPLY_INNS:
				mapSettings.wincondition = new SupplyInnsCondition(possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value, remember: true);
				break;
		}

		Debug.Log("Preparing new session with " + activeGameIndex);

		int w = 0;
		int h = 0;

		// if we want to start sandbox game, we'll setup the game first in OpenSandbox
		if (mapSettings.wincondition.conditionType == Wincondition.ConditionType.NONE)
        {
			// The preset is used for both sides; for example, LONG gives a 12x12 map. Nothing is
			// added to the profile on this path.
			w = h = possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value;
			OpenSandbox(w, h, mapSettings);
			return;
		}

		// Must come before the following lines, which all act on Profile's activeSession.
		Profile.getInstance().PrepareNewSession(activeGameIndex, true, new GameSession.SessionSettings(global::ShipData.SHIP_TYPE.STARTER, 150));
		// Campaign maps are 10x10 and other non-sandbox modes 8x8, independent of the length
		// preset.
		if (mapSettings.wincondition.conditionType == Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE)
        {
			w = h = 10;
        } else
        {
			w = h = 8;
		}

		// setup settings & generate map
		Profile.getInstance().activeSession.AssignMap(MapGenerator.Generate(w, h, settings: mapSettings));

		// prepare to start game
		Profile.getInstance().activeSession.gameStarted = true;
		// Replay starts at the intro step. Skipping jumps to TASK_SELL_DONE and adds "SD" to the
		// session's flag list.
		if (replayTutorial)
			Profile.getInstance().activeSession.SetStep(GameSession.TUTORIAL_STEP.START_SHOW_INTRO, false);
		else
        {
			Profile.getInstance().activeSession.SetStep(GameSession.TUTORIAL_STEP.TASK_SELL_DONE, false);
			Profile.getInstance().activeSession.flagList.Add("SD");
		}
			

		StartLoading();
	}

	/// <summary>
	/// Shows the loading indicator, fades out the music and fades the canvas toward black. MapScene
	/// starts loading asynchronously only in the fade's completion callback.
	/// </summary>
	public void StartLoading()
    {
		// start loading
		LoadingIndicator.Show(TranslationHandler.Translate("loading"));
		Fader.instance.SetColor(Color.black);
		MusicHandler.currentHandler.FadeOutMusic(0.5f);
		Fader.instance.FadeNormalCallback(mainCanvas.transform as RectTransform, 0f, 1f, 1f, true, delegate ()
		{
			SceneManager.LoadSceneAsync("MapScene");
		});
	}

	/// <summary>
	/// Slides this panel out and reopens the session choice's profile selection menu, using the
	/// same hide-then-refresh indicator sequence as CloseSandbox.
	/// </summary>
	public void Back()
    {
		MusicHolder.instance.PlayButtonConfirm();
		MenuManager.CloseWithOverlay(gameObject, transform.GetChild(0).gameObject, menu, new Vector2(0f, -1500f), delegate ()
		{
			MenuManager.OpenWithOverlay(sessionChoiceMenu.transform.parent.gameObject, sessionChoiceMenu.transform.GetChild(0).gameObject, sessionChoiceMenu.profileSelectionMenu, new Vector2(0f, -1500f), delegate ()
			{
				sessionChoiceMenu.profileSelectionMenu.selectionIndicator.gameObject.SetActive(true);
				sessionChoiceMenu.profileSelectionMenu.RefreshIndicator();
			});
			sessionChoiceMenu.profileSelectionMenu.selectionIndicator.gameObject.SetActive(false);
		}, 0.33f);
	}

	/// <summary>
	/// The size and settings are stored inside the close callback, after the sandbox open
	/// transition has started and after sandboxMenu.Refresh has run.
	/// </summary>
	public void OpenSandbox(int w, int h, GameMap.MapSettings settings)
    {
		MenuManager.CloseWithOverlay(gameObject, transform.GetChild(0).gameObject, menu, new Vector2(0f, -1500f), delegate ()
		{
			MenuManager.OpenWithOverlay(sandboxMenu.gameObject, sandboxMenu.transform.GetChild(0).gameObject, sandboxMenu.menu, new Vector2(0f, -1500f), delegate ()
			{
				sandboxMenu.menu.selectionIndicator.gameObject.SetActive(true);
				sandboxMenu.menu.RefreshIndicator();
			});

			sandboxMenu.Refresh();
			sandboxMenu.w = w;
			sandboxMenu.h = h;
			sandboxMenu.mapSettings = settings;

			sandboxMenu.menu.selectionIndicator.gameObject.SetActive(false);
		}, 0.33f);
	}
}
