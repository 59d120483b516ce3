/*
 * Fills a fixed set of item slots for a trade post on the map scene. Slots past the item count are
 * hidden, and items past the slot count are not shown. Each shown slot gets an icon, a price
 * sprite from the perceived price index, and an unknown-price marker when the perceived index
 * differs from the real one. The tax line uses the reduced-tax template when the captain's
 * optimization skill level is above 0 or the tile has a discount level.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TradePostMapSceneInfoDisplay : MonoBehaviour
{
    public TextMeshProUGUI header;
    public TextMeshProUGUI taxDisplay;
    public TextMeshProUGUI newItemsOn;
    public Sprite[] priceSprites;
    public InfoDayDisplay[] itemDisplays;
    public void Init(TradePostTileStruct tile, PriceDiscovery pd)
    {
        header.text = tile.abandoned ? TranslationHandler.Translate("abandoned_tradepost") : TranslationHandler.Translate("ixnenex_tradepost");
        newItemsOn.text = string.Format(TranslationHandler.Translate("store_refresh_day"), InGameTimer.GetDayTextIcon(tile.refreshDay));
        for(int i = 0; i < itemDisplays.Length; i ++)
        {
            if (tile.tradeableItems.Length > i)
            {
                itemDisplays[i].Set(ResourceLoader.activeLoader.GetResource(tile.tradeableItems[i].key).icon);
                int perceivedPrice = pd.GetPerceivedPriceIndex(tile.tradeableItems[i].key, tile.tradeableItems[i].priceIndex);
                itemDisplays[i].additionalPriceImage.sprite = getPricingSprite(perceivedPrice);
                if (perceivedPrice != tile.tradeableItems[i].priceIndex)
                {
                    itemDisplays[i].unknownPriceIndicator.gameObject.SetActive(true);
                }
                else
                {
                    itemDisplays[i].unknownPriceIndicator.gameObject.SetActive(false);
                }
            }
            else
            {
                itemDisplays[i].gameObject.SetActive(false);
            }
        }

        GameSession gs = Profile.getInstance().activeSession;
        if(gs.captain.gameSkills.availableSkills[GameSkills.OPTIMIZATION_SKILL_ID].level > 0 || tile.discountLevel > 0)
        {
            // The tax ratio is scaled by 100 for display. For example, 0.75 shows as 75.
            taxDisplay.text = string.Format(TranslationHandler.Translate("income_tax_reduced"), tile.getTaxRatio(gs) * 100, tile.incomeTax);
        }
        else
        {
            taxDisplay.text = string.Format(TranslationHandler.Translate("income_tax"), tile.incomeTax);
        }
    }
    /// <summary>
    /// priceSprites needs at least five entries. Any index outside 0 to 3 uses entry 4.
    /// </summary>
    public Sprite getPricingSprite(int index)
    {
        if (index < 0 || index >= 4)
        {
            return priceSprites[4];
        }
        return priceSprites[index];
    }
}
