/*
 * Shows the first ship's fuel as a rounded number and a fill bar, plus a week icon picked from
 * weekImages. Updates arrive as ObserverEngine messages. Awake registers the listener and sets the
 * starting values from the active session. In a "fuel" message, data[0] is the fill fraction,
 * data[2] the displayed amount and data[3] a flag for an instant update.
 */
using static ObserverEngine;
using DG.Tweening;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class FuelInfoDisplay : MonoBehaviour, ObserverListener
{
    public TextMeshProUGUI displayText;
    public Image fillImage;
    public Image weekImage;
    public Sprite[] weekImages;

    public const float FUEL_FILL_DELAY = 1f;

    public void Receive(ObserverMessage message)
    {
        if(message.key == "fuel")
        {
            displayText.text = ((int)Mathf.Round((float)message.data[2])).ToString();
            // An increase waits FUEL_FILL_DELAY seconds and then tweens over 0.5 seconds, unless
            // data[3] asks for an instant update. A decrease is applied at once.
            if((float)message.data[0] > fillImage.fillAmount)
            {
                if((bool)message.data[3])
                {
                    fillImage.DOKill(true);
                    fillImage.fillAmount = (float)message.data[0];
                    return;
                }
                DOTween.Sequence().AppendInterval(FUEL_FILL_DELAY).Append(fillImage.DOFillAmount((float)message.data[0], 0.5f));
            } else
            {
                fillImage.fillAmount = (float)message.data[0];
            }
        } else
        {
            if(message.key == "IN_GAME_TIMER_NEW_WEEK")
            {
                // The week index wraps around the sprite array; for example, week 5 with 4 sprites
                // shows sprite 1.
                weekImage.sprite = weekImages[(int)message.data[0] % weekImages.Length];
            }
        }
    }

    void Awake()
    {
        SingletonTemplate<ObserverEngine>.instance.AddListener("fuel", this);
        SingletonTemplate<ObserverEngine>.instance.AddListener("IN_GAME_DAY_TIMER", this);
        displayText.text = ((int)Profile.getInstance().activeSession.ships[0].currentFuel).ToString();
        weekImage.sprite = weekImages[Profile.getInstance().activeSession.timer.week % weekImages.Length];
        fillImage.fillAmount = Profile.getInstance().activeSession.ships[0].currentFuel / Profile.getInstance().activeSession.ships[0].maxFuel;
    }
}
