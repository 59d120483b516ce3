/*
 * Shows a popup with a given item sprite, plays the gain sound and slides it in with its overlay;
 * Close slides it back out and then runs the callback stored by the latest Show, if any.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "Item received" popup showing the sprite of a special item; onClosed runs once it is closed.
/// </summary>
public class ItemReceivedMenu : MonoBehaviour
{
    public Image itemImage;
    public GamepadMultiRowMenu menu;
    public Sprite seed1Sprite, seed2Sprite, seed4Sprite, seed5Sprite;

    private Util.VoidCallback onClosed;
    /// <summary>
    /// The off-screen spot below the view that the popup slides in from and back out to.
    /// </summary>
    private static readonly Vector2 HiddenPos = new Vector2(0f, -1500f);

    public void Show(Sprite item, Util.VoidCallback _onClosed = null)
    {
        itemImage.sprite = item;
        // Each Show replaces the stored callback, so only the latest one runs.
        onClosed = _onClosed;
        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.gainSound);
        MenuManager.OpenWithOverlay(gameObject, menu.gameObject, menu, HiddenPos, () => {
            menu.RefreshIndicator();
        });
    }

    public void Close()
    {
        MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, HiddenPos, () => {
            if (onClosed != null)
            {
                onClosed();
            }
        });
    }
}
