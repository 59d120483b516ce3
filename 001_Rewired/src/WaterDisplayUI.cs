/*
 * Water gauge for the player's ship. On enable it shows the stored amount and positions the fill
 * bar. On a water_added message it updates the text and tweens the bar to its new height over 0.25
 * seconds.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class WaterDisplayUI : MonoBehaviour, ObserverEngine.ObserverListener
{
    public RectTransform fill;
    public TextMeshProUGUI waterStorageText;
    bool connected;

    public void OnEnable()
    {
        // This guard stops repeated enables from registering the listener more than once.
        if (!connected)
        {
            SingletonTemplate<ObserverEngine>.instance.AddListener("fuel", this);
            connected = true;
        }
        waterStorageText.gameObject.SetActive(true);
        waterStorageText.text = Profile.getInstance().activeSession.getPlayerShip().waterStored.ToString();
        fill.anchoredPosition = new Vector2(fill.anchoredPosition.x, getYRatio());
    }

    private void OnDisable()
    {
        waterStorageText.gameObject.SetActive(false);
    }

    private float getYRatio()
    {
        ShipData ship = Profile.getInstance().activeSession.getPlayerShip();
        // The fill's y position runs from -72 when empty to 0 when full, capped at full. For
        // example, 30 of 60 gives -36.
        return -72f + (72f * Mathf.Min(1f, (ship.waterStored / (float)ship.getMaxWaterStored())));
    }

    public void Receive(ObserverEngine.ObserverMessage message)
    {
        if (message.key == "water_added")
        {
            waterStorageText.text = Profile.getInstance().activeSession.getPlayerShip().waterStored.ToString();
            // Finishes any running tween first so that two tweens do not compete over the
            // position.
            fill.DOComplete();
            fill.DOAnchorPosY(getYRatio(), 0.25f);
        }
    }
}
