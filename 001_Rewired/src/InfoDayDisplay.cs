/*
 * Holds a resource image, which is the only thing Set changes, plus two more UI references.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InfoDayDisplay : MonoBehaviour {

    public Image resourceImage, additionalPriceImage;
    public GameObject unknownPriceIndicator;

    public void Set(Sprite icon)
    {
        resourceImage.sprite = icon;
    }

}
