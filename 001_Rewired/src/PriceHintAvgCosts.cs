/*
 * Holds a reference to one text label for a price hint and has no logic of its own.
 */
using UnityEngine;
using TMPro;

public class PriceHintAvgCosts : MonoBehaviour
{
    public TextMeshProUGUI priceLabel;
}
