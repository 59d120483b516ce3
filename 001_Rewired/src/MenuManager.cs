/*
 * Tracks open menus as a stack in activeMenus, with the last entry on screen. The static helpers
 * go through the single currentManager set in Awake and do nothing if there is none. Opening a
 * menu minimizes the one below it, and closing the top menu reopens the one beneath. Scheduled
 * actions run only while the stack is empty. OpenWithOverlay and CloseWithOverlay add a DOTween
 * slide, an overlay fade and a click guard, changing the stack at the start of opening and at the
 * end of closing.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class MenuManager : MonoBehaviour {
    public delegate void OnActionCallback();
    /// <summary>
    /// Implemented by each menu. reopening is true when a menu returns to the top; minimizing is
    /// true when another menu covers it.
    /// </summary>
    public interface Menu {
        string GetId();
        void MenuEnable(bool reopening);
        void MenuDisable(bool minimizing);
        void SetInteractable(bool isInteractable);
    }

    List<Menu> activeMenus = new List<Menu>();
    public static MenuManager currentManager;
    public bool destroyDuplicates;
    public List<OnActionCallback> scheduledActions = new List<OnActionCallback>();


    /// <summary>
    /// The first instance becomes currentManager. With destroyDuplicates set, it also persists
    /// across scene loads, and any later instance destroys its own GameObject.
    /// </summary>
    void Awake() {
        if (currentManager == null) {
            currentManager = this;
            if (destroyDuplicates) {
                DontDestroyOnLoad(gameObject);
            }
        } else if (destroyDuplicates && currentManager != this) {
            Destroy(gameObject);
            return;
        }
    }

    public static void AttemptOpen(Menu newActiveMenu, bool unique = false) {
        if (currentManager != null) {
            currentManager.Push(newActiveMenu, unique);
        }
    }

    public static void AttemptClose(Menu activeMenu) {
        if (currentManager != null) {
            currentManager.Pop(activeMenu);
        }
    }

    /// <summary>
    /// Pushing the menu already on top does nothing. With unique set, an existing entry moves to
    /// the top and is enabled with reopening true; without it, the same menu can appear twice.
    /// </summary>
    void Push(Menu newActiveMenu, bool unique = false) {
        Menu prevMenu = null;
        bool wasActive = false;
        if (activeMenus.Count > 0) {
            prevMenu = activeMenus[activeMenus.Count - 1];
            if (prevMenu == newActiveMenu) {
                return;
            }
        }
        if (unique && activeMenus.Contains(newActiveMenu)) {
            int idx = activeMenus.IndexOf(newActiveMenu);
            wasActive = true;
            activeMenus.RemoveAt(idx);
        }
        activeMenus.Add(newActiveMenu);
        if (prevMenu != null) {
            prevMenu.MenuDisable(true);
        }
        newActiveMenu.MenuEnable(wasActive);
    }

    /// <summary>
    /// Acts only if activeMenu is on top, so menus must close in the reverse order they opened.
    /// </summary>
    void Pop(Menu activeMenu) {
        if (activeMenus.Count > 0 && (activeMenus[activeMenus.Count - 1] == activeMenu)) {
            activeMenu.MenuDisable(false);
            activeMenus.RemoveAt(activeMenus.Count - 1);
            if (activeMenus.Count > 0) {
                activeMenus[activeMenus.Count - 1].MenuEnable(true);
            }
        }
    }

    /// <summary>
    /// Runs at most one queued action per frame, and only while no menu is open. An action that
    /// opens a menu therefore holds back the rest until that menu closes.
    /// </summary>
    void Update() {
        if (!hasMenuOpen() && scheduledActions.Count > 0) {
            scheduledActions[0]();
            scheduledActions.RemoveAt(0);
        }
    }

    public static void ScheduleOpen(OnActionCallback openAction) {
        if (currentManager != null) {
            currentManager.scheduledActions.Add(openAction);
        }
    }

    public bool hasMenuOpen() {
        return activeMenus.Count > 0;
    }

    public int CountOpen() {
        return activeMenus.Count;
    }

    public static void OpenWithOverlay(GameObject menuOverlay, GameObject menuContainer, Menu activeMenu, Vector2 startPos, OnActionCallback openCallback = null) {
        OpenWithOverlay(menuOverlay, menuContainer, activeMenu, startPos, openCallback, Vector2.zero);
    }

    public static void OpenWithOverlay(GameObject menuOverlay, GameObject menuContainer, Menu activeMenu, Vector2 startPos, OnActionCallback openCallback, Vector2 finalPos, bool fadeBg = true, bool enableSound = true, bool unique = false) {
        menuOverlay.gameObject.SetActive(true);
        if (fadeBg) {
            FadeUtil.FadeOutBg(menuOverlay, 0.25f, 0.5f, 0.0f, null);
        }
        // Always registered as unique, so an already open menu moves to the top instead of being
        // added twice.
        AttemptOpen(activeMenu, true);
        (menuContainer.transform as RectTransform).anchoredPosition = startPos;
        if (enableSound) {
            MusicHandler.currentHandler.PlayRandomizedAudio(MusicHolder.instance.menuSlides, 0.95f, 1.05f, 0.5f);
        }
        // The overlay's MenuMouseCloser stays off during the slide so a click cannot close a
        // half-open menu. The menu also stays non-interactive until OnComplete.
        if (menuOverlay.GetComponent<MenuMouseCloser>() != null) {
            menuOverlay.GetComponent<MenuMouseCloser>().enabled = false;
        }
        (menuContainer.transform as RectTransform).DOAnchorPos(finalPos, 0.33f).SetEase(Ease.OutQuad).SetUpdate(true).OnComplete(() => {
            activeMenu.SetInteractable(true);
            if (openCallback != null) {
                openCallback();
            }
            if (menuOverlay.GetComponent<MenuMouseCloser>() != null) {
                menuOverlay.GetComponent<MenuMouseCloser>().enabled = true;
            }
        });
        activeMenu.SetInteractable(false);
    }

    public static void CloseWithOverlay(GameObject menuOverlay, GameObject menuContainer, Menu activeMenu, Vector2 finalPos, OnActionCallback closeCallback = null, float closeTime = 0.33f, bool fadeBg = true, bool enableSound = true) {
        if (fadeBg) {
            FadeUtil.FadeOutBg(menuOverlay, closeTime * 0.75f, 0.0f, 0.5f, null);
        }
        if (menuOverlay.GetComponent<MenuMouseCloser>() != null) {
            menuOverlay.GetComponent<MenuMouseCloser>().enabled = false;
        }
        activeMenu.SetInteractable(false);
        if (enableSound) {
            MusicHandler.currentHandler.PlayRandomizedAudio(MusicHolder.instance.menuSlides, 0.95f, 1.05f, 0.5f);
        }
        (menuContainer.transform as RectTransform).DOAnchorPos(finalPos, closeTime).SetEase(Ease.InQuad).SetUpdate(true).OnComplete(() => {
            AttemptClose(activeMenu);
            menuOverlay.gameObject.SetActive(false);
            if (closeCallback != null) {
                closeCallback();
            }
        });
    }

    public Menu getCurrentMenu() {
        if (activeMenus.Count > 0) {
            return activeMenus[activeMenus.Count - 1];
        }
        return null;
    }

    public void DebugListMenus() {
        for (int i = 0; i < activeMenus.Count; i++) {
            Debug.Log("Open Menu:" + activeMenus[i].GetId());
        }
    }

    public bool isOpen(Menu menu) {
        return activeMenus.Contains(menu);
    }


}
