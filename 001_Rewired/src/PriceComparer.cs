/*
 * Builds a sortable table of discovered towns, with one price indicator per discovered resource
 * for each town, and sends clicks on town names to the map window. Show opens the menu, calls Init
 * only on its first call, and then recomputes distances from a given point and relays the rows.
 * Init creates the header icons, stripes and one row per town, and stores each row in townRows.
 * sortByPrice and sortByDistance reorder townRows, and RefreshRows then moves the row objects and
 * rebuilds the gamepad menu. In that menu, row 0 holds the sort buttons and row j+1 holds the j-th
 * town shown.
 */
using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PriceComparer : MonoBehaviour
{
	/// <summary>
	/// Links a row's GameObject to its name button and distance label. discoveredTownIndex is an
	/// index into PriceDiscovery.discoveredTowns that is set once, while the row's place in
	/// townRows changes with every sort.
	/// </summary>
	private class TownRowRecord
	{
		public GameObject rowLine;

		/// <summary>
		/// Rounded map distance used by the distance comparer. It stays 0 until SetDistance is
		/// called.
		/// </summary>
		public int distanceValue;

		public Button cityNameButton;

		public TMPro.TextMeshProUGUI cityDistanceLabel;

		public int discoveredTownIndex;

		public TownRowRecord(GameObject row, Button _cityNameButton, int _discoveredTownIndex, TMPro.TextMeshProUGUI _cityDistance)
		{
			distanceValue = 0;
			rowLine = row;
			discoveredTownIndex = _discoveredTownIndex;
			cityDistanceLabel = _cityDistance;
			cityNameButton = _cityNameButton;
		}

		public void SetDistance(float _dist)
		{
			distanceValue = Mathf.RoundToInt(_dist);
			// Integer division by 4 after rounding. For example, 103.6 rounds to 104 and shows "26
			// km", and 3 shows "0 km".
			cityDistanceLabel.text = distanceValue / 4 + " km";
		}
	}

	private class TownRowDistanceComparer : IComparer<TownRowRecord>
	{
		public bool asc;

		public TownRowDistanceComparer(bool _asc)
		{
			asc = _asc;
		}

		public int Compare(TownRowRecord x, TownRowRecord y)
		{
			if (asc)
			{
				// The order comes from subtracting the two distances. When asc is false the
				// operands are swapped, which reverses the order.
				return x.distanceValue - y.distanceValue;
			}
			return y.distanceValue - x.distanceValue;
		}
	}

	private class TownRowPriceComparer : IComparer<TownRowRecord>
	{
		private PriceDiscovery pd;

		public string currentlyComparedItem;

		public bool asc;

		public TownRowPriceComparer(PriceDiscovery _pd, string _currentlyComparedItem, bool _asc)
		{
			pd = _pd;
			currentlyComparedItem = _currentlyComparedItem;
			asc = _asc;
		}

		public int Compare(TownRowRecord x, TownRowRecord y)
		{
			// Each town's price index is read from its first trade post tile. A town with no such
			// tile keeps -1.
			TradePostTileStruct tradePostTileStruct = Profile.getInstance().activeSession.currentMap.islands[pd.discoveredTowns[x.discoveredTownIndex]].GetFirstTileWithType("ixnenex_tradepost") as TradePostTileStruct;
			TradePostTileStruct tradePostTileStruct2 = Profile.getInstance().activeSession.currentMap.islands[pd.discoveredTowns[y.discoveredTownIndex]].GetFirstTileWithType("ixnenex_tradepost") as TradePostTileStruct;
			int num = -1;
			int value = -1;
			if (tradePostTileStruct != null)
			{
				num = tradePostTileStruct.GetPriceIndex(currentlyComparedItem);
			}
			if (tradePostTileStruct2 != null)
			{
				value = tradePostTileStruct2.GetPriceIndex(currentlyComparedItem);
			}
			if (asc)
			{
				// CompareTo is used for ascending order, and the arguments are swapped for
				// descending order.
				return num.CompareTo(value);
			}
			return value.CompareTo(num);
		}
	}

	public GameObject cityNamePrefab;

	public GameObject cityDistancePrefab;

	public GameObject priceInfoPrefab;

	public GameObject dayInfoPrefab;

	public GameObject resourceIconPrefab;

	public GameObject missingResourceIconPrefab;

	public GameObject activeCityMarkerPrefab;

	public GameObject darkBackgroundPrefab;

	public GameObject lineBackgroundPrefab;

	public GameObject overlayRowPrefab;

	public RectTransform rightPanel;

	public RectTransform bottomPanel;

	public Sprite[] daySprites;

	public Sprite[] priceSprites;

	public Sprite itemNotAvailableSprite;

	public RectTransform iconRow;

	public RectTransform overlay;

	public ScrollRect scrollableRect;

	private const float BASE_Y = -76f;

	private const float ROW_BASE_Y = 0f;

	private const float BASE_X = 25f;

	private Player inputHandler;

	private const float BOTTOM_PANEL_RESOURCE_X = 230f;

	private const float RESOURCE_BASE_X = 212f;

	private const float CITY_DISTANCE_X = 168f;

	private const float PANEL_RESOCE_Y = -6f;

	private const float RESOURCE_GAP = 58f;

	public GamepadMultiRowMenu menu;

	private const int MAX_TOWNS_IN_SCROLLBAR = 16;

	/// <summary>
	/// Rows in display order. Only the sort methods reorder this list.
	/// </summary>
	private List<TownRowRecord> townRows = new List<TownRowRecord>();

	public List<Button> sortButtons;

	public Button sortByDistanceButton;

	private PriceDiscovery priceDiscovery;

	/// <summary>
	/// Kept between clicks so that clicking the same resource again can flip its direction.
	/// </summary>
	private TownRowPriceComparer activePriceComparer;

	private TownRowDistanceComparer activeDistanceComparer;

	/// <summary>
	/// Set by Show after the first Init. Rows are built once and reused afterwards.
	/// </summary>
	private bool initialized;

	private Vector2 measurableCenterPoint;

	private MapWindow mapWindow;

	private const float SCROLL_SPEED = 0.5f;

	private const float SCROLL_DELAY = 0.2f;

	public void Init(PriceDiscovery pd, GameSession activeSession, bool enableClicks)
	{
		// Update reads this player's buttons, so Init must run before the first Update.
		inputHandler = ReInput.players.GetPlayer(0);
		priceDiscovery = pd;
		menu.ClearButtons();
		sortButtons.Clear();
		sortButtons.Add(sortByDistanceButton);
		menu.Add(sortByDistanceButton, 0);
		int num = 0;
		// Header icons follow the enumeration order of discoveredPrices. The price cells in each
		// row walk the same dictionary with the same 58 spacing, so the columns line up.
		foreach (KeyValuePair<string, PriceDiscovery.PriceInfo> kvp in pd.discoveredPrices)
		{
			GameObject gameObject = IxnenexPoolManager.Create(resourceIconPrefab, Vector3.zero, Quaternion.identity);
			gameObject.transform.SetParent(iconRow);
			gameObject.transform.localScale = Vector3.one;
			// Takes the second Image found among the icon's children and gives it the resource's
			// icon.
			gameObject.GetComponentsInChildren<Image>()[1].sprite = ResourceLoader.activeLoader.GetResource(kvp.Key).icon;
			Button.ButtonClickedEvent buttonClickedEvent = new Button.ButtonClickedEvent();
			buttonClickedEvent.AddListener(delegate
			{
				// kvp is a per-iteration foreach variable, so each button sorts by its own
				// resource key.
				sortByPrice(kvp.Key);
			});
			Button component = gameObject.GetComponent<Button>();
			component.onClick = buttonClickedEvent;
			sortButtons.Add(component);
			menu.Add(component, 0);
			(gameObject.transform as RectTransform).anchoredPosition = new Vector2(212f + 58f * (float)num, -6f);
			num++;
		}
		// Width is 230 + 58 * count - 6, so 3 resources give 398. The right panel's left offset
		// uses the same value, so it starts where the bottom panel ends.
		bottomPanel.sizeDelta = new Vector2(230f + 58f * (float)num - 6f, bottomPanel.sizeDelta.y);
		rightPanel.offsetMin = new Vector2(230f + 58f * (float)num - 6f, 12f);
		// Fills the remaining slots up to possible_resource_ids.Length with placeholder icons,
		// using the same spacing. No placeholders are added if num already reaches that length.
		for (int i = num; i < TradePostTileStruct.possible_resource_ids.Length; i++)
		{
			GameObject gameObject2 = IxnenexPoolManager.Create(missingResourceIconPrefab, Vector3.zero, Quaternion.identity);
			gameObject2.transform.SetParent(iconRow);
			gameObject2.transform.localScale = Vector3.one;
			(gameObject2.transform as RectTransform).anchoredPosition = new Vector2(212f + 58f * (float)i, -6f);
		}
		// One dark stripe for every second town (j = 0, 2, 4...), placed at y = -30j - 1.
		for (int j = 0; j < pd.discoveredTowns.Count; j += 2)
		{
			GameObject gameObject3 = IxnenexPoolManager.Create(darkBackgroundPrefab, Vector3.zero, Quaternion.identity);
			gameObject3.transform.SetParent(overlay);
			gameObject3.transform.localScale = Vector3.one;
			(gameObject3.transform as RectTransform).anchoredPosition = new Vector2(20f, -30 * j - 1);
		}
		for (int k = 0; k < pd.discoveredTowns.Count; k++)
		{
			GameObject gameObject4 = IxnenexPoolManager.Create(lineBackgroundPrefab, Vector3.zero, Quaternion.identity);
			gameObject4.transform.SetParent(overlay);
			gameObject4.transform.localScale = Vector3.one;
			RectTransform rectTransform = gameObject4.transform as RectTransform;
			rectTransform.anchoredPosition = getLinepos(k);
			GameObject gameObject5 = IxnenexPoolManager.Create(cityNamePrefab, Vector3.zero, Quaternion.identity);
			gameObject5.transform.SetParent(rectTransform);
			gameObject5.transform.localScale = Vector3.one;
			gameObject5.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = activeSession.currentMap.islands[pd.discoveredTowns[k]].name;
			RectTransform rectTransform2 = gameObject5.transform as RectTransform;
			rectTransform2.anchoredPosition = new Vector2(21f, 0f);
			GameObject gameObject6 = IxnenexPoolManager.Create(cityDistancePrefab, Vector3.zero, Quaternion.identity);
			gameObject6.transform.SetParent(rectTransform);
			gameObject6.transform.localScale = Vector3.one;
			(gameObject6.transform as RectTransform).anchoredPosition = new Vector2(168f, 0f);
			Button componentInChildren = gameObject5.GetComponent<Button>();
			townRows.Add(new TownRowRecord(gameObject4, componentInChildren, k, gameObject6.GetComponent<TMPro.TextMeshProUGUI>()));
			menu.Add(gameObject5.GetComponent<Button>(), k + 1);
			// The for-loop variable k is shared across iterations, so the closures below capture
			// this per-iteration copy.
			int clickIndex = k;
			Button.ButtonClickedEvent buttonClickedEvent2 = new Button.ButtonClickedEvent();
			// Behaviour depends on the map window's state at click time. In caravan-office hide
			// mode, or when a caravan is selected, the click does something only in
			// CaravanIslandChoice mode. There it closes the table and then focuses the island,
			// marks it and sets the caravan menu's island. Otherwise it closes the table and, if
			// the player ship has fuel, moves towards the island.
			buttonClickedEvent2.AddListener(delegate
			{
				if (mapWindow.caravanOfficeModeHideEnabled)
				{
					if (mapWindow.GetMapMode() == MapWindow.MapMode.CaravanIslandChoice)
					{
						Close(delegate
						{
							mapWindow.FocusMap((mapWindow.islands[pd.discoveredTowns[clickIndex]].transform as RectTransform).anchoredPosition);
							mapWindow.MarkIsland(pd.discoveredTowns[clickIndex]);
							mapWindow.caravanMenu.SetActiveIsland(pd.discoveredTowns[clickIndex]);
						});
					}
				}
				else if (mapWindow.selectedCaravan != null)
				{
					if (mapWindow.GetMapMode() == MapWindow.MapMode.CaravanIslandChoice)
					{
						Close(delegate
						{
							mapWindow.FocusMap((mapWindow.islands[pd.discoveredTowns[clickIndex]].transform as RectTransform).anchoredPosition);
							mapWindow.MarkIsland(pd.discoveredTowns[clickIndex]);
							mapWindow.caravanMenu.SetActiveIsland(pd.discoveredTowns[clickIndex]);
						});
					}
				}
				else
				{
					Close(delegate
					{
						if (Profile.getInstance().activeSession.getPlayerShip().hasFuel())
						{
							RectTransform rectTransform3 = mapWindow.islands[pd.discoveredTowns[clickIndex]].transform as RectTransform;
							// The target is the island's right edge. An island at (100, 50) with
							// width 40 gives (140, 50).
							mapWindow.MoveTowardsWithRouteDrawn(new Vector2(rectTransform3.anchoredPosition.x + rectTransform3.sizeDelta.x, rectTransform3.anchoredPosition.y));
							mapWindow.FocusMap(rectTransform3.anchoredPosition);
						}
					});
				}
			});
			componentInChildren.onClick = buttonClickedEvent2;
			EventTrigger component2 = gameObject5.GetComponent<EventTrigger>();
			// On hover or select, the map is focused on the town's island and the island is
			// marked.
			Util.VoidCallback cb = delegate
			{
				_ = mapWindow.islands[pd.discoveredTowns[clickIndex]].transform;
				mapWindow.FocusIslandWithGamepad(pd.discoveredTowns[clickIndex]);
				mapWindow.FocusMap((mapWindow.islands[pd.discoveredTowns[clickIndex]].transform as RectTransform).anchoredPosition);
				mapWindow.MarkIsland(pd.discoveredTowns[clickIndex]);
			};
			// Clears the triggers so that only the listeners added below remain.
			component2.triggers.Clear();
			// Decided once, when Init runs. Later Show calls do not change these triggers.
			if (enableClicks)
			{
				Util.AddEventTriggerListener(component2, EventTriggerType.PointerEnter, cb);
				Util.AddEventTriggerListener(component2, EventTriggerType.Select, cb);
			}
			// The marker appears only while the player is on this town's island screen.
			if (activeSession.currentScreen == GameSession.CURRENT_SCREEN.ISLAND && activeSession.islandId == pd.discoveredTowns[k])
			{
				GameObject gameObject7 = IxnenexPoolManager.Create(activeCityMarkerPrefab, Vector3.zero, Quaternion.identity);
				gameObject7.transform.SetParent(rectTransform);
				gameObject7.transform.localScale = Vector3.one;
				RectTransform rectTransform3 = gameObject7.transform as RectTransform;
				// x = 25 + name width - marker width - 12. A 120-wide name and a 20-wide marker
				// give 113.
				rectTransform3.anchoredPosition = new Vector2(25f + rectTransform2.sizeDelta.x - rectTransform3.sizeDelta.x - 12f, -6f);
			}
			TradePostTileStruct tradePostTileStruct = activeSession.currentMap.islands[pd.discoveredTowns[k]].GetFirstTileWithType("ixnenex_tradepost") as TradePostTileStruct;
			if (tradePostTileStruct != null)
			{
				GameObject gameObject8 = IxnenexPoolManager.Create(dayInfoPrefab, Vector3.zero, Quaternion.identity);
				gameObject8.transform.SetParent(rectTransform);
				gameObject8.transform.localScale = Vector3.one;
				// refreshDay must be a valid index into daySprites.
				gameObject8.GetComponent<Image>().sprite = daySprites[tradePostTileStruct.refreshDay];
				rectTransform2 = (gameObject8.transform as RectTransform);
				rectTransform2.anchoredPosition = new Vector2(136f, 2f);
			}
			// num is reused here as the column counter and is reset for each row.
			num = 0;
			foreach (KeyValuePair<string, PriceDiscovery.PriceInfo> discoveredPrice in pd.discoveredPrices)
			{
				GameObject gameObject9 = IxnenexPoolManager.Create(priceInfoPrefab, Vector3.zero, Quaternion.identity);
				gameObject9.transform.SetParent(rectTransform);
				gameObject9.transform.localScale = Vector3.one;
				(gameObject9.transform as RectTransform).anchoredPosition = new Vector2(226f + 58f * (float)num, -1f);
				int priceIndex = -1;
				if (tradePostTileStruct != null)
				{
					priceIndex = tradePostTileStruct.GetPriceIndex(discoveredPrice.Key);
				}
				// -1 shows the not-available sprite. This also covers towns without a trade post
				// tile.
				if (priceIndex == -1)
				{
					gameObject9.GetComponent<Image>().sprite = itemNotAvailableSprite;
				}
				else
				{
					gameObject9.GetComponent<Image>().sprite = priceSprites[pd.GetPerceivedPriceIndex(discoveredPrice.Key, priceIndex)];
				}
				num++;
			}
			GameObject gameObject10 = IxnenexPoolManager.Create(overlayRowPrefab, Vector3.zero, Quaternion.identity);
			gameObject10.transform.SetParent(overlay);
			gameObject10.transform.localScale = Vector3.one;
			(gameObject10.transform as RectTransform).anchoredPosition = new Vector2(19f, -30 * k + 1);
		}
		// The scroll area grows only past 16 towns, by 30 per extra town plus 10. For example, 20
		// towns give a height of 130.
		if (pd.discoveredTowns.Count > 16)
		{
			overlay.sizeDelta = new Vector2(overlay.sizeDelta.x, 30 * (pd.discoveredTowns.Count - 16) + 10);
		}
		scrollableRect.normalizedPosition = new Vector2(0f, 1f);
		// The panel's top edge follows the row count. For example, 5 towns give -76 - 150 = -226.
		bottomPanel.offsetMax = new Vector2(bottomPanel.offsetMax.x, -76f - (float)(30 * pd.discoveredTowns.Count));
		bottomPanel.offsetMin = new Vector2(12f, 12f);
		rightPanel.offsetMax = new Vector2(-12f, -12f);
	}

	private Vector2 getLinepos(int lineIdx)
	{
		return new Vector2(0f, -30 * lineIdx - 1);
	}

	/// <summary>
	/// The first price sort is descending. Clicking the same key again flips the direction, and a
	/// new key resets it to descending. The price comparer keeps its direction separately from the
	/// distance comparer.
	/// </summary>
	private void sortByPrice(string key)
	{
		if (activePriceComparer == null)
		{
			activePriceComparer = new TownRowPriceComparer(priceDiscovery, key, false);
		}
		else if (activePriceComparer.currentlyComparedItem == key)
		{
			activePriceComparer.asc = !activePriceComparer.asc;
		}
		else
		{
			activePriceComparer.currentlyComparedItem = key;
			activePriceComparer.asc = false;
		}
		// List.Sort is not stable, so towns with equal values may swap places between sorts.
		townRows.Sort(activePriceComparer);
		RefreshRows();
	}

	/// <summary>
	/// The first distance sort is ascending, and each later call flips the direction.
	/// </summary>
	public void sortByDistance()
	{
		if (activeDistanceComparer == null)
		{
			activeDistanceComparer = new TownRowDistanceComparer(true);
		}
		else
		{
			activeDistanceComparer.asc = !activeDistanceComparer.asc;
		}
		townRows.Sort(activeDistanceComparer);
		RefreshRows();
	}

	/// <summary>
	/// Moves each row to the slot for its new index and rebuilds the menu in the new order. When
	/// there is no map window, the town names are made non-interactable and left out of the menu.
	/// </summary>
	private void RefreshRows()
	{
		menu.ClearButtons();
		int i = 0;
		for (int count = sortButtons.Count; i < count; i++)
		{
			menu.Add(sortButtons[i], 0);
		}
		int j = 0;
		for (int count2 = townRows.Count; j < count2; j++)
		{
			(townRows[j].rowLine.transform as RectTransform).anchoredPosition = getLinepos(j);
			if (mapWindow != null)
			{
				townRows[j].cityNameButton.interactable = true;
				menu.Add(townRows[j].cityNameButton, j + 1);
			}
			else
			{
				townRows[j].cityNameButton.interactable = false;
			}
		}
	}

	public void Show(Vector2 _measurableCenterPoint, MapWindow window)
	{
		// The indicator stays hidden until the open callback restores its scale.
		menu.selectionIndicator.transform.localScale = Vector3.zero;
		MenuManager.OpenWithOverlay(base.gameObject, menu.transform.GetChild(0).gameObject, menu, new Vector2(0f, -1500f), delegate
		{
			menu.selectionIndicator.transform.localScale = Vector3.one;
			menu.RefreshIndicator();
		}, Vector2.zero);
		mapWindow = window;
		if (!initialized)
		{
			// Rows reflect the towns and prices known when Show is first called.
			Init(Profile.getInstance().activeSession.priceDiscovery, Profile.getInstance().activeSession, mapWindow != null);
			initialized = true;
		}
		measurableCenterPoint = _measurableCenterPoint;
		// Distances are refreshed before RefreshRows, but the rows keep their current sort order
		// and are not re-sorted by the new distances.
		RefreshDistances(measurableCenterPoint);
		RefreshRows();
		scrollableRect.normalizedPosition = new Vector2(0f, 1f);
	}

	private void RefreshDistances(Vector2 center)
	{
		foreach (TownRowRecord townRow in townRows)
		{
			townRow.SetDistance(Vector2.Distance(center, Profile.getInstance().activeSession.currentMap.islands[priceDiscovery.discoveredTowns[townRow.discoveredTownIndex]].mapPos));
		}
	}

	public void CloseNoCb()
	{
		Close(null);
	}

	public void Close(Util.VoidCallback cb = null)
	{
		// Input is disabled before closing. cb runs only when CloseWithOverlay invokes its
		// completion delegate, and the town click actions depend on this.
		menu.interactable = false;
		menu.selectionIndicator.transform.localScale = Vector3.zero;
		MenuManager.CloseWithOverlay(base.gameObject, menu.transform.GetChild(0).gameObject, menu, new Vector2(0f, -1500f), delegate
		{
			if (cb != null)
			{
				cb();
			}
		});
	}

	public void ScrollGamepad(float scrollDir)
	{
		// Moves by 0.5 * deltaTime per frame, so the full range takes about 2 seconds. A negative
		// scrollDir raises y, which scrolls towards the top.
		float val = scrollableRect.normalizedPosition.y - 0.5f * Time.deltaTime * scrollDir;
		// Clamps the result to [0, 1].
		val = ((val < 0f) ? 0f : ((!(val > 1f)) ? val : 1f));
		scrollableRect.normalizedPosition = new Vector2(0f, val);
	}

	public void ScrollDown(float amount = 0.1f)
	{
		scrollableRect.normalizedPosition = new Vector2(0f, Mathf.Max(0f, scrollableRect.normalizedPosition.y - amount));
	}

	public void ScrollUp(float amount = 0.1f)
	{
		scrollableRect.normalizedPosition = new Vector2(0f, Mathf.Min(1f, scrollableRect.normalizedPosition.y + amount));
	}

	private void Update()
	{
		// R1 is checked first, so when both buttons are held only R1 scrolls.
		if (inputHandler.GetButton(PlayerInputAxes.GetR1SpecialName()))
		{
			ScrollGamepad(-1f);
		}
		else if (inputHandler.GetButton(PlayerInputAxes.GetR2SpecialName()))
		{
			ScrollGamepad(1f);
		}
	}

	public void AdjustElement()
	{
		// Uses the same more-than-16 threshold that Init uses to enlarge the scroll area.
		if (Profile.getInstance().activeSession.priceDiscovery.discoveredTowns.Count > 16)
		{
			menu.ScrollwithButtonPress(scrollableRect, overlay);
		}
	}
}
