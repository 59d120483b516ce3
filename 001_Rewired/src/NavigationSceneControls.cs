/*
 * Runs the navigation map scene. On wake it marks the session's screen, refreshes the bottom
 * action menu and listens for observer messages. Start fetches player 0's input, fades in from
 * black, starts map music, shows the map and connects to time events. Each frame, while fewer than
 * two menus are open, it handles pause, ship info, the action menu and a debug key. New-day
 * messages charge discounted running costs and raise demand, and the scene saves when destroyed if
 * the profile allows it.
 */
using System;
using Rewired;
public class NavigationSceneControls : UnityEngine.MonoBehaviour, ObserverEngine.ObserverListener
{
	public MapWindow mapWindow;
	public UnityEngine.Canvas mainCanvas;
	public ContainerControls containerControls;
	public float hMoveSensitivity = 10f;
	public NewWeekDisplay newWeekDisplay;
	public PauseMenu pauseMenu;
	public BottomActionMenu bottomActionMenu;
	public ShipInfoMenu shipInfoMenu;
	private Rewired.Player inputHandler;
	public static NavigationSceneControls instance;
	public PriceComparer priceComparer;

	private void Awake()
	{
		instance = this;
		UnityEngine.Debug.Log("Woke up");
		Profile.getInstance().activeSession.currentScreen = GameSession.CURRENT_SCREEN.NAVIGATION;
		LoadingIndicator.Hide();
		// The caravan flag is true only when the map has at least one unused caravan.
		bottomActionMenu.Refresh(true, IslandMapStruct.Ownership.ByAiNonPurchasable, true, mapWindow.CountUnusedCaravans() > 0, false, false);
		SingletonTemplate<ObserverEngine>.instance.AddListener("caravan_info", this);
	}

	private void Start()
	{
		UnityEngine.Debug.Log("Started");
		// The input handler is assigned here, so Update relies on Start having run first.
		inputHandler = Rewired.ReInput.players.GetPlayer(0);
		SingletonTemplate<Fader>.instance.SetColor(UnityEngine.Color.black);
		SingletonTemplate<Fader>.instance.Fade(mainCanvas.transform as UnityEngine.RectTransform, 1f, 0f, 1f, true, null);
		MusicHandler.currentHandler.Connect(Profile.getInstance().settings);
		MusicHandler.currentHandler.PlayMusic(MusicHolder.instance.mapSoundtracks[UnityEngine.Random.Range(0, MusicHolder.instance.mapSoundtracks.Length)], 1f, true, 0.5f);
		mapWindow.Show(false, true, true, -1, null);
		ConnectToEvents();
		UnityEngine.Debug.Log("Start done");
		AmbientPlayer.instance.SetLooping(AmbientPlayer.instance.gameObject.GetComponent<DictionaryHolder>().GetRandomClip(IslandMapStruct.IslandType.None));
	}

	private void Update()
	{
		// With two or more menus open, no scene input is handled. Pause takes precedence over ship
		// info in the same frame, and R1 is ignored while L1 is held.
		if (MenuManager.currentManager.CountOpen() < 2)
		{
			if (inputHandler.GetButtonDown(PlayerInputAxes.GetPauseButtonName()) && !pauseMenu.isActiveAndEnabled)
			{
				pauseMenu.Show();
			}
			else if (inputHandler.GetButtonDown(PlayerInputAxes.GetR1SpecialName()) && !inputHandler.GetButton(PlayerInputAxes.GetL1SpecialName()) && !shipInfoMenu.isOpen)
			{
				shipInfoMenu.Show(Profile.getInstance().activeSession.getPlayerShip());
			}
			if (inputHandler.GetButtonDown(PlayerInputAxes.GetYSpecialButtonName()) && bottomActionMenu.gameObject.activeInHierarchy && !bottomActionMenu.closing)
			{
				bottomActionMenu.Show();
			}
			HandleCheatKeys();
		}
	}

	private void ConnectToEvents()
	{
		Profile.getInstance().activeSession.currentMap.ConnectToTimeEvents();
		SingletonTemplate<ObserverEngine>.instance.AddListener("IN_GAME_DAY_TIMER", this);
		// A pending daily action advances the timer by exactly one day, and the flag is cleared
		// first so it is not applied again.
		if (Profile.getInstance().activeSession.dailyActionTaken)
		{
			Profile.getInstance().activeSession.dailyActionTaken = false;
			Profile.getInstance().activeSession.timer.AdvanceByDay();
		}
	}

	public void Receive(ObserverEngine.ObserverMessage message)
	{
		if (message.key == "IN_GAME_TIMER_NEW_DAY")
		{
			// Costs are charged only when the message's first data value is 0.
			if ((int)message.data[0] == 0)
			{
				Profile profile = Profile.getInstance();
				GameSession session = profile.activeSession;
				// A discount fraction that scales every cost. For example, a salary of 10 with 5
				// crew and a discount of 0.2 gives (int)(50 × 0.8) = 40. The first three costs are
				// truncated separately, and the caravan cost is rounded.
				float discount = session.captain.gameSkills.availableSkills[GameSkills.ECONOMICAL_SKILL_ID].getPercentageBasedOnLevelEffects();
				if (profile.settings.showWeeklySummary)
				{
					newWeekDisplay.Show(new NewWeekDisplay.OnActionTaken(mapWindow.CheckForLoss), (int)(session.getCrewSalary() * session.getPlayerShip().crew * (1f - discount)), (int)(session.getPlayerShip().maintenanceCost * session.sessionSettings.maintenanceCostMultiplier * (1f - discount)), (int)(session.getBaseMaintenance() * (1f - discount)), UnityEngine.Mathf.RoundToInt(session.getCaravanMaintenance() * (1f - discount)));
				}
				else
				{
					NewWeekDisplay.ConsumeCosts((int)(session.getCrewSalary() * session.getPlayerShip().crew * (1f - discount)) + (int)(session.getPlayerShip().maintenanceCost * session.sessionSettings.maintenanceCostMultiplier * (1f - discount)) + (int)(session.getBaseMaintenance() * (1f - discount)) + UnityEngine.Mathf.RoundToInt(session.getCaravanMaintenance() * (1f - discount)));
					mapWindow.CheckForLoss();
				}
				// Demand rises whether or not the summary is shown.
				session.economy.DriveDemandUp();
			}
		}
		else if (message.key == "caravan_amount")
		{
			int caravanCount = (int)message.data[0];
			bottomActionMenu.Refresh(true, IslandMapStruct.Ownership.ByAiNonPurchasable, true, caravanCount > 0, false, false);
		}
	}

	/// <summary>
	/// Saves when the scene object is destroyed, if the profile allows saving.
	/// </summary>
	public void OnDestroy()
	{
		if (Profile.getInstance().CanSave())
		{
			LoadingIndicator.Show(TranslationHandler.Translate("saving"), -1f);
			Profile.getInstance().Save(false);
		}
	}

	public void HandleCheatKeys()
	{
		// Only in debug builds, M marks every island as visited and discovers prices at each
		// island's first trade post tile.
		if (UnityEngine.Debug.isDebugBuild && inputHandler.controllers.Keyboard.GetKeyDown(UnityEngine.KeyCode.M))
		{
			for (int i = 0; i < Profile.getInstance().activeSession.currentMap.islands.Count; i++)
			{
				Profile.getInstance().activeSession.currentMap.islands[i].visited = true;
				IslandTileStruct tradePost = Profile.getInstance().activeSession.currentMap.islands[i].GetFirstTileWithType("ixnenex_tradepost", false);
				if (tradePost != null)
				{
					Profile.getInstance().activeSession.priceDiscovery.Discover(tradePost as TradePostTileStruct);
				}
			}
		}
	}

	/// <summary>
	/// Compares prices from the selected caravan's position if there is one, otherwise from the
	/// player ship's position.
	/// </summary>
	public void OpenPriceComparer()
	{
		bottomActionMenu.Hide(true);
		if (mapWindow.selectedCaravan != null)
		{
			priceComparer.Show(mapWindow.selectedCaravan.mapPosition, mapWindow);
			return;
		}
		priceComparer.Show(Profile.getInstance().activeSession.getPlayerShip().mapPosition, mapWindow);
	}
}
