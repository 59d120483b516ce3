/*
 * Fills the bazaar tooltip with one localized visitor-crowd label per day.
 */
using TMPro;
using UnityEngine;

public class MarketInfoDisplay : MonoBehaviour
{
    public TextMeshProUGUI header;
    public GameObject[] days;

    public static readonly string[] peopleIndicatorAmounts = new string[]
    {
        "a_few_visitors",
        "several_visitors",
        "pack_of_visitors",
        "horde_of_visitors",
        "swarm_of_visitors"
    };

    public void Init(MarketTileStruct tile)
    {
        header.text = TranslationHandler.Translate("ixnenex_bazaar");
        for (int i = 0; i < tile.peopleIndicator.Length; i++)
        {
            // Indicator values are 1-based: 1 maps to a_few_visitors and 5 to swarm_of_visitors.
            // days needs at least as many entries as peopleIndicator.
            days[i].GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate(peopleIndicatorAmounts[tile.peopleIndicator[i] - 1]);
        }
    }
}
