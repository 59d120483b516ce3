using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class CarrotMinigameMenu : MonoBehaviour
{
    public static CarrotMinigameMenu carrotMenu;
    public Image[] noteSprites;
    public Button[] buttons;
    public GamepadMultiRowMenu choiceMenu;

    public interface ButtonPressRegisterer
    {
        void RegisterInput(int num);
        void CancelInput();
    }

    private ButtonPressRegisterer buttonRegister; // The player will either attempt to hit the note or fail.

    public void Awake()
    {
        // A single static reference, so only one instance should exist; the panel starts hidden
        // until Show.
        carrotMenu = this;
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Disable all controls
    /// </summary>
    public void DisableInput()
    {
        ((RectTransform)choiceMenu.transform).DOAnchorPosY(-500f, 0.4f).SetEase(Ease.InSine);
    }

    /// <summary>
    /// Slide all controls where they should usually be.
    /// </summary>
    public void EnableInput()
    {
        ((RectTransform)choiceMenu.transform).DOAnchorPosY(-500 + 250, 0.4f).SetEase(Ease.OutSine);
    }

    /// <summary>
    /// Show the entire screen. Begin one part of the rhythm, and adjust what color to show to the player.
    /// </summary>
    /// <param name="colors">Color pool per stage. The player has to guess which note fits where.</param>
    /// <param name="_buttonRegister">Barker the game wishes to talk to when there's an input on the game.</param>
    public void Show(Color[] colors, ButtonPressRegisterer _buttonRegister)
    {
        MenuManager.OpenWithOverlay(this.gameObject, choiceMenu.gameObject, choiceMenu, new Vector2(0f, -1500f), null, new Vector2(0f, -1500f), false, true);

        buttonRegister = _buttonRegister;

        // colors, noteSprites and buttons must each hold at least buttons.Length entries.
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].image.color = colors[i];
            noteSprites[i].color = colors[i];
        }
    }
    /// <summary>
    /// Cancel minigame, if possible.
    /// </summary>
    private void Update()
    {
        // Only the keyboard Escape key cancels; buttonRegister must already be set by Show.
        if (choiceMenu.inputHandler.controllers.Keyboard.GetKeyDown(KeyCode.Escape))
        {
            CancelInput();
        }
    }
    public void CancelInput()
    {
        buttonRegister.CancelInput();
    }

    /// <summary>
    /// Hides the overlay.
    /// </summary>
    public void Hide()
    {
        MenuManager.CloseWithOverlay(this.gameObject, choiceMenu.gameObject, choiceMenu, new Vector2(0f, -1500f), delegate
        {
        }, 0.33f, false, true);
    }

    /// <summary>
    /// Recognize a button input.
    /// </summary>
    /// <param name="num">Button pressed</param>
    public void ButtonPress(int num)
    {
        buttonRegister.RegisterInput(num);
    }
}
