/*
 * Opens and closes a hint menu through MenuManager, sliding it from 1500 units below. The menu
 * stays non-interactive until the open animation's callback enables it.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class GameTip : MonoBehaviour
{
    public GamepadMultiRowMenu hintMenu;
    void Start()
    {
    }
    public void Show()
    {
        MenuManager.OpenWithOverlay(this.gameObject, hintMenu.gameObject, hintMenu, new Vector2(0f, -1500f), new MenuManager.OnActionCallback(() =>
        {
            hintMenu.interactable = true;
        }));
        hintMenu.interactable = false;
    }
    public void Hide()
    {
        MenuManager.CloseWithOverlay(this.gameObject, hintMenu.gameObject, hintMenu, new Vector2(0f, -1500f), new MenuManager.OnActionCallback(() =>
        {
        }), 0.33f, true, true);
    }
}
