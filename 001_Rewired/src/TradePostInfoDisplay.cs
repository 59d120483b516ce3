/*
 * Builds a trade post info panel: a title chosen by the abandoned flag, the refresh day, and one
 * pooled row per tradeable item showing its icon and price label. The panel height is set from the
 * item count. Prices come from PriceDiscovery's perceived index, and "(?)" is appended when that
 * differs from the real index. Util.ReturnAllChildrenOfType is called for InfoDayDisplay children
 * before the new rows are created.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TradePostInfoDisplay : MonoBehaviour
{
    public TextMeshProUGUI name;
    public TextMeshProUGUI newItemsOn;
    public TextMeshProUGUI moneyLeft;
    public GameObject descriptionPrefab;
    public void Init(TradePostTileStruct tile, PriceDiscovery pd)
    {
        name.text = tile.abandoned ? TranslationHandler.Translate("abandoned_tradepost") : TranslationHandler.Translate("ixnenex_tradepost");
        newItemsOn.text = string.Format(TranslationHandler.Translate("store_refresh_day"), InGameTimer.GetDayTextIcon(tile.refreshDay));
        Util.ReturnAllChildrenOfType<InfoDayDisplay>(transform);
        // Height is 100 plus 32 per item plus 16. For example, 3 items give 212.
        var myBottom = 100 + tile.tradeableItems.Length * 32 + 16;
        (transform as RectTransform).sizeDelta = new Vector2((transform as RectTransform).sizeDelta.x, myBottom);
        for(int i = 0; i < tile.tradeableItems.Length; i ++)
        {
            // Rows are taken from IxnenexPoolManager, keyed by descriptionPrefab.
            GameObject amo = IxnenexPoolManager.Create(descriptionPrefab, Vector3.zero, Quaternion.identity);
            amo.GetComponent<InfoDayDisplay>().Set(ResourceLoader.activeLoader.GetResource(tile.tradeableItems[i].key).icon);
            int perceivedPrice = pd.GetPerceivedPriceIndex(tile.tradeableItems[i].key, tile.tradeableItems[i].priceIndex);
            amo.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate(getPricingText(perceivedPrice));
            if (perceivedPrice != tile.tradeableItems[i].priceIndex)
            {
                var t = amo.GetComponentInChildren<TextMeshProUGUI>();
                t.text += "(?)";
            }
            amo.transform.SetParent(transform);
            // SetParent keeps world transform by default, so local scale is reset to one
            // afterwards.
            amo.transform.localScale = Vector2.one;
            (amo.transform as RectTransform).anchoredPosition = new Vector2(4, (-name.rectTransform.sizeDelta.y - newItemsOn.rectTransform.sizeDelta.y) - (amo.transform as RectTransform).sizeDelta.y * i); 

        }
        moneyLeft.text = tile.moneyleft.ToString();
    }
    /// <summary>
    /// Maps 0 to 3 to translation keys. Any other value, including a negative one, gives the very
    /// expensive key.
    /// </summary>
    public static string getPricingText(int index)
    {
        switch(index)
        {
            case 0:
                return "pricing_cheap";
            case 1:
                return "pricing_below_normal";
            case 2:
                return "pricing_normal";
            case 3:
                return "pricing_expensive";
            default:
                return "pricing_very_expensive";
        }
    }
}
