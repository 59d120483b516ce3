/*
 * Pause menu that stops the game by setting timeScale to 0 and offers continue, quit to the main
 * menu, and a settings submenu. The actionTaken flag blocks Continue and Quit while an open or
 * close animation is in flight, and the animation callbacks clear it. Opening settings closes this
 * menu first and opens the settings menu from the close callback; CloseSettings reverses this.
 * Each second menu therefore opens only after the first has finished closing.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using Rewired;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class PauseMenu : MonoBehaviour
{
    public GamepadMultiRowMenu menu;
    private bool actionTaken;
    private delegate void OnActionTaken();
    public Canvas canvas;
    public SettingsMenu settingsMenu;

    public void Show()
    {
        actionTaken = true;
        // Time stops at once, before the open animation; Close restores timeScale to 1 only after
        // its own close animation completes.
        Time.timeScale=0f;
        menu.selectionIndicator.transform.localScale = Vector3.zero;
        MenuManager.OpenWithOverlay(
            gameObject,
            menu.gameObject,
            menu,
            new Vector2(0f, -1500f),
            new MenuManager.OnActionCallback(() =>
            {
                menu.selectionIndicator.transform.localScale = Vector3.one;
                menu.RefreshIndicator();
                actionTaken = false;
            })
        );
    }

    public void Continue()
    {
        if (!actionTaken)
        {
            Close(null);
        }
    }

    public void Quit()
    {
        if (!actionTaken)
        {
            actionTaken = true;
            // The save is requested before the fade starts, and the main menu scene loads only
            // when the fade completes and invokes onSaveComplete.
            SingletonTemplate<Fader>.instance.SetColor(Color.black);
            UnityEvent onSaveComplete = new UnityEvent();
            LoadingIndicator.Show(TranslationHandler.Translate("saving"), -1f);
            Profile.getInstance().Save(true);
            onSaveComplete.AddListener(new UnityEngine.Events.UnityAction(() =>
            {
                EffectDirector.activeDirector.HideHint();
                // The pause set timeScale to 0, so it is restored to 1 before the scene change.
                Time.timeScale = 1f;
                 SceneManager.LoadSceneAsync("MainMenuScene");
                 MusicHandler.currentHandler.FadeOutMusic(0.5f);
            }));
            SingletonTemplate<Fader>.instance.Fade(
                 this.canvas.transform as RectTransform,
                 0f,
                 1f,
                 1f,
                 true,
                 onSaveComplete
            );
        }
    }

    /// <summary>
    /// The optional action runs after the close animation, once timeScale is back to 1.
    /// </summary>
    private void Close(OnActionTaken action)
    {
        menu.interactable = false;
        actionTaken = true;
        menu.selectionIndicator.transform.localScale = Vector3.zero;
        MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, new Vector2(0f, -1500f), new MenuManager.OnActionCallback(() =>
        {

            actionTaken = false;
            Time.timeScale=1f;
            if(action != null)
                action();
        }), 0.33f, true, true);
    }

    public void OpenSettings()
    {
        // Uses the menu's parent as the overlay object here and in BackToMainMenu, rather than
        // gameObject as Show and Close do.
        MenuManager.CloseWithOverlay(menu.transform.parent.gameObject, menu.gameObject, menu, new Vector2(0f, -1500f), new MenuManager.OnActionCallback(() =>
        {
            MenuManager.OpenWithOverlay(settingsMenu.gameObject, settingsMenu.menu.gameObject, settingsMenu.menu, new Vector2(0f, -1500f), new MenuManager.OnActionCallback(() =>
            {
                settingsMenu.menu.selectionIndicator.gameObject.SetActive(true);
                // Settings receives CloseSettings as its return callback only after its open
                // animation, and its indicator stays hidden until then.
                settingsMenu.Init(this.CloseSettings);
                settingsMenu.menu.RefreshIndicator();
            }));
            settingsMenu.menu.selectionIndicator.gameObject.SetActive(false);
        }), 0.33f, true, true);
    }

    public void CloseSettings()
    {
        BackToMainMenu(settingsMenu.gameObject, settingsMenu.menu.gameObject, settingsMenu.menu);
    }

    /// <summary>
    /// General return path: it closes the given menu, then reopens this pause menu with its
    /// indicator hidden until the open animation ends. timeScale stays 0 throughout the settings
    /// round trip.
    /// </summary>
    public void BackToMainMenu(GameObject closedMenuOverlay, GameObject menuContainer, GamepadMultiRowMenu closedMenu)
    {
        MenuManager.CloseWithOverlay(closedMenuOverlay, menuContainer, closedMenu, new Vector2(0f, -1500f), new MenuManager.OnActionCallback(() =>
        {
            MenuManager.OpenWithOverlay(this.menu.transform.parent.gameObject, this.menu.gameObject, this.menu, new Vector2(0f, -1500f), new MenuManager.OnActionCallback(() =>
            {
                this.menu.selectionIndicator.gameObject.SetActive(true);
                this.menu.RefreshIndicator();
            }));
            this.menu.selectionIndicator.gameObject.SetActive(false);
        }), 0.33f, true, true);
    }
}
