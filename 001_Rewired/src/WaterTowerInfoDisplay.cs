/*
 * Shows a water tower's name and a line with remaining over maximum water, followed by the
 * localized per-day rate. For example, "40/100" followed by the translated text with the rate
 * inserted.
 */
using UnityEngine;
using TMPro;

public class WaterTowerInfoDisplay : MonoBehaviour
{
    public TextMeshProUGUI header;
    public TextMeshProUGUI waterValue;

    public void Init(string _name, WaterTowerTileStruct tile)
    {
        header.text = _name;
        waterValue.text = tile.waterLeft + "/" + tile.getMaxWater() + string.Format(TranslationHandler.Translate("water_per_day"), tile.getWaterPerDay());
    }
}
