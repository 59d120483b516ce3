using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Quick-navigation popup of the world map: the visited islands nearest to a map position, nearest
/// first, plus a final cancel button. Picking an island sails there, or adds it to the caravan
/// route being edited.
/// </summary>
public class MapQuickNavMenu : MonoBehaviour
{
	private const int MAX_ISLANDS = 8;

	public GameObject navigationPrefab;
	public RectTransform targetParent;
	public GamepadMultiRowMenu menu;
	bool basePosSet;
	Vector2 basePos;

	bool actionTaken;

	MapWindow window;
	GameObject navBtn;
	List<int> islandIds = new List<int>();

	public void Show(MapWindow _window, GameObject _navBtn, Vector2 mapPos)
	{
		MusicHolder.instance.PlayButtonConfirm();
		window = _window;
		navBtn = _navBtn;
		actionTaken = false;
		if (!basePosSet)
		{
			basePosSet = true;
			basePos = (menu.transform as RectTransform).anchoredPosition;
		}
		menu.selectionIndicator.transform.localScale = Vector3.zero;
		MenuManager.OpenWithOverlay(gameObject, menu.gameObject, menu, basePos - new Vector2(250, 0), delegate
		{
			menu.selectionIndicator.transform.localScale = Vector3.one;
			menu.RefreshIndicator();
		}, basePos);

		Refresh(mapPos);
	}

	void Refresh(Vector2 mapPos)
	{
		menu.ClearButtons(true, true);

		List<IslandMapStruct> allIslands = Profile.getInstance().activeSession.currentMap.islands;
		islandIds.Clear();
		for (int i = 0; i < allIslands.Count; i++)
		{
			if (allIslands[i].visited)
			{
				islandIds.Add(i);
			}
		}
		islandIds.Sort((a, b) => Vector2.Distance(allIslands[a].mapPos, mapPos).CompareTo(Vector2.Distance(allIslands[b].mapPos, mapPos)));
		if (islandIds.Count > MAX_ISLANDS)
		{
			islandIds.RemoveRange(MAX_ISLANDS, islandIds.Count - MAX_ISLANDS);
		}

		// Row y is island y of the list; the cancel button takes the row after the last island.
		for (int i = 0; i <= islandIds.Count; i++)
		{
			GameObject newO = IxnenexPoolManager.Create(navigationPrefab, Vector3.zero, Quaternion.identity);
			newO.transform.SetParent(targetParent);
			newO.transform.localScale = Vector3.one;
			menu.Add(newO.GetComponent<Selectable>(), i);
			newO.GetComponentInChildren<TextMeshProUGUI>().text = i < islandIds.Count ? allIslands[islandIds[i]].name : TranslationHandler.Translate("cancel_interaction");
			newO.GetComponent<MultirowMenuButton>().buttonPressed = TryNavigate;
		}
	}

	public void TryNavigate(int x, int y)
	{
		// One navigation per opening.
		if (!actionTaken)
		{
			actionTaken = true;
			MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, basePos - new Vector2(250, 0), delegate
			{
				navBtn.SetActive(true);
				if (y < islandIds.Count)
				{
					// As a pick in the price table: the island becomes the caravan's next stop, or
					// the ship sails to its right edge.
					RectTransform rt = window.islands[islandIds[y]].transform as RectTransform;
					window.FocusMap(rt.anchoredPosition);
					if (window.GetMapMode() == MapWindow.MapMode.CaravanIslandChoice)
					{
						window.MarkIsland(islandIds[y]);
						window.caravanMenu.SetActiveIsland(islandIds[y]);
					}
					else if (window.selectedCaravan == null && Profile.getInstance().activeSession.getPlayerShip().hasFuel())
					{
						window.MoveTowardsWithRouteDrawn(new Vector2(rt.anchoredPosition.x + rt.sizeDelta.x, rt.anchoredPosition.y));
					}
				}
			}, y < islandIds.Count ? 0.15f : 0.33f);
		}
	}

	public void Close()
	{
		TryNavigate(0, islandIds.Count);
	}
}
