/*
 * Drives one slot button: Init sets its sprite, stores the ship and slot index, and sets a fill
 * bar whose color blends from reducedColor at 0 to increasedColor at 1. ChangeFill later animates
 * that bar to a new value. OnHover reads the stored ship and index to choose which hint
 * EffectDirector shows, so Init must run before hover events arrive. The operation mode chosen at
 * Init changes the empty-slot text and the last ShowHint argument.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ExistingPartButton : MonoBehaviour
{
    public UnityEngine.UI.Image partImage;

    ShipData activeShip;

    public int idx;

    /// <summary>
    /// UPGRADE_PANEL picks the "choose a module" text for empty slots and passes true as ShowHint's
    /// last argument; SHIP_INFO_PANEL picks the "none installed" text and passes false.
    /// </summary>
    public enum OPERATION_MODE
    {
        UPGRADE_PANEL,
        SHIP_INFO_PANEL
    }

    public Color32 defaultColor = new Color32(72, 172, 107, 255);
    public Color32 reducedColor = new Color32(236, 72, 107, 255);
    public Color32 increasedColor = new Color32(72, 225, 107, 255);
    public Image barFill;

    OPERATION_MODE currentOperationMode;

    const float SLOT_FILL_TIME = .75f;

    // Sets in the sprite corresponding to the passed in part
    public void Init(Sprite buttonSprite, ShipData _ship, int _idx, OPERATION_MODE _currentOperationMode, float fill)
    {
        partImage.sprite = buttonSprite;
        
        currentOperationMode = _currentOperationMode;

        // Finishing any running tween first stops an earlier ChangeFill from overwriting the color
        // and fill set here. For example, fill .5 gives the color halfway between reducedColor and
        // increasedColor.
        barFill.DOComplete();
        barFill.color = Color.Lerp(reducedColor, increasedColor, fill);

        idx = _idx;
        activeShip = _ship;

        // A missing sprite is drawn fully transparent instead of as a white box.
        if(partImage.sprite == null)
        {
            partImage.color = new Color(0f,0f,0f,0f);
        } else
        {
            partImage.color = Color.white;
        }

        // A negative fill hides the bar and its parent, while zero or more shows both.
        if (fill >=0f)
        {
            barFill.transform.parent.gameObject.SetActive(true);
            barFill.gameObject.SetActive(true);
            barFill.fillAmount = fill;

        } else
        {
            barFill.transform.parent.gameObject.SetActive(false);
            barFill.gameObject.SetActive(false);
        }
    }

    public void ChangeFill(float newVal)
    {
        // DOComplete(true) jumps a running tween to its end value, so the current fill is read
        // first and put back. The new tween then starts from where the bar visibly was.
        var currentVal = barFill.fillAmount;
        barFill.DOComplete(true);
        barFill.fillAmount = currentVal;

        var newColor = Color.Lerp(reducedColor, increasedColor, newVal);
        // The bar flashes the full increased or reduced color by direction, with equal values
        // counting as reduced. It then fades over SLOT_FILL_TIME to the blended color for newVal
        // while the fill moves; going from .4 to .7 flashes increasedColor.
        barFill.color = (newVal > currentVal) ? increasedColor : reducedColor;
        barFill.DOColor(newColor, SLOT_FILL_TIME);
        barFill.DOFillAmount(newVal, SLOT_FILL_TIME);
    }

    public void OnHover()
    {
        // Indices at or past addonSlotAmount are not module slots and get the close-window hint,
        // anchored to this button instead of its parent.
        if (idx < activeShip.addonSlotAmount)
        {
            // An addon whose integer value is 0 is treated as an empty slot.
            if((int) activeShip.addonSlots[idx].addon == 0)
            {
                EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, transform.parent as RectTransform,
                    transform.position, TranslationHandler.Translate("empty_module_slot"),
                    (currentOperationMode == OPERATION_MODE.UPGRADE_PANEL)
                        ? TranslationHandler.Translate("choose_module_for_that_spot")
                        : TranslationHandler.Translate("no_module_installed_in_this_spot"),
                    true, new Vector2(.5f, 0), transform as RectTransform,
                    new Vector2(.5f, 1.25f),
                    (currentOperationMode == OPERATION_MODE.SHIP_INFO_PANEL) ? false : true);
            } else
            {
                // The name and description come from the MODULE_PURCHASE_REQUIREMENTS entry for
                // the installed addon and are passed through the translator.
                EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, transform.parent as RectTransform, transform.position, TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[activeShip.addonSlots[idx].addon].name), 
                                                        TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[activeShip.addonSlots[idx].addon].GetDesc()), 
                                                        true, new Vector2(.5f, 0), transform as RectTransform, 
                                                        new Vector2(.5f, 1.25f), 
                                                        (currentOperationMode == OPERATION_MODE.SHIP_INFO_PANEL) ? false : true);
            }
        } else
        {
            EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, transform as RectTransform, transform.position, TranslationHandler.Translate("close_upgrade_window"),
                                                       TranslationHandler.Translate("close_upgrade_window_desc"), true, new Vector2(.5f, 0),
                                                       transform as RectTransform, new Vector2(.5f, 1.25f),
                                                       (currentOperationMode == OPERATION_MODE.SHIP_INFO_PANEL) ? false : true);
        }
    }

    public void OnHoverOut()
    {
        EffectDirector.activeDirector.HideHint();
    }
}
