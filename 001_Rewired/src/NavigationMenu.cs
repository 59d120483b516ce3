/*
 * Shows a slide-in list with one button per island of the given IslandRenderer, plus a final
 * cancel button. Show records the renderer and the navigation button, captures the menu's resting
 * position once, opens the panel and rebuilds the buttons. Pressing a button runs TryNavigate,
 * which closes the panel, reactivates the navigation button and, for an island row, triggers that
 * island's interaction icon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class NavigationMenu : MonoBehaviour
{
	public GameObject navigationPrefab;
	public RectTransform targetParent;
	public GamepadMultiRowMenu menu;
	/// <summary>
	/// basePos comes from the first Show only, so every later open and close offset is measured
	/// from that original anchored position.
	/// </summary>
	bool basePosSet;
	Vector2 basePos;

	/// <summary>
	/// Blocks a second TryNavigate. It is reset by Show and again when the open transition
	/// completes.
	/// </summary>
	public bool actionTaken;

	/// <summary>
	/// A button's y index equals its island's list index. The cancel button gets islandList.Count,
	/// which TryNavigate treats as no island.
	/// </summary>
	public void Refresh()
	{
		menu.ClearButtons(true, true);

		for (int i = 0; i < iRenderer.islandList.Count; i++)
		{
			GameObject newO = IxnenexPoolManager.Create(navigationPrefab, Vector3.zero, Quaternion.identity);
			newO.transform.SetParent(targetParent);
			menu.Add(newO.GetComponent<Selectable>(), i);
			// Also searches inactive children. The label is the translated building type of the
			// icon's tile.
			BuildingInteractionIcon icon = iRenderer.islandList[i].GetComponentInChildren<BuildingInteractionIcon>(true);
			newO.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate(icon.islandTile.buildingType);

			newO.GetComponent<MultirowMenuButton>().buttonPressed = TryNavigate;
			newO.transform.localScale = Vector3.one;
		}

		GameObject go = IxnenexPoolManager.Create(navigationPrefab, Vector3.zero, Quaternion.identity);
		go.transform.SetParent(targetParent);
		go.transform.localScale = Vector3.one;
		menu.Add(go.GetComponent<Selectable>(), iRenderer.islandList.Count);
		go.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("cancel_interaction");
		go.GetComponent<MultirowMenuButton>().buttonPressed = TryNavigate;
	}

	/// <summary>
	/// Island choices close with a shorter duration argument (0.15) than cancel (0.33). The icon's
	/// OnMouseDown fires only if that component is enabled.
	/// </summary>
	public void TryNavigate(int x, int y)
	{
		if (!actionTaken)
		{
			actionTaken = true;
			MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, basePos - new Vector2(250, 0), delegate
			{
				navBtn.gameObject.SetActive(true);
				if (y < iRenderer.islandList.Count)
				{
					BuildingInteractionIcon icon = iRenderer.islandList[y].GetComponentInChildren<BuildingInteractionIcon>(true);
					if (icon.enabled)
						icon.OnMouseDown();
				}
			}, y < iRenderer.islandList.Count ? 0.15f : 0.33f);
		}
	}

	public void Close()
	{
		MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, basePos - new Vector2(250, 0), delegate
		{
			navBtn.gameObject.SetActive(true);
		}, 0.33f);
	}

	IslandRenderer iRenderer;

	GameObject navBtn;
	/// <summary>
	/// The indicator is scaled to zero while the panel slides in from 250 units left of basePos,
	/// and restored on arrival.
	/// </summary>
	public void Show(IslandRenderer _renderer, GameObject _navBtn)
	{
		MusicHolder.instance.PlayButtonConfirm();
		LocalMapScene.instance.StopDockingAnimation();
		actionTaken = false;
		navBtn = _navBtn;
		if (!basePosSet)
		{
			basePosSet = true;
			basePos = (menu.transform as RectTransform).anchoredPosition;
		}
		iRenderer = _renderer;
		menu.selectionIndicator.transform.localScale = Vector3.zero;
		MenuManager.OpenWithOverlay(gameObject, menu.gameObject, menu, basePos - new Vector2(250, 0), delegate
		{
			menu.selectionIndicator.transform.localScale = Vector3.one;
			menu.RefreshIndicator();
			actionTaken = false;
		}, basePos);

        // Buttons are built after the open transition has been started.
        Refresh();
	}
}
