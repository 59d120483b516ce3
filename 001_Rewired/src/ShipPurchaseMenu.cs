using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Panel of the island scene's ship purchases; its canvas hosts the fade when a bought ship
/// replaces the docked one.
/// </summary>
public class ShipPurchaseMenu : SingletonPanel
{
    public Canvas canvas;

    /// <summary>
    /// Fades the given canvas to black and reloads the island scene, so the newly bought ship is
    /// the one docked there.
    /// </summary>
    public static void ReloadOnNewShipPurchase(Canvas fadeCanvas)
    {
        SingletonTemplate<Fader>.instance.SetColor(Color.black);
        SingletonTemplate<Fader>.instance.FadeNormalCallback(fadeCanvas.transform as RectTransform, 0f, 1f, 0.33f, true, delegate
        {
            SceneManager.LoadScene("MapScene");
        });
    }
}
