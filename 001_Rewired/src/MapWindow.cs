/*
 * Shows the world map as a slide-in menu and drives play on it each frame. Show rebuilds island
 * icons, markers, fog and caravan routes from the active session's map. Update then runs either
 * caravan controls or player ship movement, plus camera scrolling and event spawn checks. Ship
 * movement calls AdvanceMoveTime, which also moves caravans along their routes, runs their trade
 * actions and advances the game timer. The camera goes through FocusMap, which clamps to borders
 * that FillTiles computes once in Awake; HandleCameraControls then eases mapDisplay toward that
 * target. Visiting an island or meeting the octopus fades to black and loads another scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Rewired;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using TMPro;
using UnityEngine.EventSystems;
using System;

public class MapWindow : MonoBehaviour, MenuManager.Menu, ObserverEngine.ObserverListener
{
	#region PUBLIC_MEMBER_VARIABLES
	/// <summary>
	/// Panel that Show and Hide slide between hiddenMapPos and basePos.
	/// </summary>
	public RectTransform mapWindow;
	/// <summary>
	/// Pooled once per shown island in Show; each instance's MapIcon gets the island's index in
	/// currentMap.islands as its id.
	/// </summary>
	public GameObject mapPoint;
	public GameObject octopusAppearance;
	public GameObject starMarkPrefab;
	/// <summary>
	/// Used for quest marks on Wisemen and HugeFish islands; its ObjectFollower is bound to the
	/// island icon, so the mark tracks the icon instead of staying at a fixed position.
	/// </summary>
	public GameObject starMarkPrefabFollowing;
	public GameObject ownedIslandPrefab;
	public GameObject mainObjectiveIslandPrefab;
	public GameObject bankTargetPrefab;
	public GameObject notVisitedYetPrefab;
	public GameObject caravanLineRendererPrefab;
	public GameObject caravanPointPrefab;
	public GameObject caravanShipPrefab;
	/// <summary>
	/// Island icons in creation order. HiddenTreasure islands can be skipped, so a position here
	/// can differ from the island's index in currentMap.islands; each icon's MapIcon.id keeps that
	/// map index.
	/// </summary>
	public List<GameObject> islands = new List<GameObject>();
	/// <summary>
	/// Route lines keyed by caravanLookupId(office position, caravan position within office).
	/// RefreshCaravanPoints rebuilds them on structural changes, and AdvanceMoveTime pings their
	/// point objects as caravans finish stops.
	/// </summary>
	private Dictionary<int, AnimatedLineRenderer> lineRenderers = new Dictionary<int, AnimatedLineRenderer>();
	/// <summary>
	/// Caravan ship icons under the same key as lineRenderers; they are repositioned every
	/// AdvanceMoveTime call through UpdateCaravanInfo(false).
	/// </summary>
	private Dictionary<int, GameObject> caravanShips = new Dictionary<int, GameObject>();
	public GameObject mapPointContainer;
	public RectTransform mapPointOverlayContainer;
	public RectTransform fogOverlayContainer;
	public RectTransform caravanOverlayContainer;
	public GameObject quickNavButton;
	public MapQuickNavMenu mapNavMenu;
	public GameObject ffButton;
	/// <summary>
	/// Island index set by OnMapPointSelected and cleared to -1 by OnMapPointDeselected;
	/// getCurrentMouseSelection only reports it after MOUSE_SELECTION_DELAY.
	/// </summary>
	private int currentAnticipatedIslandSelectionWithMouse = -1;
	public Image islandSelector;
	public Image caravanSelector;
	public GameObject objectivePointerPrefab;
	public Color objectivePointerColor;
	public AnimatedLineRenderer playerPathRenderer;
	public RectTransform uiEffectHolder;
	GameObject toShipPointer;
	public Image shipImage;
	public Image targetCross;

	public FogOfWar fogOfWar;
	public Canvas mainCanvas;
	public Button eventInteractButton;
	private bool isInteractable;
	/// <summary>
	/// True while the ship auto-travels to a fuel depot after TowToPort. It suppresses manual visit
	/// confirmation, fuel burn and changes to activeMapPoints, and arrival triggers ConfirmVisit.
	/// </summary>
	private bool towing = false;
	#endregion
	public ShipInfoMenu infomenu;
	#region INTERFACE_IMPLEMENTATION
	/// <summary>
	/// Off-screen slide position. Hide rewrites its x to the panel's current x once the slide-out
	/// ends, so the next Show slides in from that same column.
	/// </summary>
	private Vector3 hiddenMapPos = new Vector3(-115, -2048);
	/// <summary>
	/// Seconds a mouse hover must last before getCurrentMouseSelection reports it.
	/// </summary>
	const float MOUSE_SELECTION_DELAY = 0.15f;
	/// <summary>
	/// Minimum seconds between gamepad island jumps in caravan island choice; MoveThroughMap also
	/// uses the same value as a 0.33 stick dead zone.
	/// </summary>
	const float GAMEPAD_SELECTION_DELAY = 0.33f;
	/// <summary>
	/// Real time of the last hover change or gamepad focus; the two selection delays are measured
	/// from it.
	/// </summary>
	float lastSelectionTime = 0F;
	#endregion
	/// <summary>
	/// Type-to-sprite table searched by getIcon; filled in the inspector through the serializable
	/// MapPointImage.
	/// </summary>
	public MapPointImage[] islandIcons;
	#region PRIVATE_MEMBER_VARIABLES
	private bool initialized = false;
	private bool closing = false;
	/// <summary>
	/// Starts as Navigation, the first MapMode value; SetMapMode only reacts when the mode actually
	/// changes.
	/// </summary>
	MapMode currentMapMode;
	/// <summary>
	/// Position in the islands list picked with the gamepad during caravan island choice;
	/// SetMapMode resets it to -1 on every mode change.
	/// </summary>
	int caravanSelectedIslandIndex = -1;
	public IslandDescriptor islandInfoDisplay;
	/// <summary>
	/// Rebuilt by UpdateCaravanInfo from all caravan office buildings; the order of this list
	/// supplies the office part of every caravan lookup key.
	/// </summary>
	public List<ShippingOfficeTileStruct> caravanOffices;
	public CaravanMenu caravanMenu;
	/// <summary>
	/// Map island index found near the camera centre by ScrollCameraBy. FocusMap clears it to -1 on
	/// every call.
	/// </summary>
	public int currentAnticipatedIslandSelectionWithGamepad = -1;

	/// <summary>
	/// Destination used while isMovingTo is set; MoveTowardsWithRouteDrawn writes it.
	/// </summary>
	Vector2 moveTowards;
	private bool isMovingTo = false;
	Profile profile;
	Player inputHandler;
	/// <summary>
	/// Countdown that NavigateMap sets to BUTTON_PRESS_DELAY; while it is above 0.01,
	/// HandleMovementControls only decrements it and skips ship movement and fast-forward.
	/// </summary>
	float lastButtonPress;
	const float BUTTON_PRESS_DELAY = 0.25f;
	/// <summary>
	/// Multiplier in getShipSpeed, added to bonusShipSpeedIncreasePercentage before use.
	/// </summary>
	[HideInInspector] public float speedFactor = 1f;
	public Button visitButton;
	public TextMeshProUGUI visitText;
	/// <summary>
	/// Island the visit button targets; ConfirmVisit loads it, and -1 means no target.
	/// </summary>
	int activeSelection = -1;

	public Button towButton;
	public TextMeshProUGUI towButtonText;
	/// <summary>
	/// Island ids reported by OnMapPointEntry and removed by OnMapPointLeave; when more than one is
	/// present, HandleMovementControls offers the one nearest the ship.
	/// </summary>
	List<int> activeMapPoints = new List<int>();
	#endregion
	/// <summary>
	/// On-screen anchored position of mapWindow, captured in Awake before the window is hidden.
	/// </summary>
	public Vector2 basePos;
	Vector2 visitButtonBasePos;
	/// <summary>
	/// Indexed by map.tileTypes[i][j] in FillTiles, so every tile type value must be a valid index
	/// here.
	/// </summary>
	public GameObject[] tilePrefabs;
	public GameObject[] borderTiles;
	public RectTransform tileContainer;
	/// <summary>
	/// Distance outside the map edge at which FillTiles places border and corner pieces.
	/// </summary>
	const float BORDER_DIST = 30;
	public GameObject leftBorderPrefab;
	public GameObject bottomBorderPrefab;
	public GameObject cornerPrefab;
	public EventFactory eventFactory;

	const float MAP_APPEAR_TIME = 0.75f;
	public bool caravanOfficeModeHideEnabled;
	private bool scaling;
	public GameObject indicator;
	const float allowedClickTime = 0.5f;
	const float allowedClickDist = 5f;
	/// <summary>
	/// Set once a scene change has begun (visit or octopus capture); it blocks further clicks,
	/// movement checks, fast-forward and repeat visits.
	/// </summary>
	private bool loading;

	private static readonly Vector3[] CURSOR_SEEK_POINTS = new Vector3[]
	{
		new Vector3(Screen.width / 2, Screen.height / 2, 0),
		new Vector3(Screen.width / 2 - 10, Screen.height / 2 - 10, 0),
		new Vector3(Screen.width / 2 - 10, Screen.height / 2 + 10, 0),
		new Vector3(Screen.width / 2 + 10, Screen.height / 2 - 10, 0),
		new Vector3(Screen.width / 2 + 10, Screen.height / 2 + 10, 0)
	};

	/// <summary>
	/// Caches layout positions and the profile, builds the map tiles once, hides the window until
	/// MenuManager enables it, and applies ship state that affects the map from the start.
	/// </summary>
	private void Awake()
	{
		visitButtonBasePos = visitButton.transform.GetComponent<RectTransform>().anchoredPosition;
		basePos = mapWindow.anchoredPosition;
		profile = Profile.getInstance();
		// MenuEnable reactivates the object when MenuManager opens this menu.
		gameObject.SetActive(false);
		visitButton.gameObject.SetActive(false);

		// The guard keeps FillTiles from stacking a second tile grid if Awake runs again on this
		// component.
		if (!initialized)
		{
			FillTiles();
			initialized = true;
		}
		if (Profile.getInstance().activeSession.getPlayerShip().hasAddon(ShipData.SHIP_ADDON.SPYGLASS, false))
		{
			// The spyglass raises the ship's reveal radius by half, for example 100 becomes 150.
			shipImage.GetComponent<Revealer>().sight = shipImage.GetComponent<Revealer>().sight * 3 / 2;
		}

		// A ship loaded with empty tanks gets the tow offer right away, since it cannot sail.
		if(!Profile.getInstance().activeSession.getPlayerShip().hasFuel()){
			TowToPortOffer();
		}
	}

	/// <summary>
	/// idx is a position in the islands list. Hides the caravan menu, marks and shows the island,
	/// and sets the camera target without snapping, so HandleCameraControls glides there. Resetting
	/// lastSelectionTime starts the GAMEPAD_SELECTION_DELAY gap before the next jump.
	/// </summary>
	public void FocusIslandWithGamepad(int idx)
	{
		caravanMenu.gameObject.SetActive(false);
		caravanSelectedIslandIndex = idx;
		MarkIsland(caravanSelectedIslandIndex);
		FocusMap(islands[caravanSelectedIslandIndex].transform.GetComponent<RectTransform>().anchoredPosition, true, false);
		DisplayIslandInfo(caravanSelectedIslandIndex);
		lastSelectionTime = Time.realtimeSinceStartup;
	}
	/// <summary>
	/// Linear search for the sprite of a type. The fallback asks for the None icon, so islandIcons
	/// needs a None entry; without one, this call keeps calling itself.
	/// </summary>
	public Sprite getIcon(IslandMapStruct.IslandType iType)
	{
		for(int i = 0; i < islandIcons.Length; i ++)
		{
			if (islandIcons[i].islandType == iType)
				return islandIcons[i].uiIcon;
		}

		return getIcon(IslandMapStruct.IslandType.None);
	}

	/// <summary>
	/// Chooses the selection source by player 0's active controller type: the gamepad proximity
	/// pick or the delayed mouse hover.
	/// </summary>
	public int getCurrentIslandSelection()
	{
		int selection = -1;
		if (SingletonTemplate<ControllerEngine>.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.GAMEPAD)
			selection = currentAnticipatedIslandSelectionWithGamepad;
		else
			selection = getCurrentMouseSelection();
		return selection;
	}

	/// <summary>
	/// Returns the hovered island only in mouse-and-keyboard mode, and only after the hover has
	/// lasted more than 0.15 s. For example, a hover that starts at t=10.00 gives -1 at 10.10 and
	/// the island at 10.20.
	/// </summary>
	public int getCurrentMouseSelection()
	{
		if (Time.realtimeSinceStartup - lastSelectionTime > MOUSE_SELECTION_DELAY &&
			SingletonTemplate<ControllerEngine>.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
			return currentAnticipatedIslandSelectionWithMouse;
		return -1;
	}

	/// <summary>
	/// Opens the map: resets closing, registers with MenuManager, slides in unless instant, and
	/// subscribes to observers. It then rebuilds icons and markers from the session map, refreshes
	/// caravans, and enters caravan overview if a caravan is given, or navigation mode with
	/// objective pointers otherwise.
	/// </summary>
	public void Show(bool _hideEnabled, bool instant, bool connectToResourceProduction, int selectedCaravanColorIdx, ShipData _caravan)
	{
		closing = false;
		caravanOfficeModeHideEnabled = _hideEnabled;
		MenuManager.AttemptOpen(this);
		selectedCaravan = _caravan;
		// The animated path slides from hiddenMapPos to basePos over MAP_APPEAR_TIME; only the
		// instant path subscribes to ISLAND_DATA.
		if (!instant)
		{
			mapWindow.anchoredPosition = hiddenMapPos;
			mapWindow.DOAnchorPos(basePos, MAP_APPEAR_TIME).SetEase(Ease.OutQuad);
		}
		else
		{
			mapWindow.anchoredPosition = basePos;
			SingletonTemplate<ObserverEngine>.instance.AddListener("ISLAND_DATA", this);
		}
		SingletonTemplate<ObserverEngine>.instance.AddListener("IN_GAME_DAY_TIMER", this);

		// The ship icon is restored from its saved map position, and the camera snaps to it
		// instantly.
		shipImage.rectTransform.anchoredPosition = Profile.getInstance().activeSession.getPlayerShip().mapPosition;
		FocusMap(shipImage.rectTransform.anchoredPosition, true, true);

		// Pooled children are returned first so that repeated Show calls do not stack duplicate
		// icons and markers.
		Util.ReturnAllChildren(mapPointContainer.transform);
		Util.ReturnAllChildren(mapPointOverlayContainer);
		Util.ReturnAllChildren(fogOverlayContainer);

		Profile profile = Profile.getInstance();
		// Loads the session's reveal map into the fog, passed by reference.
		fogOfWar.LoadRevealMap(ref profile.activeSession.currentMap.revealMap);

		islands.Clear();

		// i is the index in currentMap.islands; it becomes MapIcon.id and is what the callbacks
		// later receive.
		for (int i = 0; i < profile.activeSession.currentMap.islands.Count; i++)
		{
			// HiddenTreasure islands appear only when the session has all three flags G1, G2 and
			// G3; otherwise no icon is made.
			if (profile.activeSession.currentMap.islands[i].islandType == IslandMapStruct.IslandType.HiddenTreasure &&
			!(profile.activeSession.hasFlag("G1") && profile.activeSession.hasFlag("G2") && profile.activeSession.hasFlag("G3")))
				continue;

			GameObject islandUi = IxnenexPoolManager.Create(mapPoint, Vector3.zero, Quaternion.identity);
			islandUi.transform.SetParent(mapPointContainer.transform);
			RectTransform rt = islandUi.transform.GetComponent<RectTransform>();
			rt.anchoredPosition = new Vector2(
				profile.activeSession.currentMap.islands[i].mapPos.x,
				profile.activeSession.currentMap.islands[i].mapPos.y);

			// Unvisited islands show the None icon, and their real type appears only after a
			// visit. The five callbacks wire hover, trigger and click events back to this window.
			islandUi.GetComponent<MapIcon>().Init(
				i,
				profile.activeSession.currentMap.islands[i].name,
				getIcon(profile.activeSession.currentMap.islands[i].visited ?
				profile.activeSession.currentMap.islands[i].islandType : IslandMapStruct.IslandType.None),
				OnMapPointEntry,
				OnMapPointLeave,
				OnMapPointSelected,
				OnMapPointDeselected,
				OnIslandClick);

			islands.Add(islandUi);

			// Quest target marks go into the fog overlay 21 units below the island position.
			if (profile.activeSession.IsQuestTarget(i))
			{
				GameObject mark = null;


				if (profile.activeSession.currentMap.islands[i].islandType == IslandMapStruct.IslandType.Wisemen ||
					profile.activeSession.currentMap.islands[i].islandType == IslandMapStruct.IslandType.HugeFish)
				{
					mark = IxnenexPoolManager.Create(starMarkPrefabFollowing, Vector3.zero, Quaternion.identity);
					mark.GetComponent<ObjectFollower>().Init(islandUi);
				}
				else
				{
					mark = IxnenexPoolManager.Create(starMarkPrefab, Vector3.zero, Quaternion.identity);
				}

				mark.transform.SetParent(fogOverlayContainer);
				mark.transform.localScale = Vector3.one;
				RectTransform rtMark = mark.transform.GetComponent<RectTransform>();
				rtMark.anchoredPosition = new Vector2(
					profile.activeSession.currentMap.islands[i].mapPos.x,
					profile.activeSession.currentMap.islands[i].mapPos.y - 21);
			}

			// Owned islands get a marker under the icon, offset down by the icon's height.
			if (profile.activeSession.currentMap.islands[i].ownership == IslandMapStruct.Ownership.ByPlayer)
			{
				GameObject ownerMark = IxnenexPoolManager.Create(ownedIslandPrefab, Vector3.zero, Quaternion.identity);
				ownerMark.transform.SetParent(mapPointOverlayContainer);
				ownerMark.transform.localScale = Vector3.one;
				RectTransform rtOwnMark = ownerMark.transform.GetComponent<RectTransform>();
				rtOwnMark.anchoredPosition = new Vector2(
					profile.activeSession.currentMap.islands[i].mapPos.x,
					profile.activeSession.currentMap.islands[i].mapPos.y - rt.sizeDelta.y);
			}

			// The win condition is optional; when present, each island it reports as a goal gets a
			// main objective marker.
			if (profile.activeSession.currentMap.gamemodeSettings.wincondition != null)
				if (profile.activeSession.currentMap.gamemodeSettings.wincondition.IsGoalIsland(profile.activeSession, profile.activeSession.currentMap.islands[i], true))
				{
					GameObject mainIslandMarker = IxnenexPoolManager.Create(mainObjectiveIslandPrefab, Vector3.zero, Quaternion.identity);
					mainIslandMarker.transform.SetParent(mapPointOverlayContainer);
					mainIslandMarker.transform.localScale = Vector3.one;
					RectTransform mainRt = mainIslandMarker.transform.GetComponent<RectTransform>();
					mainRt.anchoredPosition = new Vector2(
						profile.activeSession.currentMap.islands[i].mapPos.x,
						profile.activeSession.currentMap.islands[i].mapPos.y - rt.sizeDelta.y);
				}

			if (profile.activeSession.currentMap.islands[i].islandType == IslandMapStruct.IslandType.Bank)
			{
				// Assumes a bank island's first tile is a BankTileStruct. A negative investment,
				// with a small tolerance so rounding around zero does not count, adds the bank
				// target marker.
				if (((BankTileStruct)profile.activeSession.currentMap.islands[i].tiles[0]).investment < -0.00001f)
				{
					GameObject bankIndicator = IxnenexPoolManager.Create(bankTargetPrefab, Vector3.zero, Quaternion.identity);
					bankIndicator.transform.SetParent(fogOverlayContainer);
					bankIndicator.transform.localScale = Vector3.one;
					RectTransform bankRt = bankIndicator.transform.GetComponent<RectTransform>();
					bankRt.anchoredPosition = new Vector2(
						profile.activeSession.currentMap.islands[i].mapPos.x,
						profile.activeSession.currentMap.islands[i].mapPos.y - 21);
				}
			}

			if (profile.activeSession.currentMap.islands[i].islandType == IslandMapStruct.IslandType.HugeFish)
			{
				// A HugeFish island in the right-most tenth of the map is hidden by zero scale;
				// for a map 2000 wide that means x of at least 1800. ScrollCameraBy skips icons
				// with scale 0.1 or less, so it cannot be picked with the gamepad either.
				if (profile.activeSession.currentMap.islands[i].mapPos.x >= profile.activeSession.currentMap.GetMapW() * 0.9f)
					islandUi.transform.localScale = Vector3.zero;
			}
		}

		// One stacking counter per map island, indexed by map index in Receive; the counters start
		// at zero for each Show.
		messageYIndex = new int[profile.activeSession.currentMap.islands.Count];
		pointIndex = 0;
		RefreshIndicator();

		// true forces a full rebuild of caravan lines and ship icons.
		UpdateCaravanInfo(true);

		// In caravan office mode the background dims and the player ship and its pointer are
		// hidden; outside it, listeners get the unused caravan count.
		if (caravanOfficeModeHideEnabled)
		{
			Util.FadeColor(gameObject.GetComponent<Image>(), BUTTON_PRESS_DELAY, new Color(0, 0, 0, 0), new Color(0, 0, 0, 0.5f), true, null);
			shipImage.gameObject.SetActive(false);

			if (toShipPointer != null)
				toShipPointer.gameObject.SetActive(false);
		}
		else
		{
			SendCaravanStatusMessage();
		}

		// With a caravan, SetCaravanData switches to CaravanOverview. Without one, objective
		// pointers are attached to the ship icon for each quest that has a target island.
		if (selectedCaravan != null)
		{
			SetCaravanData(selectedCaravan, selectedCaravanColorIdx);
		}
		else
		{
			Util.ReturnAllChildren(shipImage.transform);
			foreach(QuestGenerator.Quest q in Profile.getInstance().activeSession.questList)
			{
				if (q.GetTargetIslandId() == -1) continue;
				GameObject op = IxnenexPoolManager.Create(objectivePointerPrefab, Vector3.zero, Quaternion.identity);
				op.transform.SetParent(shipImage.transform);
				op.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
				op.GetComponent<ObjectivePointer>().Init(getIslandWithid(q.GetTargetIslandId()), false, MAP_APPEAR_TIME, 500);
			}

			SetMapMode(MapMode.Navigation);

			// Only the first bank building found is checked; a negative investment adds a pointer
			// from the ship toward that bank's island.
			var allBanks = Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("ixnenex_bank", -1);
			if (allBanks.Count > 0 && ((BankTileStruct)allBanks[0].tiles[0]).investment < -0.00001f)
			{
				GameObject op = IxnenexPoolManager.Create(objectivePointerPrefab, Vector3.zero, Quaternion.identity);
				op.transform.SetParent(shipImage.transform);
				op.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
				op.GetComponent<ObjectivePointer>().Init(getIslandWithid(allBanks[0].islandId), false, MAP_APPEAR_TIME, 500);
			}

			// A new pointer toward the ship is placed in the fog overlay each Show; the one from
			// an earlier Show was returned with fogOverlayContainer's children. Update moves it to
			// the cursor or the screen centre.
			toShipPointer = IxnenexPoolManager.Create(objectivePointerPrefab, Vector3.zero, Quaternion.identity);
			toShipPointer.transform.SetParent(fogOverlayContainer);
			toShipPointer.gameObject.SetActive(true);
			toShipPointer.GetComponent<ObjectivePointer>().Init(shipImage.gameObject, true, 2f, 1000f);
		}
	}

	/// <summary>
	/// Binds the caravan menu to a caravan, or with null returns to navigation. For a caravan, it
	/// finds the caravan by reference in the office lists, reuses or creates its ship icon, and
	/// moves the caravan selector onto that icon.
	/// </summary>
	public void SetCaravanData(ShipData _caravan, int selectedCaravanColorIdx = -1)
	{

		// The colour is applied to targetCross while it is hidden; SetMapMode decides later
		// whether it is shown.
		if (selectedCaravanColorIdx != -1)
		{
			targetCross.gameObject.SetActive(true);
			targetCross.color = UILookup.instance.caravanColors[selectedCaravanColorIdx];
			targetCross.gameObject.SetActive(false);
		}
		selectedCaravan = _caravan;
		if (selectedCaravan == null)
		{
			caravanSelector.DOComplete();
			caravanSelector.DOFade(0, BUTTON_PRESS_DELAY).OnComplete(() => { caravanSelector.gameObject.SetActive(false); });
			SetMapMode(MapMode.Navigation);
		}
		else
		{
			SetMapMode(MapMode.CaravanOverview);
			PopulateCaravanMenu(selectedCaravan, true);
			GameObject selection = null;
			if (caravanOffices != null)
			{
				for (int i = 0; i < caravanOffices.Count && selection == null; i++)
				{
					// officeIndex counts caravans within office i, so the key is
					// caravanLookupId(office position, caravan position).
					int officeIndex = 0;
					foreach (ShipData c in caravanOffices[i].availableShipList)
					{
						if (c == selectedCaravan)
						{
							// A caravan with no route points is placed at its office island before
							// its icon is built.
							if (selectedCaravan.activeCaravanRoute == null || selectedCaravan.activeCaravanRoute.routePoints.Count < 1)
							{
								selectedCaravan.mapPosition = Profile.getInstance().activeSession.currentMap.islands[caravanOffices[i].islandId].mapPos;
							}
							if (caravanShips.ContainsKey(caravanLookupId(i, officeIndex)))
							{
								selection = caravanShips[caravanLookupId(i, officeIndex)];
								break;
							}
							else
							{
								// The caravan's position within the office also picks its sprite
								// and colour.
								selection = createCaravanShip(selectedCaravan, officeIndex);
								caravanShips.Add(caravanLookupId(i, officeIndex), selection);
								break;
							}
						}
						officeIndex++;
					}
				}
			}
			if (selection != null)
			{
				ShowSelector(caravanSelector);
				caravanSelector.gameObject.transform.position = selection.transform.position;
			}
		}
	}

	/// <summary>
	/// The office list is rebuilt when the structure changed or on first use; otherwise the cached
	/// list is reused. Listeners hear the unused caravan count only after structural changes.
	/// </summary>
	public void UpdateCaravanInfo(bool addedRemovedPoints)
	{		
		if (addedRemovedPoints || caravanOffices == null)
		{
			List<IslandTileStruct> buildings = Profile.getInstance().activeSession.currentMap.getAllBuildingsOfType("ixnenex_caravan_office");
			caravanOffices = new List<ShippingOfficeTileStruct>();
			for (int i = 0; i < buildings.Count; i++)
				caravanOffices.Add((ShippingOfficeTileStruct)buildings[i]);
		}

		RefreshCaravanPoints(caravanOffices, addedRemovedPoints);

		if (addedRemovedPoints)
		{
			SendCaravanStatusMessage();
		}
	}

	/// <summary>
	/// Combines office and caravan positions into one key, for example office 2 and caravan 3 give
	/// 203. Keys stay distinct only while every office holds fewer than 100 caravans.
	/// </summary>
	int caravanLookupId(int officeIndex, int caravanindex)
	{
		return officeIndex * 100 + caravanindex;
	}

	/// <summary>
	/// Builds a caravan icon in the caravan overlay. The sprite is chosen by colorShipIdx and sized
	/// at twice its texture, for example 24x16 becomes 48x32. It starts at the ship's saved map
	/// position.
	/// </summary>
	GameObject createCaravanShip(ShipData ship, int colorShipIdx)
	{
		GameObject shipObject = IxnenexPoolManager.CreateAndRescale(caravanShipPrefab, Vector3.zero, Quaternion.identity);
		shipObject.GetComponent<Image>().sprite = UILookup.instance.caravanSprites[colorShipIdx];
		shipObject.transform.SetParent(caravanOverlayContainer);
		shipObject.GetComponent<Image>().rectTransform.sizeDelta =
				new Vector2(UILookup.instance.caravanSprites[colorShipIdx].texture.width * 2,
				UILookup.instance.caravanSprites[colorShipIdx].texture.height * 2);
		shipObject.transform.localScale = Vector3.one;
		shipObject.GetComponent<CaravanMapShip>().Init(ship, this, colorShipIdx);
		shipObject.transform.GetComponent<RectTransform>().anchoredPosition = ship.mapPosition;

		return shipObject;
	}

	/// <summary>
	/// With addedRemovedPoints true, clears and rebuilds every route line and ship icon. With
	/// false, only moves existing icons, so every caravan with a route must already have an entry
	/// in caravanShips, or the dictionary lookup throws.
	/// </summary>
	public void RefreshCaravanPoints(List<ShippingOfficeTileStruct> shippingOfficeList, bool addedRemovedPoints)
	{

		if (addedRemovedPoints)
		{
			Util.ReturnAllChildren(caravanOverlayContainer);
			caravanShips.Clear();
			lineRenderers.Clear();
		}

		for (int i = 0; i < shippingOfficeList.Count; i++)
		{
			int officeIndex = 0;
			foreach (ShipData c in shippingOfficeList[i].availableShipList)
			{
				if (c.HasRoute())
				{
					GameObject shipObject = null;
					if (addedRemovedPoints)
					{
						GameObject lr = IxnenexPoolManager.CreateAndRescale(caravanLineRendererPrefab, Vector3.zero, Quaternion.identity);
						lr.transform.SetParent(caravanOverlayContainer);
						lr.transform.localScale = Vector3.one;
						((RectTransform)lr.transform).offsetMax = Vector2.zero;
						((RectTransform)lr.transform).offsetMin = Vector2.zero;
						AnimatedLineRenderer ar = lr.GetComponent<AnimatedLineRenderer>();
						// Line colour is picked by the caravan's position within its office,
						// matching its ship sprite.
						ar.color = UILookup.instance.caravanColors[officeIndex];
						List<Vector2> list = new List<Vector2>();
						// Each route point is drawn at the bottom edge of its island icon, which
						// is the anchored position minus the icon height. getIslandWithid must
						// find every route island.
						foreach (ShipRoute.RoutePoint p in c.activeCaravanRoute.routePoints)
						{
							RectTransform temp = (RectTransform)getIslandWithid(p.targetIslandId).transform;
							list.Add(temp.anchoredPosition + new Vector2(0, -temp.sizeDelta.y));
						}
						ar.points = list;
						ar.Refresh();
						lineRenderers.Add(caravanLookupId(i, officeIndex), ar);

						shipObject = createCaravanShip(c, officeIndex);
						caravanShips.Add(caravanLookupId(i, officeIndex), shipObject);

					}
					else
					{
						shipObject = caravanShips[caravanLookupId(i, officeIndex)];
					}
					shipObject.transform.GetComponent<RectTransform>().anchoredPosition = c.mapPosition;
				}
				officeIndex++;
			}
		}
	}

	/// <summary>
	/// Linear scan that maps each icon's MapIcon.id to the map's islandId; it returns null when no
	/// icon matches, for example for a skipped HiddenTreasure island.
	/// </summary>
	public GameObject getIslandWithid(int id)
	{
		GameSession session = Profile.getInstance().activeSession;
		for (int i = 0; i < islands.Count; i++)
		{
			if (session.currentMap.islands[islands[i].GetComponent<MapIcon>().id].islandId == id)
				return islands[i];
		}

		return null;
	}

	public void RenderCaravanPoint()
	{

	}

	public MapMode GetMapMode()
	{
		return currentMapMode;
	}

	/// <summary>
	/// Always hides the visit button, even when the mode does not change. On a real change it
	/// clears the gamepad caravan pick. The target cross shows in CaravanIslandChoice and Locked,
	/// and CaravanIslandChoice also re-registers this menu with MenuManager.
	/// </summary>
	public void SetMapMode(MapMode newMapMode)
	{
		visitButton.gameObject.SetActive(false);

		if (currentMapMode != newMapMode)
		{
			currentMapMode = newMapMode;
			Debug.Log("Set map mode to " + newMapMode);
			caravanSelectedIslandIndex = -1;
			switch (currentMapMode)
			{
				case MapMode.CaravanIslandChoice:
					MenuManager.AttemptOpen(this);
					targetCross.gameObject.SetActive(true);
					break;
				case MapMode.Locked:
					targetCross.gameObject.SetActive(true);
					break;
				default:
					targetCross.gameObject.SetActive(false);
					break;
			}
		}
	}

	/// <summary>
	/// closing blocks DisableIslandInfo and the caravan controls while the panel slides down to the
	/// hidden y, keeping its current x; MenuManager is told to close only when the slide ends.
	/// </summary>
	public void Hide()
	{
		closing = true;
		targetCross.gameObject.SetActive(false);
		Util.FadeColor(gameObject.GetComponent<Image>(), MAP_APPEAR_TIME, new Color(0, 0, 0, 0), new Color(0, 0, 0, 0.5f), true, null);
		mapWindow.DOAnchorPos(new Vector2(mapWindow.anchoredPosition.x, hiddenMapPos.y), MAP_APPEAR_TIME).SetEase(Ease.InQuad).OnComplete(() =>
		{
			hiddenMapPos = new Vector2(mapWindow.anchoredPosition.x, hiddenMapPos.y);
			MenuManager.AttemptClose(this);
		});

	}


	// Use this for initialization
	void Start()
	{
		// Rewired player 0 supplies every axis and button read here, so Update relies on Start
		// having run.
		inputHandler = ReInput.players.GetPlayer(0);
	}


	/// <summary>
	/// Picks a pivot from the ship's position as a fraction of the map size, clamped to 0.45 to
	/// 0.75 horizontally and 0.25 to 0.75 vertically, then scales the map to half size around it.
	/// For example, a ship at x=200 on a map 1000 wide gives 0.2, which clamps to 0.45.
	/// </summary>
	void Upscale()
	{
		float pivotx = ((RectTransform)shipImage.transform).anchoredPosition.x / mapWindow.sizeDelta.x;
		float pivoty = ((RectTransform)shipImage.transform).anchoredPosition.y / mapWindow.sizeDelta.y;
		if (pivotx < 0.45f)
			pivotx = 0.45f;
		else if (pivotx > 0.75f)
			pivotx = 0.75f;

		if (pivoty < 0.25f)
			pivoty = 0.25f;
		else if (pivoty > 0.75f)
			pivoty = 0.75f;

		// The old anchored position is saved so Downscale can restore it after the anchors change.
		lastPos = ((RectTransform)mapPointContainer.transform.parent).anchoredPosition;
		((RectTransform)mapPointContainer.transform.parent).pivot = new Vector2(pivotx, pivoty);
		((RectTransform)mapPointContainer.transform.parent).anchorMin = new Vector2(0.5f, 0.5f);
		((RectTransform)mapPointContainer.transform.parent).anchorMax = new Vector2(0.5f, 0.5f);
		((RectTransform)mapPointContainer.transform.parent).anchoredPosition = new Vector2(0, 0);
		mapPointContainer.transform.parent.DOScale(Vector3.one * 0.5f, 0.15f);
	}

	/// <summary>
	/// Reverses Upscale: bottom-left pivot and anchors, the saved position, and full scale over
	/// 0.15 s.
	/// </summary>
	void Downscale()
	{
		((RectTransform)mapPointContainer.transform.parent).pivot = new Vector2(0, 0);
		((RectTransform)mapPointContainer.transform.parent).anchorMin = new Vector2(0, 0);
		((RectTransform)mapPointContainer.transform.parent).anchorMax = new Vector2(0, 0);
		((RectTransform)mapPointContainer.transform.parent).anchoredPosition = lastPos;
		mapPointContainer.transform.parent.DOScale(Vector3.one, 0.15f);
	}
	/// <summary>
	/// Map island index under the indicator that NavigateMap moves; Show resets it to 0.
	/// </summary>
	public int pointIndex = 0;
	/// <summary>
	/// Extra speed added to speedFactor while shipIcreasePercentageTime is positive; getShipSpeed
	/// zeroes it once the time runs out.
	/// </summary>
	[HideInInspector] public float bonusShipSpeedIncreasePercentage = 0f;
	/// <summary>
	/// Remaining seconds of the speed bonus; getShipSpeed subtracts Time.deltaTime on each call.
	/// </summary>
	[HideInInspector] public float shipIcreasePercentageTime = 0f;
	Vector3 lastPos;
	/// <summary>
	/// Decremented by unscaled time in ScrollCameraBy; the gamepad hover search runs whenever it is
	/// at or below zero.
	/// </summary>
	float lastGamepadSelectionCheck = 0f;
	const float GAMEPAD_HOVER_CHECK_INTERVAL = 0.01f;

	// Update is called once per frame
	void Update()
	{
		// Flying texts set floatMsgTimer to 0.1; once it drops below zero, the per-island stacking
		// offsets reset so the next batch starts at the island again.
		if (floatMsgTimer >= 0)
		{
			floatMsgTimer -= Time.deltaTime;
			if (floatMsgTimer < 0)
			{
				for(int i = 0; i < messageYIndex.Length; i++)
				{
					messageYIndex[i] = 0;
				}
			}
		}
		// While a caravan is selected, caravan controls replace ship movement and the ship pointer
		// update.
		if (selectedCaravan != null)
		{
			HandleCaravanControls();
		}
		else
		{
			if (toShipPointer != null)
			{
				if (SingletonTemplate<ControllerEngine>.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
				{
					toShipPointer.transform.position = Input.mousePosition;
				}
				else
				{
					// With a gamepad, the pointer stays at the screen centre, which is where the
					// camera focus sits.
					toShipPointer.transform.position = Camera.main.ViewportToScreenPoint(new Vector3(0.5f, 0.5f));
				}
			}
			HandleMovementControls();
		}
		HandleCameraControls();
		// Random map events are only considered in Navigation mode.
		if (currentMapMode == MapMode.Navigation)
			eventFactory.EvaluateSpawnNecessity(this, shipImage.rectTransform);
	}

	/// <summary>
	/// Caravan overview swaps the caravan menu for hover info and lets cancel close the map in
	/// office mode. Caravan island choice lets the gamepad jump between islands by stick direction
	/// or the mouse hover islands, and routes confirm, special and cancel buttons to the caravan
	/// menu.
	/// </summary>
	public void HandleCaravanControls()
	{
		if (currentMapMode == MapMode.CaravanOverview)
		{
			if (!closing)
			{
				// Cancel hides the whole map only when this window is the top menu and it was
				// opened from a caravan office.
				if (MenuManager.currentManager.getCurrentMenu() == this && caravanOfficeModeHideEnabled && inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName()))
				{
					Hide();
				}

				// Hovering an island temporarily replaces the caravan menu with island info; the
				// menu is restored once the hover ends.
				if (getCurrentMouseSelection() != -1)
				{
					caravanMenu.gameObject.SetActive(false);
					DisplayIslandInfo(getCurrentMouseSelection());
				}
				else if (!caravanMenu.gameObject.activeInHierarchy)
				{
					caravanMenu.gameObject.SetActive(true);
					PopulateCaravanMenu(selectedCaravan, false);
				}
			}
		}
		else if (currentMapMode == MapMode.CaravanIslandChoice)
		{
			if (!closing)
			{
				// Input counts only while the caravan menu or this window is the top menu.
				if ((MenuManager.currentManager.getCurrentMenu() == caravanMenu.menu || MenuManager.currentManager.getCurrentMenu() == this))
				{
					if (SingletonTemplate<ControllerEngine>.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.GAMEPAD)
					{
						float vertical = inputHandler.GetAxis(PlayerInputAxes.GetVMovementAxis());
						float horizontal = inputHandler.GetAxis(PlayerInputAxes.GetHMovementAxis());

						// The stick must pass 0.33 on either axis, and at least 0.33 s must have
						// passed since the last jump.
						if (Mathf.Abs(horizontal) > 0.33f || Mathf.Abs(vertical) > 0.33f)
						{
							if (Time.realtimeSinceStartup - lastSelectionTime > GAMEPAD_SELECTION_DELAY)
							{
								targetCross.gameObject.SetActive(true);
								// Stick angle in degrees: 0 is right and 90 is up.
								float targetAngle = Mathf.Atan2(vertical, horizontal) * Mathf.Rad2Deg;
								int idx = -1;
								// Picks the island nearest the target cross among those within 45
								// degrees of the stick direction, excluding the current pick. With
								// the stick pushed right, an island at 30 degrees qualifies and
								// one at 60 degrees does not.
								for (int i = 0; i < islands.Count; i++)
								{
									float distFromCenter = Mathf.Atan2(islands[i].transform.position.y - targetCross.transform.position.y, islands[i].transform.position.x - targetCross.transform.position.x) * Mathf.Rad2Deg;
									if (idx == -1 || Vector2.Distance(islands[i].transform.position, targetCross.transform.position) < Vector2.Distance(islands[idx].transform.position, targetCross.transform.position))
									{
										if (Mathf.Abs(Mathf.DeltaAngle(distFromCenter, targetAngle)) < 45 && i != caravanSelectedIslandIndex)
										{
											idx = i;
										}
									}
								}

								if (idx != -1 && idx != caravanSelectedIslandIndex)
								{
									FocusIslandWithGamepad(idx);
								}
							}
						}
						// Confirm hands the gamepad pick to the caravan menu.
						if (inputHandler.GetButtonDown(PlayerInputAxes.GetConfirmButtonName()) && caravanSelectedIslandIndex != -1)
						{
							caravanMenu.SetActiveIsland(caravanSelectedIslandIndex);
						}

						if (inputHandler.GetButtonDown(PlayerInputAxes.GetXSpecialButtonName()))
						{
							ShowQuickNavMenu();
						}
						else if(inputHandler.GetButtonDown(PlayerInputAxes.GetL1SpecialName()))
						{
							caravanMenu.priceComparer.Show(selectedCaravan.mapPosition, this);
						}

						// With no island picked, the caravan menu is kept visible.
						if (caravanSelectedIslandIndex == -1 && !caravanMenu.gameObject.activeInHierarchy)
						{
							caravanMenu.gameObject.SetActive(true);
							PopulateCaravanMenu(selectedCaravan, false);
						}
					}
					else
					{
						if (SingletonTemplate<ControllerEngine>.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
						{
							if (getCurrentMouseSelection() != -1)
							{
								caravanMenu.gameObject.SetActive(false);
								DisplayIslandInfo(getCurrentMouseSelection());
								MarkIsland(getCurrentMouseSelection());
							}
							else if (!caravanMenu.gameObject.activeInHierarchy)
							{
								caravanMenu.gameObject.SetActive(true);
								PopulateCaravanMenu(selectedCaravan, false);
							}
						}
					}
					// Cancel repopulates the caravan menu with reset set to true.
					if (inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName()))
					{
						PopulateCaravanMenu(selectedCaravan, true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Scrolls the camera by a direction with acceleration: while an axis is held, its ratio grows
	/// by 300 per second, and speed is dx times (300 + ratio). After holding for 1 s the map moves
	/// 600 units per second. With a gamepad, it then looks for a visited island near the new focus.
	/// </summary>
	void ScrollCameraBy(bool accumulateRatio, float dx, float dy)
	{
		if (accumulateRatio)
		{
			if (Mathf.Abs(dx) > 0.1f)
				xScrollRatio += SCROLLING_PER_SEC * Time.deltaTime;
			else
				xScrollRatio = 0f;
			if (Mathf.Abs(dy) > 0.1f)
				yScrollRatio += SCROLLING_PER_SEC * Time.deltaTime;
			else
				yScrollRatio = 0f;
		}
		// centerOnPoint is false, so the shifted anchored position is used as is, and rawFocusPos
		// is derived back from it.
		FocusMap(mapDisplay.anchoredPosition + new Vector2(
				dx * (SCROLLING_PER_SEC + xScrollRatio) * Time.deltaTime,
				dy * (SCROLLING_PER_SEC + yScrollRatio) * Time.deltaTime), false, true);

		// The FocusMap call above has already cleared
		// currentAnticipatedIslandSelectionWithGamepad, so each search starts from -1.
		if (SingletonTemplate<ControllerEngine>.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.GAMEPAD)
		{
			lastGamepadSelectionCheck -= Time.unscaledDeltaTime;
			if (lastGamepadSelectionCheck <= 0)
			{
				bool foundSelection = false;
				float lookup = 999;
				for(int i = 0; i < islands.Count; i++)
				{
					// Icons scaled to 0.1 or less, such as the hidden HugeFish, are ignored.
					if(islands[i].transform.localScale.x > 0.1f) {
						
						float d = Vector2.Distance(rawFocusPos, islands[i].transform.GetComponent<RectTransform>().anchoredPosition);
						// The scan stops at the first icon in list order within 75 units of the
						// focus. If that island is unvisited, the search ends with no selection.
						if(d < 75.0f && d < lookup) {
							MapIcon mi = islands[i].gameObject.GetComponent<MapIcon>();
							if (mi != null)
							{
								if(mi.id == currentAnticipatedIslandSelectionWithGamepad || !Profile.getInstance().activeSession.currentMap.islands[mi.id].visited) {
									break;
								}
								lookup = d;
								foundSelection = true;
								currentAnticipatedIslandSelectionWithGamepad = mi.id;
								break;
							}
						}
					}
				}
				// A find focuses the island in caravan island choice, or shows its info in
				// navigation; no find clears the selection.
				if (foundSelection)
				{
					if (currentMapMode == MapMode.CaravanIslandChoice)
					{
						FocusIslandWithGamepad(currentAnticipatedIslandSelectionWithGamepad);
					}
					else if (currentMapMode == MapMode.Navigation)
					{
						DisplayIslandInfo(currentAnticipatedIslandSelectionWithGamepad);
					}
				}
				else
				{
					currentAnticipatedIslandSelectionWithGamepad = -1;
				}
			}
		}
	}

	/// <summary>
	/// Mouse mode drags the map or scrolls at screen edges; gamepad mode uses the right stick.
	/// Finally, mapDisplay eases toward targetCameraFocus.
	/// </summary>
	public void HandleCameraControls()
	{
		if (SingletonTemplate<ControllerEngine>.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
		{
			if (isMouseDown)
			{
				// Dragging moves the map by half the mouse movement since the press; dragging 100
				// px right moves the target 50 units right.
				FocusMap(mousePressMapPos + ((Vector2)Input.mousePosition - mousePressStartPos) / 2, false, true);
			}
			else
			{
				Vector2 mpos = Input.mousePosition;
				float dx = mpos.x / Screen.width;
				float dy = mpos.y / Screen.height;
				PointerEventData ped = new PointerEventData(EventSystem.current);
				ped.pointerId = PointerInputModule.kMouseLeftId;
				ped.position = Input.mousePosition;
				Vector2 p = Camera.main.ScreenToViewportPoint(Input.mousePosition);
				// A pointer outside the viewport returns before the easing step below, so the map
				// holds still that frame.
				if (p.x < 0 || p.x > 1 || p.y < 0 || p.y > 1)
				{
					return;
				}
				else
				{
					var inputOverObjects = new List<RaycastResult>();
					EventSystem.current.RaycastAll(ped, inputOverObjects);
					// Edge scrolling only applies when the topmost raycast hit is tagged map_part,
					// so hovering UI panels never scrolls the map.
					if (inputOverObjects.Count > 0)
					{
						if (inputOverObjects[0].gameObject.tag == "map_part")
						{
							// Scrolls within the top 8% of the screen, or the bottom 8%, which
							// becomes 22% when the bottom ship menu is open. Negative dy moves
							// mapDisplay down, bringing the upper part of the map into view.
							if (dy > 0.92f)
							{
								ScrollCameraBy(true, 0, -1);
							}
							else if (dy < (Profile.getInstance().activeSession.preferences.bottomShipMenuOpen ? 0.22f : 0.08f))
							{
								ScrollCameraBy(true, 0, 1);
							}
							else
							{
								yScrollRatio = 0;
							}

							// The right margin widens to 30% while the island info panel is open,
							// and the left margin is 4%.
							if (dx > (islandInfoDisplay.gameObject.activeInHierarchy ? 0.7f : 0.92f))
							{
								ScrollCameraBy(true, -1, 0);
							}
							else if (dx < 0.04f)
							{
								ScrollCameraBy(true, 1, 0);
							}
							else
							{
								xScrollRatio = 0;
							}

							// Without edge scrolling, the stick is also read.
							if (xScrollRatio < float.Epsilon && yScrollRatio < float.Epsilon)
							{
								ScrollWithGamepad();
							}
						}

					}

				}

			}
		}
		else
		{
			ScrollWithGamepad();
		}
		// Moves at 300 units per second and stops within 1 unit of the target to avoid jitter.
		if(Vector2.Distance(targetCameraFocus, mapDisplay.anchoredPosition) > 1.0f) {
			mapDisplay.anchoredPosition = Vector2.MoveTowards(mapDisplay.anchoredPosition, targetCameraFocus, SCROLLING_PER_SEC * Time.deltaTime);
		}
	}
	/// <summary>
	/// Extra scroll speed that builds up while the same axis keeps scrolling; it resets to zero
	/// when that axis stops.
	/// </summary>
	float yScrollRatio = 0f;
	float xScrollRatio = 0f;
	const float SCROLLING_PER_SEC = 300;

	/// <summary>
	/// Reads the scroll axes with a 0.33 dead zone; under it, the axis and its acceleration reset.
	/// Axes are negated, so pushing right moves the map left and the view right. Cancel recentres
	/// on the ship when this is the top menu.
	/// </summary>
	public void ScrollWithGamepad()
	{
		float vertical = inputHandler.GetAxis(PlayerInputAxes.GetVScrollAxis());
		float horizontal = inputHandler.GetAxis(PlayerInputAxes.GetHScrollAxis());
		if (Mathf.Abs(vertical) < 0.33f)
		{
			vertical = 0;
			yScrollRatio = 0;
		}

		if (Mathf.Abs(horizontal) < 0.33f)
		{
			horizontal = 0;
			xScrollRatio = 0;
		}

		if (Mathf.Abs(vertical) > 0.33f || Mathf.Abs(horizontal) > 0.33f)
		{
			ScrollCameraBy(true, -horizontal, -vertical);
		}

		if(MenuManager.currentManager.getCurrentMenu() == this && inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName())) {
			FocusMap(shipImage.transform.GetComponent<RectTransform>().anchoredPosition, true, false);
		}
	}

	const float CAMERA_SPEED = 100;

	/// <summary>
	/// Set when the octopus encounter starts; movement input stays off until the scene changes.
	/// </summary>
	bool isBeingCaptured = false;
	/// <summary>
	/// Each frame, syncs the ship's saved position and offers a visit to the nearest island whose
	/// map point the ship is inside. It then handles confirm, tow, quick-nav and recentre buttons,
	/// and finally moves the ship or fast-forwards.
	/// </summary>
	public void HandleMovementControls()
	{
		if (isBeingCaptured) return;

		if (visitButton.isActiveAndEnabled)
		{
			// Holding Ctrl hides the visit button by zero scale while leaving it active.
			if (
				inputHandler.controllers.Keyboard.GetKey(KeyCode.LeftControl) || inputHandler.controllers.Keyboard.GetKeyDown(KeyCode.RightControl)
				)
			{
				visitButton.transform.localScale = Vector3.zero;
			}
			else
			{
				visitButton.transform.localScale = Vector3.one;
			}
		}

		if (MenuManager.currentManager.getCurrentMenu() == this)
		{
			// The icon position is written back to ships[0] every frame, so a scene change saves
			// where the ship is.
			Profile.getInstance().activeSession.ships[0].mapPosition = shipImage.rectTransform.anchoredPosition;
			if (!loading && !towing)
			{
				if (activeMapPoints.Count > 0 || getCurrentMouseSelection() != -1)
				{
					Profile profile = Profile.getInstance();
					int candidateIdx = -1;
					// The candidate is the island in activeMapPoints whose map position is nearest
					// the ship; with islands 40 and 90 units away, the one 40 units away wins.
					if (activeMapPoints.Count > 0)
					{
						candidateIdx = activeMapPoints[0];
						for (int i = 1; i < activeMapPoints.Count; i++)
						{
							if (Vector2.Distance(profile.activeSession.currentMap.islands[activeMapPoints[i]].mapPos, shipImage.rectTransform.anchoredPosition) < Vector2.Distance(profile.activeSession.currentMap.islands[candidateIdx].mapPos, shipImage.rectTransform.anchoredPosition))
							{
								candidateIdx = activeMapPoints[i];
							}
						}
					}

					// The visit button shows over the candidate only when nothing else is selected
					// or the selection is the same island. A different hover or gamepad pick shows
					// that island's info instead and clears activeSelection.
					if (getCurrentIslandSelection() == -1 || getCurrentIslandSelection() == candidateIdx)
					{
						visitButton.gameObject.SetActive(true);
						visitButton.transform.position = islands[candidateIdx].transform.position;
						// Subtracting (-w/2, 2h) shifts the button right by half the icon width
						// and down by twice its own height.
						visitButton.transform.GetComponent<RectTransform>().anchoredPosition -= new Vector2(-islands[candidateIdx].transform.GetComponent<RectTransform>().sizeDelta.x / 2, visitButton.image.rectTransform.sizeDelta.y*2);
						activeSelection = candidateIdx;
					}
					else
					{
						visitButton.gameObject.SetActive(false);
						activeSelection = -1;
						candidateIdx = getCurrentIslandSelection();

					}
					DisplayIslandInfo(candidateIdx);
                }

            }

			// Confirm visits the offered island unless towing. Otherwise, on a gamepad, it sails
			// to the island picked near the camera centre.
			if (inputHandler.GetButtonDown(PlayerInputAxes.GetConfirmButtonName()))
			{
				if (activeSelection != -1)
				{
					if (!towing)
						ConfirmVisit();
				}
				else if (SingletonTemplate<ControllerEngine>.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.GAMEPAD)
				{
					if (currentAnticipatedIslandSelectionWithGamepad != -1)
						OnIslandClick(currentAnticipatedIslandSelectionWithGamepad);
				}

			}
			else if (inputHandler.GetButtonDown(PlayerInputAxes.GetXSpecialButtonName()))
			{
				if (towButton.gameObject.activeInHierarchy)
				{
					TowToPort();
				}
				else
				{
					ShowQuickNavMenu();
				}
			}

			if (inputHandler.GetButton(PlayerInputAxes.GetL2SpecialName()))
			{
				FocusMap(shipImage.transform.GetComponent<RectTransform>().anchoredPosition, true, false);
			}
		}
		// Ship movement and fast-forward run only when this is the top menu and the NavigateMap
		// countdown has expired. The fast-forward button shows only on frames where the ship did
		// not move, and runs with L1+R1 held or while ffEnabled is set.
		if (ffButton != null && !loading)
		{
			if (lastButtonPress <= 0.01f && MenuManager.currentManager.getCurrentMenu() == this)
			{
				if (!MoveThroughMap())
				{
					ffButton.gameObject.SetActive(true);
					if ((inputHandler.GetButton(PlayerInputAxes.GetL1SpecialName()) && inputHandler.GetButton(PlayerInputAxes.GetR1SpecialName())) || ffEnabled)
					{
						TryFastForward();
					}
				}
				else
				{
					ffButton.gameObject.SetActive(false);
				}
			}
			else
			{
				lastButtonPress -= Time.deltaTime;
			}
		}
	}



	/// <summary>
	/// Turned on and off by FFEnable and FFDisable.
	/// </summary>
	bool ffEnabled = false;

	public void FFEnable()
	{
		ffEnabled = true;
	}

	public void FFDisable()
	{
		ffEnabled = false;
	}

	/// <summary>
	/// Runs game time at four times the frame delta and burns four times the frame's fuel unless
	/// freeFF is set. At 0.5 fuel per second and a 0.02 s frame, that is 0.04 fuel. When fuel runs
	/// out, it stops any travel and tries storage or a tow.
	/// </summary>
	public void TryFastForward()
	{
		ShipData playerShip = Profile.getInstance().activeSession.getPlayerShip();
		float fuelPerSecond = playerShip.getFuelConsumptionPerSecond(Profile.getInstance());
		if (playerShip.hasFuel() && !towing)
		{
			if(!Profile.getInstance().activeSession.sessionSettings.freeFF)
				playerShip.RemoveFuel(fuelPerSecond * Time.deltaTime * 4);
			AdvanceMoveTime(Time.deltaTime*4);
			if (!playerShip.hasFuel())
			{
				EmergencyFuel(true);
			}
		}
	}

	/// <summary>
	/// Serializable so islandIcons can be filled in the inspector.
	/// </summary>
	[Serializable]
	public struct MapPointImage
	{
		public IslandMapStruct.IslandType islandType;
		public Sprite uiIcon;
	}
	/// <summary>
	/// Last island shown by DisplayIslandInfo; -1 after DisableIslandInfo, so the next call always
	/// redraws.
	/// </summary>
	int lastInfoDisplayed = -1;

	/// <summary>
	/// Locked only shows the target cross; no other handling here checks for it.
	/// </summary>
	public enum MapMode { Navigation, CaravanOverview, CaravanIslandChoice, Locked }

	#region PUBLIC_MEMBER_FUNCTIONS
	/// <summary>
	/// The menu id is the GameObject's name; StartUnusedCaravan compares the top menu's id with
	/// "BottomMenu".
	/// </summary>
	public string GetId()
	{
		return gameObject.name;
	}
	public void MenuEnable(bool maximizing)
	{
		gameObject.SetActive(true);
	}
	/// <summary>
	/// When minimizing, the window stays active so it remains visible under the new menu.
	/// </summary>
	public void MenuDisable(bool minimizing)
	{
		if (!minimizing)
			gameObject.SetActive(false);
	}
	#endregion
	#region PRIVATE_MEMBER_FUNCTIONS
	/// <summary>
	/// Places the indicator at the pointIndex island with y negated, so mapPos (300, 400) gives
	/// (300, -400). It uses the profile cached in Awake.
	/// </summary>
	public void RefreshIndicator()
	{
		indicator.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(profile.activeSession.currentMap.islands[pointIndex].mapPos.x, -profile.activeSession.currentMap.islands[pointIndex].mapPos.y);
	}

	/// <summary>
	/// Countdown until the flying-text stacking counters reset; every message restarts it at 0.1.
	/// </summary>
	public float floatMsgTimer = 0f;
	/// <summary>
	/// Number of flying texts currently stacked per map island; each new text sits 48 canvas-scaled
	/// units above the previous one.
	/// </summary>
	public int[] messageYIndex;
	//This function handles map movement and UI. 
	public bool MoveThroughMap()
	{
		bool moved = false;
		float vertical = inputHandler.GetAxis(PlayerInputAxes.GetVMovementAxis());
		float horizontal = inputHandler.GetAxis(PlayerInputAxes.GetHMovementAxis());
		Vector2 inputAxis = new Vector2(horizontal, vertical);
		// Normalizing keeps diagonal input as fast as straight input: (1, 1) becomes about (0.71,
		// 0.71).
		inputAxis.Normalize();
		//Save the x postion of the spaceship
		float x = shipImage.transform.position.x;
		ShipData playerShip = Profile.getInstance().activeSession.getPlayerShip();
		bool finallyMoved = false;

		//If it's in "destination" mode, move to the dest mode instead of user input drive.
		if (isMovingTo && ((Mathf.Abs(inputAxis.x) < GAMEPAD_SELECTION_DELAY && Mathf.Abs(inputAxis.y)< GAMEPAD_SELECTION_DELAY) || !playerShip.hasFuel()))
		{
			playerShip.docked = false;
			// Speed in map units per second is multiplied by the canvas scale; at speed 100, scale
			// 0.5 and a 0.02 s frame, the step is 1 unit.
			shipImage.rectTransform.anchoredPosition = Vector2.MoveTowards(shipImage.rectTransform.anchoredPosition, moveTowards, getShipSpeed() * Time.deltaTime * mainCanvas.transform.localScale.x);
			AdvanceMoveTime(Time.deltaTime);
			moved = true;
			// Arrival within 1 unit ends the trip. A tow ends by entering the depot island that
			// TowToPort stored in activeSelection.
			if (Vector2.Distance(shipImage.rectTransform.anchoredPosition, moveTowards) < 1)
			{
				playerPathRenderer.gameObject.SetActive(false);
				isMovingTo = false;
				if (towing)
				{
					towing = false;
					ConfirmVisit();
				}
			}
			else
			{
				float fuelPerSecond = playerShip.getFuelConsumptionPerSecond(Profile.getInstance());
				// Fuel burns only when this is not a tow.
				if (playerShip.hasFuel() && !towing)
				{
					playerShip.RemoveFuel(fuelPerSecond * Time.deltaTime);
					if (!playerShip.hasFuel())
					{
						EmergencyFuel(true);
					}
				}
			}
			if (playerPathRenderer.gameObject.activeInHierarchy)
			{
				// The path's first point follows the ship, so the drawn line shrinks toward the
				// destination.
				playerPathRenderer.ChangePointIndex(0, shipImage.rectTransform.anchoredPosition.x, shipImage.rectTransform.anchoredPosition.y, 0);
			}
			if (towing)
			{
				FocusMap(shipImage.transform.GetComponent<RectTransform>().anchoredPosition, true, false);
			}
		}
		//Else, in movement mode. Move as command by the user.
		else if (playerShip.hasFuel())
		{
			isMovingTo = false;
			// Manual movement needs a raw axis past 0.33. Time advances and moving is reported
			// even when the step is blocked at the map edge.
			if (Mathf.Abs(vertical) > GAMEPAD_SELECTION_DELAY || Mathf.Abs(horizontal) > GAMEPAD_SELECTION_DELAY)
			{
				float fuelPerSecond = playerShip.getFuelConsumptionPerSecond(Profile.getInstance());
				playerShip.docked = false;
				playerPathRenderer.gameObject.SetActive(false);
				AdvanceMoveTime(Time.deltaTime);
				moved = true;
				Vector2 prospectPos = shipImage.rectTransform.anchoredPosition + inputAxis * getShipSpeed() * Time.deltaTime;
				GameSession session = Profile.getInstance().activeSession;
				// The bounds check uses the step without the canvas scale factor, while the
				// applied step includes it; the ship must stay within 32 units of the lower and
				// left edges and inside the map width and height.
				if (prospectPos.x >= 32 && prospectPos.y >= 32 &&
					prospectPos.x <= session.currentMap.GetMapW() && prospectPos.y <= session.currentMap.GetMapH())
				{
					playerShip.RemoveFuel(fuelPerSecond * Time.deltaTime);
					finallyMoved = true;
					shipImage.rectTransform.anchoredPosition += inputAxis * getShipSpeed() * Time.deltaTime * mainCanvas.transform.localScale.x;
				}
			}

			// Unlike destination mode, this path passes false because isMovingTo is already
			// cleared.
			if (!playerShip.hasFuel())
			{
				EmergencyFuel(false);
			}

		}

		// The icon faces its movement: moving right gives scale (2, 2) and moving left mirrors it
		// to (-2, 2). The 0.001 tolerance ignores tiny drift.
		if (x + 0.001f < shipImage.transform.position.x)
		{
			shipImage.transform.localScale = Vector2.one * 2;
		}
		else if (x - 0.001f > shipImage.transform.position.x)
		{
			shipImage.transform.localScale = new Vector2(-2, 2);
		}
		else if (shipImage.transform.localScale.x < 2)
		{
			shipImage.transform.localScale = new Vector2(2, 2);
		}

		// The camera follows only after a manual step that succeeded.
		if(finallyMoved) {
			FocusMap(shipImage.transform.GetComponent<RectTransform>().anchoredPosition, true, false);
		}
		// The encounter timer counts down only on frames where the ship moved; zero or less means
		// no encounter is pending.
		if (moved && Profile.getInstance().activeSession.nextOctoEncounter > 0)
		{
			Profile.getInstance().activeSession.nextOctoEncounter -= Time.deltaTime;
			if (Profile.getInstance().activeSession.nextOctoEncounter <= 0)
			{
				// Capture locks input and further visits, and -1 keeps the encounter from firing
				// again. The octopus fades in over 1.5 s; after 2 s the screen fades to black and
				// the event scene loads.
				isBeingCaptured = true;
				loading = true;
				Profile.getInstance().activeSession.nextOctoEncounter = -1;
				GameObject octoForm = IxnenexPoolManager.Create(octopusAppearance, shipImage.transform.position, Quaternion.identity);
				MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.lightningThunder, 1f, 1f, 1f, true, false, false, false, 0.1f);
				octoForm.transform.SetParent(mapPointContainer.transform);
				octoForm.transform.localScale = Vector3.one * 2;
				((RectTransform)octoForm.transform).anchoredPosition = shipImage.rectTransform.anchoredPosition;
				octoForm.GetComponent<Image>().color = new Color(1, 1, 1, 0);
				octoForm.GetComponent<Image>().DOFade(1.0F, 1.5F);
				DOTween.Sequence().AppendInterval(2).AppendCallback(() =>
				{
					SingletonTemplate<Fader>.instance.SetColor(Color.black);
					UnityEvent eventInt = new UnityEvent();
					eventInt.AddListener(() =>
					{
						if (Profile.getInstance().CanSave())
						{
							LoadingIndicator.Show(TranslationHandler.Translate("saving"), -1);
						}
						SceneManager.LoadScene("EventScene");
					});
					MusicHandler.currentHandler.FadeOutMusic(0.5f);
					AmbientPlayer.instance.FadeOutSounds(false);
					SingletonTemplate<Fader>.instance.Fade(mainCanvas.transform as RectTransform, 0.0f, 1, 1.0f, true, eventInt);
				});
			}
		}
		return moved;
	}

	/// <summary>
	/// Pulls fuel from ship storage. If none is available, it optionally cancels travel and offers
	/// a tow; otherwise it reports the amount taken in a toast.
	/// </summary>
	void EmergencyFuel(bool stopMove)
	{
		int takenFuel = Profile.getInstance().activeSession.getPlayerShip().TryTakeFuelFromStorage();

		if (takenFuel == 0)
		{
			if (stopMove)
			{
				isMovingTo = false;
			}
			TowToPortOffer();
		}
		else
		{
			ToastPanel.activeToastPanel.Show(string.Format(TranslationHandler.Translate("took_fuel_from_storage"), takenFuel), false, false);
		}
	}

	/// <summary>
	/// Costs 10 plus a tenth of current gold, using integer division: 345 gold gives 10 + 34 = 44.
	/// </summary>
	int getTowCost()
	{
		return 10 + (Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) / 10);
	}

	/// <summary>
	/// Shows the tow button with its current cost; the cost is computed again when the tow is paid.
	/// </summary>
	void TowToPortOffer()
	{
		towButton.gameObject.SetActive(true);
		towButtonText.text = string.Format(TranslationHandler.Translate("button_tow_back"), getTowCost());
	}

	/// <summary>
	/// Sails the ship to the nearest visited island with a fuel depot, charging the tow cost, which
	/// can trigger defeat. It does nothing beyond hiding the button if no such island exists.
	/// Arrival then visits that island through ConfirmVisit.
	/// </summary>
	public void TowToPort()
	{
		towButton.gameObject.SetActive(false);
		GameMap map = Profile.getInstance().activeSession.currentMap;
		IslandMapStruct closest = null;

		// towing is raised before the search and dropped again if no depot is found.
		towing = true;
		for (int i = 0; i < map.islands.Count; i++)
		{
			if (map.islands[i].visited)
			{
				if (map.islands[i].HasTile("ixnenex_fueldepot"))
				{
					if (closest == null || Vector2.Distance(closest.mapPos, shipImage.rectTransform.anchoredPosition) > Vector2.Distance(shipImage.rectTransform.anchoredPosition, map.islands[i].mapPos))
					{
						closest = map.islands[i];
					}
				}
			}
		}
		if (closest == null)
		{
			towing = false;
			return;
		}
		Profile.getInstance().activeSession.resources.ChangeMoneyBy(-getTowCost());
		CheckForLoss();

		DisableIslandInfo();
		// The island GameObject is looked up by islandId.
		RectTransform rt = getIslandWithid(closest.islandId).transform.GetComponent<RectTransform>();
		// The destination is the right edge of the depot's icon, at the icon's y.
		MoveTowardsWithRouteDrawn(new Vector2(rt.anchoredPosition.x + rt.sizeDelta.x, rt.anchoredPosition.y));
		activeSelection = closest.islandId;
	}

	/// <summary>
	/// Negative gold sends GAME_DEFEAT on the GAME_STATE channel.
	/// </summary>
	public void CheckForLoss()
	{
		if (Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) < 0)
		{
			SingletonTemplate<ObserverEngine>.instance.SendGameMessage("GAME_STATE", new ObserverEngine.ObserverMessage("GAME_DEFEAT"));
		}
	}

	/// <summary>
	/// Multiplies the base speed by performance, skill and the speed factor: each skill level adds
	/// 0.1 and each sail addon 0.25. With speed 100, performance 1, level 2 and one sail, the
	/// result is 100 * 1.45 * 1 = 145. Each call also consumes Time.deltaTime from the bonus timer.
	/// </summary>
	float getShipSpeed()
	{
		float skill = 1;
		int speedup = Profile.getInstance().activeSession.captain.gameSkills.GetSkillLevel(GameSkills.SHIP_SPEED_ID);
		if (speedup > 0)
		{
			skill += 0.1f * speedup;
		}
		if (Profile.getInstance().activeSession.getPlayerShip().hasAddon(ShipData.SHIP_ADDON.SAILS))
		{
			skill += 0.25f;
		}
		if (Profile.getInstance().activeSession.getPlayerShip().hasAddon(ShipData.SHIP_ADDON.SAILS_2))
		{
			skill += 0.25f;
		}

		if (shipIcreasePercentageTime > 0)
		{
			shipIcreasePercentageTime -= Time.deltaTime;
		}
		else
			bonusShipSpeedIncreasePercentage = 0;

		return Profile.getInstance().activeSession.getPlayerShip().shipSpeed * Profile.getInstance().activeSession.getPlayerShip().getPerformanceRatio() * skill * (speedFactor + bonusShipSpeedIncreasePercentage);
	}
	/// <summary>
	/// Moves pointIndex to the nearest island in the pushed direction, checking up, then down, then
	/// right, then left. "Up" picks islands with a smaller map y, which RefreshIndicator draws
	/// higher because it negates y. Each branch arms the lastButtonPress delay.
	/// </summary>
	public void NavigateMap()
	{
		float vertical = inputHandler.GetAxis(PlayerInputAxes.GetVMovementAxis());
		float horizontal = inputHandler.GetAxis(PlayerInputAxes.GetHMovementAxis());
		if (vertical > 0.33f)
		{
			IslandMapStruct cI = profile.activeSession.currentMap.islands[pointIndex];
			IslandMapStruct candidate = null;
			int cIdx = -1;
			for (int i = 0; i < profile.activeSession.currentMap.islands.Count; i++)
			{
				if (i == pointIndex)
					continue;
				IslandMapStruct wI = profile.activeSession.currentMap.islands[i];
				if (wI.mapPos.y < cI.mapPos.y)
				{
					if (candidate == null || Vector2.Distance(wI.mapPos, cI.mapPos) < Vector2.Distance(candidate.mapPos, cI.mapPos))
					{
						candidate = wI;
						cIdx = i;
					}
				}
			}

			if (cIdx != -1)
			{
				pointIndex = cIdx;
				RefreshIndicator();
			}
			lastButtonPress = BUTTON_PRESS_DELAY;
		}
		else if (vertical < -0.33f)
		{
			lastButtonPress = BUTTON_PRESS_DELAY;
			IslandMapStruct cI = profile.activeSession.currentMap.islands[pointIndex];
			IslandMapStruct candidate = null;
			int cIdx = -1;
			for (int i = 0; i < profile.activeSession.currentMap.islands.Count; i++)
			{
				if (i == pointIndex)
					continue;
				IslandMapStruct wI = profile.activeSession.currentMap.islands[i];
				if (wI.mapPos.y > cI.mapPos.y)
				{
					if (candidate == null || Vector2.Distance(wI.mapPos, cI.mapPos) < Vector2.Distance(candidate.mapPos, cI.mapPos))
					{
						candidate = wI;
						cIdx = i;
					}
				}
			}

			if (cIdx != -1)
			{
				pointIndex = cIdx;
				RefreshIndicator();
			}
			lastButtonPress = BUTTON_PRESS_DELAY;
		}
		else if (horizontal > 0.33f)
		{
			lastButtonPress = BUTTON_PRESS_DELAY;
			IslandMapStruct cI = profile.activeSession.currentMap.islands[pointIndex];
			IslandMapStruct candidate = null;
			int cIdx = -1;
			for (int i = 0; i < profile.activeSession.currentMap.islands.Count; i++)
			{
				if (i == pointIndex)
					continue;
				IslandMapStruct wI = profile.activeSession.currentMap.islands[i];
				if (wI.mapPos.x > cI.mapPos.x)
				{
					if (candidate == null || Vector2.Distance(wI.mapPos, cI.mapPos) < Vector2.Distance(candidate.mapPos, cI.mapPos))
					{
						candidate = wI;
						cIdx = i;
					}
				}
			}

			if (cIdx != -1)
			{
				pointIndex = cIdx;
				RefreshIndicator();
			}
		}
		else if (horizontal < -0.33f)
		{
			lastButtonPress = BUTTON_PRESS_DELAY;
			IslandMapStruct cI = profile.activeSession.currentMap.islands[pointIndex];
			IslandMapStruct candidate = null;
			int cIdx = -1;
			for (int i = 0; i < profile.activeSession.currentMap.islands.Count; i++)
			{
				if (i == pointIndex)
					continue;
				IslandMapStruct wI = profile.activeSession.currentMap.islands[i];
				if (wI.mapPos.x < cI.mapPos.x)
				{
					if (candidate == null || Vector2.Distance(wI.mapPos, cI.mapPos) < Vector2.Distance(candidate.mapPos, cI.mapPos))
					{
						candidate = wI;
						cIdx = i;
					}
				}
			}

			if (cIdx != -1)
			{
				pointIndex = cIdx;
				RefreshIndicator();
			}
			lastButtonPress = BUTTON_PRESS_DELAY;
			lastButtonPress = BUTTON_PRESS_DELAY;
		}
	}

	/// <summary>
	/// Drag state: OnPointerDown records the press position and map position, and
	/// HandleCameraControls drags from them while isMouseDown is set.
	/// </summary>
	bool isMouseDown = false;
	Vector2 mousePressStartPos;
	Vector2 mousePressMapPos;
	float mousePressTimeStart;

	public void OnPointerDown(BaseEventData eventData)
	{
		isMouseDown = true;
		mousePressStartPos = Input.mousePosition;
		mousePressTimeStart = Time.realtimeSinceStartup;
		mousePressMapPos = mapDisplay.anchoredPosition;
	}

	/// <summary>
	/// A release within 5 pixels of the press counts as a click rather than a drag.
	/// </summary>
	public void OnPointerUp(BaseEventData eventData)
	{
		isMouseDown = false;
		if (Vector2.Distance(mousePressStartPos, Input.mousePosition) < 5.0f) {
			OnPointerClick(eventData);
		}
	}

	/// <summary>
	/// Starts destination travel with a two-point path from the ship to newPos; MoveThroughMap
	/// consumes isMovingTo.
	/// </summary>
	public void MoveTowardsWithRouteDrawn(Vector2 newPos)
	{
		playerPathRenderer.gameObject.SetActive(true);
		isMovingTo = true;
		moveTowards = newPos;
		playerPathRenderer.ClearPoints();
		playerPathRenderer.points = new List<Vector2> { shipImage.rectTransform.anchoredPosition, newPos };
		playerPathRenderer.Refresh();
	}

	public void OnPointerClick(BaseEventData eventData)
	{
		if (currentMapMode == MapMode.Navigation && !loading)
		{
			if (Profile.getInstance().activeSession.getPlayerShip().hasFuel())
			{
				MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.confirmSound, 1, 1, 1, true, false, false, false, 0.1f);
				// Converts the press from screen pixels to canvas units and removes the map
				// offset. On a 1920x1080 screen with a 1280x720 canvas, a press at (960, 540)
				// gives (640, 360); with the map at (-500, -200), the target is (1140, 560).
				MoveTowardsWithRouteDrawn(-mapDisplay.anchoredPosition + new Vector2(
					((PointerEventData)eventData).pressPosition.x / Screen.width * mainCanvas.transform.GetComponent<RectTransform>().sizeDelta.x,
					((PointerEventData)eventData).pressPosition.y / Screen.height * mainCanvas.transform.GetComponent<RectTransform>().sizeDelta.y
					));
			}
		}
	}

	/// <summary>
	/// In caravan island choice, the click picks the island for the route. In navigation, with
	/// fuel, mouse clicks sail to the cursor point and gamepad clicks sail to the right edge of the
	/// island's icon.
	/// </summary>
	public void OnIslandClick(int idx)
	{
		MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.confirmSound, 1, 1, 1, true, false, false, false, 0.1f);
		if (currentMapMode == MapMode.CaravanIslandChoice)
		{
			PopulateCaravanMenu(selectedCaravan, false);
			caravanMenu.SetActiveIsland(idx);
		}
		else if (currentMapMode == MapMode.Navigation && !loading)
		{
			if (Profile.getInstance().activeSession.getPlayerShip().hasFuel())
			{
				if (SingletonTemplate<ControllerEngine>.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
				{
					MoveTowardsWithRouteDrawn(-mapDisplay.anchoredPosition + new Vector2(
					Input.mousePosition.x / Screen.width * mainCanvas.transform.GetComponent<RectTransform>().sizeDelta.x,
					Input.mousePosition.y / Screen.height * mainCanvas.transform.GetComponent<RectTransform>().sizeDelta.y
					));
				}
				else
				{
					RectTransform rt = getIslandWithid(Profile.getInstance().activeSession.currentMap.islands[idx].islandId).transform.GetComponent<RectTransform>();
					MoveTowardsWithRouteDrawn(new Vector2(rt.anchoredPosition.x + rt.sizeDelta.x, rt.anchoredPosition.y));
				}
			}
		}

	}

	public void OnMapPointEntry(int id)
	{
		// Entries are ignored during a tow, so islands passed on the way offer no visit.
		if (!towing)
		{
			activeMapPoints.Add(id);
		}
	}

	/// <summary>
	/// Island details show when the ship has a spyglass or the island was visited.
	/// </summary>
	public bool canSeeIslandInfo(int islandId)
	{
		GameSession session = Profile.getInstance().activeSession;
		return session.getPlayerShip().hasAddon(ShipData.SHIP_ADDON.SPYGLASS, false) || session.currentMap.islands[islandId].visited;
	}

	/// <summary>
	/// DOComplete finishes any running fade first, including a fade-out whose callback would
	/// deactivate the selector; the selector then fades in from transparent.
	/// </summary>
	void ShowSelector(Image selector)
	{
		selector.gameObject.SetActive(true);
		selector.DOComplete();
		selector.color = new Color(1, 1, 1, 0);
		selector.DOFade(1, BUTTON_PRESS_DELAY);
	}

	/// <summary>
	/// Fills the info panel for an island, skipping repeats unless forced or the panel is hidden.
	/// Visible islands list their tile descriptors and, for owned islands, upgrade costs; hidden
	/// ones get a not-visited row. Quests targeting the island are added last.
	/// </summary>
	public void DisplayIslandInfo(int id, bool forced = false, bool instant = false)
	{
		if (id == lastInfoDisplayed && !forced && islandInfoDisplay.gameObject.activeInHierarchy)
			return;
		lastInfoDisplayed = id;
		Profile profile = Profile.getInstance();
		islandInfoDisplay.DOComplete();
		islandInfoDisplay.gameObject.SetActive(true);
		islandInfoDisplay.GetComponent<Image>().DOFade(1, BUTTON_PRESS_DELAY);
		islandInfoDisplay.Reset(!canSeeIslandInfo(id), profile.activeSession.currentMap.islands[id].name, instant);

		ShowSelector(islandSelector);
		islandSelector.gameObject.transform.position = getIslandWithid(id).transform.position;
		// Centres the selector over the icon and lifts it. With an 80x80 selector and a 60x60
		// icon, it shifts 10 left and 60 down from the icon's position.
		islandSelector.rectTransform.anchoredPosition -=
			new Vector2((islandSelector.rectTransform.sizeDelta.x - getIslandWithid(id).transform.GetComponent<RectTransform>().sizeDelta.x) / 2,
			(islandSelector.rectTransform.sizeDelta.y + getIslandWithid(id).transform.GetComponent<RectTransform>().sizeDelta.y) / 2 - 10);

		if (canSeeIslandInfo(id))
		{
			for (int i = 0; i < profile.activeSession.currentMap.islands[id].tiles.Count; i++)
			{
				islandInfoDisplay.Add(BuildingProcessorFactory.GetTileProcessor(profile.activeSession.currentMap.islands[id].tiles[i]).getDescriptor(), instant);

				IslandTileStruct island = profile.activeSession.currentMap.islands[id].tiles[i];
				// Upgrade costs appear only on owned islands with the setting enabled, for known
				// building types below max level; the cost uses the next level and the upgrade
				// efficiency skill.
				if (profile.activeSession.currentMap.islands[id].ownership == IslandMapStruct.Ownership.ByPlayer &&
					profile.settings.showUpgradeCosts &&
					BuildingRequirements.POSSIBLE_BUILDINGS.ContainsKey(island.buildingType) &&
					island.buildingLevel < BuildingRequirements.POSSIBLE_BUILDINGS[island.buildingType].maxLevel
					)
				{
					GameObject resCost = IxnenexPoolManager.Create(islandInfoDisplay.resourceCostPrefab, Vector3.zero, Quaternion.identity);
					resCost.GetComponent<ResourceCostDisplays>().Init(TranslationHandler.Translate("upgrade_cost"),
						BuildingRequirements.POSSIBLE_BUILDINGS[island.buildingType].getUpgradeCost(
							island.buildingLevel + 1,
							profile.activeSession.captain.gameSkills.availableSkills[GameSkills.UPGRADE_EFFICIENCY_SKILL_ID].getPercentageBasedOnLevelEffects()));
					islandInfoDisplay.Add(resCost, instant);
				}
			}
		}
		else
		{
			GameObject resSkippedShow = IxnenexPoolManager.Create(notVisitedYetPrefab, Vector3.zero, Quaternion.identity);
			islandInfoDisplay.Add(resSkippedShow, instant);
		}
		foreach (QuestGenerator.Quest q in Profile.getInstance().activeSession.questList)
		{
			if (q.IsQuestTarget(id))
			{
				GameObject resProc = IxnenexPoolManager.Create(islandInfoDisplay.questDisplayPrefab, Vector3.zero, Quaternion.identity);
				resProc.GetComponent<QuestDataDisplay>().Init(q.GetName(), q.GetMapHintDescription(), q.goldReward, q.ticketReward);
				islandInfoDisplay.Add(resProc, instant);
			}
		}
	}

	/// <summary>
	/// The caravan menu's close action depends on how the map was opened: from a caravan office, it
	/// closes the whole map; otherwise, it returns to navigation.
	/// </summary>
	private void PopulateCaravanMenu(ShipData caravan, bool reset)
	{
		caravanMenu.gameObject.SetActive(true);
		if (caravanOfficeModeHideEnabled)
		{
			caravanMenu.Show(caravan, HideWithCaravanOverlayMode, this, reset);
		}
		else
		{
			caravanMenu.Show(caravan, ReturnToNavigationMode, this, reset);
		}
	}

	public void ReturnToNavigationMode()
	{
		SetCaravanData(null);
	}

	/// <summary>
	/// The mode switch happens before Hide so the map closes in caravan overview mode.
	/// </summary>
	public void HideWithCaravanOverlayMode()
	{
		SetMapMode(MapMode.CaravanOverview);
		Hide();
	}


	/// <summary>
	/// Starts a visit to activeSelection: stops travel and sets loading so it cannot run twice,
	/// fades to black, then marks the island visited, stores it as the session island and loads
	/// MapScene.
	/// </summary>
	public void ConfirmVisit()
	{
		if (activeSelection != -1)
		{
			if (!loading)
			{
				// The lambda reads this local copy, so the island confirmed here is loaded even if
				// activeSelection changes during the fade.
				int confirmedSelection = activeSelection;
				Debug.Log("Confirming visit to " + profile.activeSession.currentMap.islands[confirmedSelection].name);
				isMovingTo = false;
				loading = true;



				SingletonTemplate<Fader>.instance.SetColor(Color.black);
				UnityEvent eventInt = new UnityEvent();
				eventInt.AddListener(() =>
				{
					GameSession session = profile.activeSession;
					session.islandId = confirmedSelection;
					session.currentMap.islands[confirmedSelection].visited = true;

					if (profile.activeSession.currentMap.islands[confirmedSelection].islandType == IslandMapStruct.IslandType.Giants)
					{
						AchievementWrapper.Complete(AchievementWrapper.AType.FIND_GIANT_ISLAND);
					}

					if (Profile.getInstance().CanSave())
					{
						LoadingIndicator.Show(TranslationHandler.Translate("saving"), -1);
					}
					SceneManager.LoadScene("MapScene");
				});
				MusicHandler.currentHandler.FadeOutMusic(0.5f);
				AmbientPlayer.instance.FadeOutSounds(false);
				SingletonTemplate<Fader>.instance.Fade(mainCanvas.transform as RectTransform, 0.0f, 1, 1.0f, true, eventInt);
			}
		}

	}

	/// <summary>
	/// Only visited islands, or any island with a spyglass, become hover selections. A new hover
	/// restarts the MOUSE_SELECTION_DELAY wait.
	/// </summary>
	public void OnMapPointSelected(int id)
	{
		if (id != currentAnticipatedIslandSelectionWithMouse)
			if (profile.activeSession.currentMap.islands[id].visited || Profile.getInstance().activeSession.getPlayerShip().hasAddon(ShipData.SHIP_ADDON.SPYGLASS, false))
			{
				lastSelectionTime = Time.realtimeSinceStartup;
				currentAnticipatedIslandSelectionWithMouse = id;
			}
	}

	public void OnMapPointDeselected(int id)
	{
		currentAnticipatedIslandSelectionWithMouse = -1;
	}

	/// <summary>
	/// Leaving the last map point hides the info panel and the visit button; during a tow the list
	/// is left untouched.
	/// </summary>
	public void OnMapPointLeave(int id)
	{
		if (!towing)
		{
			activeMapPoints.Remove(id);
			if (activeMapPoints.Count == 0)
			{
				DisableIslandInfo();
			}
		}
	}

	/// <summary>
	/// Hides the panel and selector with 0.25 s fades and clears activeSelection; it does nothing
	/// while the map is closing.
	/// </summary>
	public void DisableIslandInfo()
	{
		if (!closing)
		{
			visitButton.gameObject.SetActive(false);
			activeSelection = -1;
			islandInfoDisplay.HideAll();
			islandInfoDisplay.DOComplete();
			islandInfoDisplay.GetComponent<Image>().DOFade(0, BUTTON_PRESS_DELAY).OnComplete(() => {
				islandInfoDisplay.gameObject.SetActive(false);

			});
			lastInfoDisplayed = -1;
			islandSelector.DOComplete();
			islandSelector.DOFade(0, BUTTON_PRESS_DELAY).OnComplete(() => { islandSelector.gameObject.SetActive(false); });
		}
	}

	public void SetInteractable(bool _isInteractable)
	{
		isInteractable = _isInteractable;
	}
	#endregion

	#region INTERFACE_IMPLEMENTATION
	/// <summary>
	/// Handles map messages. For resource, money and island messages, data[2] is the island index
	/// used for both the icon and its stacking counter, and each text is drawn 48 canvas-scaled
	/// units higher per text already stacked there. For example, at scale 0.5 the third text rises
	/// 48 units.
	/// </summary>
	public void Receive(ObserverEngine.ObserverMessage message)
	{
		GameMap map = profile.activeSession.currentMap;
		if (message.key == "RESOURCE_PRODUCED_DISPLAY")
		{
			floatMsgTimer = 0.1f;
			EffectDirector.activeDirector.CreateFlyingText("+" + ((int)message.data[1]).ToString(),
				ResourceLoader.activeLoader.GetResource((string)message.data[0]).icon,
				islands[(int)message.data[2]].transform.position - new Vector3(0, -48 * mainCanvas.transform.localScale.y * messageYIndex[(int)message.data[2]]),
				true, 2f, null, fogOverlayContainer);
			messageYIndex[(int)message.data[2]] += 1;
		}
		else if (message.key == "MONEY_MADE")
		{
			int amount = (int)message.data[1];
			EffectDirector.activeDirector.CreateFlyingText(amount < 0 ? amount.ToString() : "+" + amount.ToString(),
				EffectDirector.activeDirector.coinResourceIcon,
				islands[(int)message.data[2]].transform.position - new Vector3(0, -48 * mainCanvas.transform.localScale.y * messageYIndex[(int)message.data[2]]),
				true, 2f, null, fogOverlayContainer);
			messageYIndex[(int)message.data[2]] += 1;
		}
		else if (message.key == "MAP_ISLAND_MESSAGE")
		{
			int idx = (int)message.data[2];
			bool visited = map.islands[idx].visited;
			EffectDirector.activeDirector.CreateFlyingText((string)message.data[5],
				null,
				islands[idx].transform.position - new Vector3(0, -48 * mainCanvas.transform.localScale.y * messageYIndex[idx]),
				true, 2f, null, visited ? fogOverlayContainer : uiEffectHolder);
			messageYIndex[idx] += 1;
		}
		else if (message.key == "MAP_REPOSITION_MESSAGE")
		{
			int idx = (int)message.data[2];
			// Animates the icon to the island's updated map position over 0.5 s.
			islands[idx].transform.GetComponent<RectTransform>().DOAnchorPos(profile.activeSession.currentMap.islands[idx].mapPos, 0.5f);
		}
		else if (message.key == "IN_GAME_TIMER_NEW_DAY" && activeSelection != -1)
		{
			// On a new day, the offered island's info is redrawn instantly to show updated values.
			DisplayIslandInfo(activeSelection, true, true);
		}
	}

	/// <summary>
	/// Advances all caravans by t seconds, then the game timer. A caravan within 2 units of its
	/// current stop either waits for the stop's day or runs that stop's trade action, moving to the
	/// next stop when the action reports completion. Otherwise it sails toward the stop and adds
	/// its fuel use to the session total.
	/// </summary>
	public void AdvanceMoveTime(float t)
	{
		GameSession session = Profile.getInstance().activeSession;
		bool cycled = false;

		for (int j = 0; j < caravanOffices.Count; j++)
		{

			int officeIndex = 0;
			foreach (ShipData caravan in caravanOffices[j].availableShipList)
			{
				if (caravan.HasRoute())
				{
					Vector2 target = session.currentMap.islands[caravan.activeCaravanRoute.routePoints[caravan.activeCaravanRoute.currentPointTarget].targetIslandId].mapPos;
					if (Vector2.Distance(caravan.mapPosition, target) < 2.0f)
					{
						int currentPointIdx = caravan.activeCaravanRoute.currentPointTarget;
						// A wait stop is passed only on the exact day it names.
						if (caravan.activeCaravanRoute.routePoints[currentPointIdx].pointType == ShipRoute.PointType.WAIT)
						{
							if (((ShipRoute.WaitPoint)caravan.activeCaravanRoute.routePoints[currentPointIdx]).waitDay == session.timer.day)
							{
								// The stop's marker on the route line pings before the target
								// index moves on.
								lineRenderers[caravanLookupId(j, officeIndex)].pointObjectList[caravan.activeCaravanRoute.currentPointTarget].GetComponent<ScalePing>().Ping(0.5f, 1.5f);
								caravan.activeCaravanRoute.currentPointTarget++;
								if (caravan.activeCaravanRoute.repeating && caravan.activeCaravanRoute.currentPointTarget >= caravan.activeCaravanRoute.routePoints.Count)
									caravan.activeCaravanRoute.currentPointTarget = 0;
							}
						}
						else
						{
							// Unload and supply stops always count as complete; buy, sell, load
							// and bazaar stops may hold the caravan until their action succeeds.
							bool transactionComplete = true;
							switch (caravan.activeCaravanRoute.routePoints[currentPointIdx].pointType)
							{
								case ShipRoute.PointType.BUY:
								case ShipRoute.PointType.BUY_UP_TO:
									transactionComplete = CaravanActions.CaravanBuy(caravan, (ShipRoute.TradeRoutePoint)caravan.activeCaravanRoute.routePoints[currentPointIdx],
										caravan.activeCaravanRoute.routePoints[currentPointIdx].pointType);
									break;
								case ShipRoute.PointType.SELL:
								case ShipRoute.PointType.SELL_DONT_WAIT:
									transactionComplete = CaravanActions.CaravanSell(Profile.getInstance().activeSession.timer.day, caravan,
										(ShipRoute.TradeRoutePoint)caravan.activeCaravanRoute.routePoints[currentPointIdx], caravan.activeCaravanRoute.routePoints[currentPointIdx].pointType);
									break;
								case ShipRoute.PointType.UNLOAD_SPECIFIC:
									CaravanActions.CaravanStoreSpecific(caravan, (ShipRoute.TradeRoutePoint)caravan.activeCaravanRoute.routePoints[currentPointIdx]);
									break;
								case ShipRoute.PointType.UNLOAD:
									CaravanActions.CaravanStore(caravan, caravan.activeCaravanRoute.routePoints[currentPointIdx]);
									break;
								case ShipRoute.PointType.LOAD:
								case ShipRoute.PointType.LOAD_WAIT_FOR_X:
									transactionComplete = CaravanActions.CaravanTake(caravan, (ShipRoute.TradeRoutePoint)caravan.activeCaravanRoute.routePoints[currentPointIdx]);
									break;
								case ShipRoute.PointType.UNLOAD_BREAD_AND_JUICE:
									CaravanActions.CaravanSupplyInn(caravan, caravan.activeCaravanRoute.routePoints[currentPointIdx]);
									break;
								case ShipRoute.PointType.BAZAAR_SELL:
									{
										transactionComplete = CaravanActions.CaravanBazaarSell(Profile.getInstance().activeSession.timer.day, caravan, caravan.activeCaravanRoute.routePoints[currentPointIdx]);
									}
									break;
								case ShipRoute.PointType.UNLOAD_WHEAT:
									{
										CaravanActions.CaravanSupplyChicken(caravan, caravan.activeCaravanRoute.routePoints[currentPointIdx]);
									}
									break;
								case ShipRoute.PointType.TAKE_WATER:
									{
										CaravanActions.CaravanTakeWater(caravan, caravan.activeCaravanRoute.routePoints[currentPointIdx]);
									}
									break;
								case ShipRoute.PointType.DELIVER_WATER:
									{
										CaravanActions.CaravanDeliverWater(caravan, caravan.activeCaravanRoute.routePoints[currentPointIdx]);

									}
									break;
							}

							if (transactionComplete)
							{
								lineRenderers[caravanLookupId(j, officeIndex)].pointObjectList[caravan.activeCaravanRoute.currentPointTarget].GetComponent<ScalePing>().Ping(0.5f, 1.5f);
								caravan.activeCaravanRoute.currentPointTarget++;
								// At the end of the route, a repeating route wraps to its first
								// stop; otherwise cycled is set so the unused caravan count is
								// re-sent.
								if (caravan.activeCaravanRoute.currentPointTarget >= caravan.activeCaravanRoute.routePoints.Count)
								{
									if (caravan.activeCaravanRoute.repeating)
										caravan.activeCaravanRoute.currentPointTarget = 0;
									else
										cycled = true;
								}
							}
						}

					}
					else
					{
						// Caravans move at their own shipSpeed, with no canvas scaling.
						caravan.mapPosition = Vector2.MoveTowards(caravan.mapPosition, target, caravan.shipSpeed * t);
						session.caravanFuelConsumed += caravan.getFuelConsumptionPerSecond(Profile.getInstance()) * t;
					}

				}
				officeIndex++;
			}
		}

		// Moves the existing caravan icons to the updated positions without rebuilding.
		UpdateCaravanInfo(false);
		if (cycled)
		{
			SendCaravanStatusMessage();
		}
		Profile.getInstance().activeSession.timer.Advance(t);
	}

	/// <summary>
	/// Sends the number of caravans without a route in data[0] on the caravan_info channel.
	/// </summary>
	void SendCaravanStatusMessage()
	{
		ObserverEngine.ObserverMessage om = new ObserverEngine.ObserverMessage("caravan_amount");
		om.data[0] = CountUnusedCaravans();
		SingletonTemplate<ObserverEngine>.instance.SendGameMessage("caravan_info", om);
	}
	#endregion



	/// <summary>
	/// proposedIndex is a position in the islands list; the cross is placed on the icon, then
	/// shifted right by half its width and down by half its height.
	/// </summary>
	public void MarkIsland(int proposedIndex)
	{
		targetCross.gameObject.SetActive(true);
		RectTransform rt = islands[proposedIndex].transform.GetComponent<RectTransform>();
		targetCross.transform.position = islands[proposedIndex].transform.position;
		targetCross.transform.GetComponent<RectTransform>().anchoredPosition += new Vector2(rt.sizeDelta.x / 2, -rt.sizeDelta.y / 2);
	}

	/// <summary>
	/// The quick nav menu receives the button it hid so it can restore it, and is centred on the
	/// selected caravan or, without one, the ship.
	/// </summary>
	public void ShowQuickNavMenu()
	{
		quickNavButton.SetActive(false);
		mapNavMenu.Show(this, quickNavButton, selectedCaravan == null ? shipImage.rectTransform.anchoredPosition : selectedCaravan.mapPosition);

	}

	#region CAMERA_SPECIFIC

	/// <summary>
	/// Limits for mapDisplay.anchoredPosition, set in FillTiles: leftBorder and bottomBorder are
	/// maxima, rightBorder and topBorder minima.
	/// </summary>
	float leftBorder;
	float rightBorder;
	float topBorder;
	float bottomBorder;

	public RectTransform mapDisplay;
	CanvasScaler uiScaler;

	/// <summary>
	/// Lays out the tile grid at 198-unit steps, with mirrored border strips on the outer columns
	/// and rows and four mirrored corners. For example, tile (2, 1) sits at (396, 198). It then
	/// sizes mapDisplay and derives the camera borders from the canvas reference resolution.
	/// </summary>
	private void FillTiles()
	{
		GameMap map = Profile.getInstance().activeSession.currentMap;
		for (int i = 0; i < map.mapTileWidth; i++)
		{
			for (int j = 0; j < map.mapTileHeight; j++)
			{
				GameObject go = IxnenexPoolManager.Create(tilePrefabs[map.tileTypes[i][j]], Vector3.one, Quaternion.identity);
				RectTransform rt = go.transform as RectTransform;
				rt.SetParent(tileContainer);
				go.transform.localScale = Vector3.one;
				rt.anchoredPosition = new Vector2(198 * i, 198 * j);
				go.GetComponent<UIMapTile>().Init(i, j);
				if (i == 0 || i == map.mapTileWidth - 1)
				{
					// Side strips skip the last row and top and bottom strips skip the last
					// column; negative scale mirrors the strip for the far side.
					if (j < map.mapTileHeight - 1)
					{
						go = IxnenexPoolManager.Create(leftBorderPrefab, Vector3.one, Quaternion.identity);
						RectTransform brt = go.transform as RectTransform;
						brt.SetParent(tileContainer);
						go.transform.localScale = new Vector3((i == 0) ? 1 : -1, 1);
						brt.anchoredPosition = new Vector2((i == 0) ? -BORDER_DIST : map.GetMapW() + BORDER_DIST, 198 * j);
					}
				}
				if (j == 0 || j == map.mapTileHeight - 1)
				{
					if (i < map.mapTileWidth - 1)
					{
						go = IxnenexPoolManager.Create(bottomBorderPrefab, Vector3.one, Quaternion.identity);
						RectTransform brt = go.transform as RectTransform;
						brt.SetParent(tileContainer);
						go.transform.localScale = new Vector3(1, (j == 0) ? 1 : -1);
						brt.anchoredPosition = new Vector2(198 * i, (j == 0) ? -BORDER_DIST : map.GetMapH() + BORDER_DIST);
					}
				}
			}
			if (i == 0)
			{
				GameObject go = IxnenexPoolManager.Create(cornerPrefab, Vector3.one, Quaternion.identity);
				RectTransform rt = go.transform as RectTransform;
				rt.SetParent(tileContainer);
				go.transform.localScale = Vector3.one;
				rt.anchoredPosition = new Vector2(-BORDER_DIST, -BORDER_DIST);

				go = IxnenexPoolManager.Create(cornerPrefab, Vector3.one, Quaternion.identity);
				RectTransform rt3 = go.transform as RectTransform;
				rt3.SetParent(tileContainer);
				rt3.anchoredPosition = new Vector2(-BORDER_DIST, map.GetMapH() + BORDER_DIST);
				go.transform.localScale = new Vector3(1, -1);
			}
			if (i == map.mapTileWidth - 1)
			{
				GameObject go = IxnenexPoolManager.Create(cornerPrefab, Vector3.one, Quaternion.identity);
				RectTransform rt = go.transform as RectTransform;
				rt.SetParent(tileContainer);
				go.transform.localScale = new Vector3(-1, 1);
				rt.anchoredPosition = new Vector2(map.GetMapW() + BORDER_DIST, -BORDER_DIST);

				GameObject go2 = IxnenexPoolManager.Create(cornerPrefab, Vector3.one, Quaternion.identity);
				RectTransform rt2 = go2.transform as RectTransform;
				rt2.SetParent(tileContainer);
				rt2.anchoredPosition = new Vector2(map.GetMapW() + BORDER_DIST, map.GetMapH() + BORDER_DIST);
				go2.transform.localScale = new Vector3(-1, -1);
			}
		}

		mapDisplay.sizeDelta = new Vector2(map.GetMapW(), map.GetMapH());
		uiScaler = mainCanvas.GetComponent<CanvasScaler>();

		// With a 1920x1080 reference and a 4000x3000 map: left 970, right -3040, top -2595 and
		// bottom 720.
		leftBorder = uiScaler.referenceResolution.x / 2.0f + 10.0f;
		rightBorder = -mapDisplay.sizeDelta.x + uiScaler.referenceResolution.x*8.0f/16.0f;
		topBorder = -mapDisplay.sizeDelta.y + uiScaler.referenceResolution.y*6.0f/16.0f;
		bottomBorder = uiScaler.referenceResolution.y * 2.0f/3.0f;
	}

	const float FOCUS_TIME = 1f;
	Vector2 targetCameraFocus;
	Vector2 rawFocusPos;

	/// <summary>
	/// Sets the camera target. When centring, it converts a map point into the mapDisplay offset
	/// that puts it at the window centre; otherwise, point is already an offset and rawFocusPos is
	/// worked back from it. The result is clamped to the borders and snaps only when instant.
	/// </summary>
	public void FocusMap(Vector2 point, bool centerOnPoint = true, bool instant = false, float focusTime = 0f, float scale = 1f)
	{
		currentAnticipatedIslandSelectionWithGamepad = -1;
		Vector2 pos = point;
		if(centerOnPoint) {
			rawFocusPos = point;
			// With a 1920x1080 window and scale 1, point (1000, 800) gives (-40, -260).
			pos = new Vector2(
		(-point.x + ((RectTransform)transform).rect.width / 2)*scale,
		(-point.y + ((RectTransform)transform).rect.height / 2)*scale);
		}
		else {
			rawFocusPos = new Vector2(
		-(point.x - ((RectTransform)transform).rect.width / 2)/scale,
		-(point.y - ((RectTransform)transform).rect.height / 2)/scale);
		}
		if (pos.x > leftBorder) {
			pos = new Vector2(leftBorder, pos.y);
		}
		if (pos.y > bottomBorder) {
			pos = new Vector2(pos.x, bottomBorder);
		}
		if (pos.y < topBorder) {
			pos = new Vector2(pos.x, topBorder);
		}
		if (pos.x < rightBorder) {
			pos = new Vector2(rightBorder, pos.y);
		}
		targetCameraFocus = pos;
		if(instant)
			mapDisplay.anchoredPosition = pos;
	}

	#endregion

	#region CARAVAN_OVERVIEW
	/// <summary>
	/// While set, Update runs caravan controls instead of ship movement.
	/// </summary>
	public ShipData selectedCaravan;

	/// <summary>
	/// Counts caravans without a route across all offices; 0 before the office list exists.
	/// </summary>
	public int CountUnusedCaravans()
	{
		int totalUnusedCaravans = 0;
		if (caravanOffices != null)
		{
			for (int i = 0; i < caravanOffices.Count; i++)
			{
				foreach (ShipData caravan in caravanOffices[i].availableShipList)
				{
					if (!caravan.HasRoute())
					{
						totalUnusedCaravans++;
					}
				}
			}
		}
		return totalUnusedCaravans;
	}

	/// <summary>
	/// Closes the bottom menu if it is on top, then selects the first caravan without a route, in
	/// office order. The camera glides to its office island, and the caravan's position within its
	/// office becomes its colour index.
	/// </summary>
	public void StartUnusedCaravan()
	{
		if (MenuManager.currentManager.getCurrentMenu().GetId() == "BottomMenu")
		{
			MenuManager.AttemptClose(MenuManager.currentManager.getCurrentMenu());
		}
		bool found = false;
		ShipData selectedShip = null;
		GameObject island = null;
		int caravanIndex = 0;
		if (caravanOffices != null)
		{
			for (int i = 0; i < caravanOffices.Count && !found; i++)
			{
				caravanIndex = 0;
				foreach (ShipData caravan in caravanOffices[i].availableShipList)
				{
					if (!caravan.HasRoute())
					{
						island = getIslandWithid(caravanOffices[i].islandId);
						selectedShip = caravan;
						found = true;
						break;
					}
					caravanIndex++;
				}
			}
		}

		if (found)
		{
			FocusMap(island.transform.GetComponent<RectTransform>().anchoredPosition, true, false);
			SetCaravanData(selectedShip, caravanIndex);
		}
	}

	#endregion
}
