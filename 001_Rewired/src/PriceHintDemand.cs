/*
 * Holds a reference to an Image used as a demand bar fill and has no logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class PriceHintDemand : MonoBehaviour
{
    public Image demandBarFill;
}
