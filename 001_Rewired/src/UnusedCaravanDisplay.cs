/*
 * Badge showing a caravan count received through observer messages, scaled to zero when the count
 * is zero or less.
 */
using UnityEngine;
using TMPro;

public class UnusedCaravanDisplay : MonoBehaviour, ObserverEngine.ObserverListener
{
    /// <summary>
    /// Last count received; Refresh reads only this field.
    /// </summary>
    int caravanAmount;
    public TextMeshProUGUI displayText;

    public void Awake()
    {
        SingletonTemplate<ObserverEngine>.instance.AddListener("caravan_info", this);
    }

    public void Receive(ObserverEngine.ObserverMessage message)
    {
        if(message.key == "caravan_amount")
        {
            // The first payload element must be a boxed int, or the cast throws.
            caravanAmount = (int)message.data[0];
            Debug.Log("Spare caravan amount updated: " + caravanAmount);
            Refresh();
        }
    }

    public void Refresh()
    {
        if (caravanAmount > 0)
        {
            transform.localScale = Vector3.one;
            displayText.text = caravanAmount.ToString();
        }
        else
            transform.localScale = Vector3.zero;
    }    
}
