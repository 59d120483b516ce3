/*
 * Fills a ship stats panel with localized lines for one ship's size, fuel, storage, crew, module
 * slots, speed and price, optionally compared against a second ship. addComparisonColor wraps each
 * numeric stat in a color chosen by comparing the two ships' values. When a real second ship is
 * given, its value is also appended in brackets. The price line shows either the list price or an
 * adjusted price with its rounded discount percentage.
 */
using UnityEngine;
using TMPro;

public class ShipStatsDisplay : MonoBehaviour
{
    public TextMeshProUGUI shipSize, maxShipFuel, fuelConsumption, storageSize, necessaryCrewSize, maxCrewSize, maxUpgradeSlots, maxSpeed, goldCost;

    private float formatFuel(float fuel)
    {
        // Rounds to two decimals: 1.2345 becomes 123.45, then 123, then 1.23.
        return Mathf.Round(fuel * 100) / 100f;
    }

    public void Set(ShipData original, ShipData comparedWith, int adjustedPrice = -1)
    {
        bool comparedWithSelf = false;
        // Without a second ship, the ship is compared with itself. Every stat is then equal and
        // stays uncolored, and no bracketed values are appended.
        if(comparedWith == null)
        {
            comparedWithSelf = true;
            comparedWith = original;
        }

        shipSize.text = TranslationHandler.Translate(ShipData.ShipTypeToSizeString(original.shipType));
        maxShipFuel.text = string.Format(TranslationHandler.Translate("ship_max_fuel"),addComparisonColor(Mathf.RoundToInt(comparedWith.maxFuel), Mathf.RoundToInt(original.maxFuel), Mathf.Round(original.maxFuel).ToString()));
        // The arguments are in the opposite order from the other stats, so a higher consumption on
        // the original counts as worse. Both values are rounded to whole numbers before comparing,
        // while the text shows two decimals.
        fuelConsumption.text = string.Format(TranslationHandler.Translate("ship_fuel_per_second"), addComparisonColor(Mathf.RoundToInt(original.getBaseConsumptionPerSecond()), Mathf.RoundToInt(comparedWith.getBaseConsumptionPerSecond()), formatFuel(original.getBaseConsumptionPerSecond()).ToString()));
        storageSize.text = string.Format(TranslationHandler.Translate("ship_storage_size"),
            addComparisonColor(comparedWith.mainShipContainer.storageCapacity,original.mainShipContainer.storageCapacity, original.mainShipContainer.storageCapacity.ToString()));
        necessaryCrewSize.text = string.Format(TranslationHandler.Translate("ship_necessary_people_size"), addComparisonColor(comparedWith.optimalCrew, original.optimalCrew, original.optimalCrew.ToString()));
        maxCrewSize.text = string.Format(TranslationHandler.Translate("ship_max_people_size"), addComparisonColor(comparedWith.maxCrew, original.maxCrew, original.maxCrew.ToString()));
        maxUpgradeSlots.text = string.Format(TranslationHandler.Translate("ship_max_module_slots"), addComparisonColor(comparedWith.addonSlotAmount, original.addonSlotAmount, original.addonSlotAmount.ToString()));
        maxSpeed.text = string.Format(TranslationHandler.Translate("ship_max_speed"), addComparisonColor(Mathf.RoundToInt(comparedWith.shipSpeed) , Mathf.RoundToInt(original.shipSpeed), Mathf.RoundToInt(original.shipSpeed).ToString()));

        if (adjustedPrice == -1) //Normal, for no purchases ever (Stat diff is before normal)
            goldCost.text = original.shipPrice.ToString();
        else
        {
            // Discount relative to the list price: list 200 and adjusted 150 give 100 - 75 = 25
            // percent off. An adjusted price equal to the list price gives 0 and uses the normal
            // price format.
            int percentOff = Mathf.RoundToInt(100 - (adjustedPrice / (float)original.shipPrice) * 100);
            if (percentOff == 0)
                goldCost.text = string.Format(TranslationHandler.Translate("price_normal"), adjustedPrice);
            else
                goldCost.text = string.Format(TranslationHandler.Translate("price_x_off"), adjustedPrice, percentOff);
        }
        if (!comparedWithSelf)
        {
            maxShipFuel.text += " (" + formatFuel(comparedWith.maxFuel) + ")";
            fuelConsumption.text += " (" + formatFuel(comparedWith.getBaseConsumptionPerSecond()) + ")";
            storageSize.text += " (" + comparedWith.mainShipContainer.storageCapacity + ")";
            necessaryCrewSize.text += " (" + comparedWith.optimalCrew.ToString() + ")";
            maxCrewSize.text += " (" + comparedWith.maxCrew.ToString() + ")";
            maxUpgradeSlots.text += " (" + comparedWith.addonSlotAmount.ToString() + ")";
            maxSpeed.text += " (" + Mathf.RoundToInt(comparedWith.shipSpeed) + ")";
        }
    }

    /// <summary>
    /// The first argument is the reference value and the second is the shown value. A lower shown
    /// value gets the red rich-text tag, a higher one gets the other color tag, and an equal one is
    /// returned plain.
    /// </summary>
    private string addComparisonColor(int oldStatValue, int newStatValue, string str)
    {
        if (oldStatValue > newStatValue) //red, bad
        {
            return "<color=#c1354b>"+str+"</color>";
        }else if(newStatValue > oldStatValue)
        {
            return "<color=#298757>" + str + "</color>";
        }else // it equals, neutral
        {
            return str;
        }
    }
}
