/*
 * Fills an info panel for a chicken tile from a ShipWreckChickenTileStruct. Init first checks the
 * island status, then for a nest tile checks the chicken stage, and sets the header, the main text
 * line and an optional progress bar. Each branch sets the bar's visibility itself, so a second
 * Init call does not keep the bar state from the first. A tile whose status is neither
 * WAITING_FOR_CHICKEN nor CHICKEN leaves every field as it was.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChickenInfoDisplay : MonoBehaviour
{
    public TextMeshProUGUI header;
    public Image wheatIcon;
    public TextMeshProUGUI wheatLeft;
    public GameObject statusBar;
    public Image barFill;
    public TextMeshProUGUI barStatus;
    public void Init(ShipWreckChickenTileStruct tile)
    {
        if (tile.status == ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN)
        {
            header.text = TranslationHandler.Translate("chicken_nest");
            switch(tile.chickenStage)
            {
                case ShipWreckChickenTileStruct.CHICKEN_STAGE.NEEDS_WHEAT:
                    statusBar.gameObject.SetActive(false);
                    barStatus.gameObject.SetActive(false);
                    // The wheat icon is turned off in every branch, so no state of this method
                    // ever shows it.
                    wheatIcon.enabled = false;
                    // The number 100 is placed into the translated template's placeholder.
                    wheatLeft.text = string.Format(TranslationHandler.Translate("deliver_x_wheat_for_egg_prep"), 100);
                    break;
                case ShipWreckChickenTileStruct.CHICKEN_STAGE.NEEDS_EGG:
                    statusBar.gameObject.SetActive(false);
                    barStatus.gameObject.SetActive(false);
                    wheatIcon.enabled = false;
                    wheatLeft.text = TranslationHandler.Translate("deliver_egg");
                    break;
                case ShipWreckChickenTileStruct.CHICKEN_STAGE.GROWING:
                    statusBar.gameObject.SetActive(true);
                    barStatus.gameObject.SetActive(true);
                    wheatIcon.enabled = false;
                    wheatLeft.text = TranslationHandler.Translate("hatching_in_progress");
                    // Growth is measured against 15. For example, chickenGrowth 6 fills the bar to
                    // 0.4.
                    barFill.fillAmount = tile.chickenGrowth / 15f;
                    barStatus.text = TranslationHandler.Translate("growth");
                    break;
            }
        }
        else if (tile.status == ShipWreckChickenTileStruct.ISLAND_STATUS.CHICKEN)
        {
            header.text = TranslationHandler.Translate("chicken_chi");
            statusBar.gameObject.SetActive(true);
            barStatus.gameObject.SetActive(true);
            wheatIcon.enabled = false;
            // Egg progress is measured against 30. For example, eggCompletion 15 fills the bar
            // halfway.
            barFill.fillAmount = tile.eggCompletion / 30f;
            barStatus.text = string.Format(TranslationHandler.Translate("egg_amount"), tile.eggsStored);
            // The template receives three arguments (stored wheat, 15 and 1); the translated
            // string decides which of them appear.
            wheatLeft.text = string.Format(TranslationHandler.Translate("wheat_left"), tile.wheatStored, 15, 1);
        }
    }
}
