/*
 * Shows a message with two labelled choices through the shared overlay, sliding the dialog in from
 * below the screen and back out again, and remembers which action each choice runs once the dialog
 * has closed.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// Two-button confirmation dialog; either button closes it and then runs its action, if any.
/// </summary>
public class ModalMenu : MonoBehaviour
{
    /// <summary>
    /// Set by whichever instance wakes last; Awake then hides it, so it stays inactive until Show
    /// opens it.
    /// </summary>
    public static ModalMenu currentMenu;

    public TextMeshProUGUI message;
    public TextMeshProUGUI leftLabel;
    public TextMeshProUGUI rightLabel;
    public GamepadMultiRowMenu menu;

    private MenuManager.OnActionCallback onLeft;
    private MenuManager.OnActionCallback onRight;
    /// <summary>
    /// Spot below the screen where the dialog rests while hidden; Show slides it from here to
    /// Vector2.zero.
    /// </summary>
    private static readonly Vector2 HiddenPos = new Vector2(0f, -1500f);

    void Awake()
    {
        currentMenu = this;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// fadeBackground darkens what lies behind the dialog while it is open.
    /// </summary>
    public void Show(string _message, string _leftLabel, string _rightLabel, MenuManager.OnActionCallback _onLeft, MenuManager.OnActionCallback _onRight = null, bool fadeBackground = false)
    {
        message.text = _message;
        leftLabel.text = _leftLabel;
        rightLabel.text = _rightLabel;
        onLeft = _onLeft;
        onRight = _onRight;
        MenuManager.OpenWithOverlay(gameObject, menu.gameObject, menu, HiddenPos, () => {
            menu.RefreshIndicator();
        }, Vector2.zero, fadeBackground);
    }

    public void PressLeft()
    {
        MusicHolder.instance.PlayButtonConfirm();
        // The left action is handed to the close, so it runs only after the overlay has closed;
        // left plays the confirm sound, right the cancel sound.
        MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, HiddenPos, onLeft);
    }

    public void PressRight()
    {
        MusicHolder.instance.PlayButtonCancel();
        MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, HiddenPos, onRight);
    }
}
