/*
 * Drives the pause menu. OpenAnimation freezes time and opens the menu with an overlay, while
 * CloseAnimation restores time, announces the resume and slides the window away before closing it.
 * The button handlers save and quit, return to the main menu, resume or open options, each
 * starting the fish cursor's confirm animation.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Rewired;
using DG.Tweening;
using NorviVan;
using NorviVan.UI;
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
    public class PauseResumeEvent
    {
    }
    public enum PauseMenuEventType
    {
        Show,
        Hide,
        Toggle
    }

    public SimpleMenu activeMenu;

    public FishCursor fishCursor;

    public SelectedChildTracker selectionTracker;

    public SimpleMenu optionsMenu;

    private void Start()
    {
        selectionTracker = GetComponentInChildren<SelectedChildTracker>();
    }
    public void OpenAnimation()
    {
        // With timeScale 0 gameplay stops, so the close tween uses SetUpdate(true) to run on
        // unscaled time.
        Time.timeScale = 0;
        fishCursor.Idle();
        MenuManager.OpenWithOverlay(activeMenu, new Vector2(0, -1500), () => { });
    }
    public void Quit()
    {
        fishCursor.ConfirmAnimation();
        // Session state is written into the profile before the profile is saved and the
        // application quits.
        FindObjectOfType<GameSessionLoader>().SaveToActiveSession();
        Profile.getInstance().Save(true);
        SceneSwitcher.instance.TriggerCleanup();
        Application.Quit();
    }
    public void CloseAnimation()
    {
        Time.timeScale = 1;
        ObserverEngine.SendEventG<PauseResumeEvent>(this, null);

        GameObject overlay = activeMenu.Overlay();
        GameObject windowGO = activeMenu.Window();

        float dur = 0.5f;
        FadeUtil.FadeOutBg(overlay, dur * 1.5f, 0.0f, 0.5f);
        // Input is disabled before the slide so the menu cannot be used mid-animation.
        activeMenu.InputDisable();
        (windowGO.transform as RectTransform).DOAnchorPos(new Vector2(0, -450), dur).SetEase(Ease.InSine).OnComplete(() =>
        {
            // The menu closes and the overlay hides only after the 0.5 s slide has finished.
            MenuManager.AttemptClose(activeMenu);
            overlay?.gameObject.SetActive(false);

        }).SetUpdate(true);
    }
    public void MainMenu()
    {
        fishCursor.ConfirmAnimation();
        activeMenu.EarlyDisableInput();
        FindObjectOfType<GameSessionLoader>().SaveToActiveSession();
        Profile.getInstance().Save();
        
        // The scene switch waits for the cursor's confirm animation, timed in real time because
        // gameplay time may be paused.
        Util.RunAfterRealtime(this, fishCursor.GetConfirmDelay(), () => { SceneSwitcher.instance.SwitchMainMenu();});

    }
    public void Resume()
    {
        fishCursor.ConfirmAnimation();
        activeMenu.Close();
    }
    public void Options()
    {
        fishCursor.ConfirmAnimation();
        optionsMenu.Open();
    }
    public void OnSelectionChanged()
    {
        // The cursor returns to idle only when some child is actually selected.
        if(selectionTracker.CurrentSelectedChild != null)
        {
            fishCursor.Idle();
        }
    }
}
