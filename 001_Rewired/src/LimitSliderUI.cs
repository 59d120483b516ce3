/*
 * Edits one resource's production limit on a production tile through a slider counted in stacks.
 * The tile stores the limit in units, stacks times max stack size, or -1 for no limit, which the
 * slider shows as its maximum. Init loads the stored limit into the slider and OnValueChanged
 * writes it back; both then relabel from the tile.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LimitSliderUI : MonoBehaviour
{
    public Slider limitSlider;
    public Image limitIcon;
    public TextMeshProUGUI limitTextValue;

    private int maxStack;
    private ProductionTileStruct prodTile;
    private string resource;

    public void Init(string _resource, int _maxStack, ProductionTileStruct _prodTile)
    {
        resource = _resource;
        prodTile = _prodTile;
        limitIcon.sprite = ResourceLoader.activeLoader.GetResource(_resource).icon;

        int productionLimit = _prodTile.getProductionLimit(resource);
        maxStack = ResourceLoader.GetMaxStackSize(resource); 
        int defaultLimit = Mathf.RoundToInt(limitSlider.maxValue);

        if(productionLimit > -1)
        {
            // Integer division drops partial stacks: a limit of 250 with stacks of 100 puts the
            // slider at 2.
            defaultLimit = productionLimit / maxStack;
        }

        limitSlider.value = defaultLimit;
        RefreshLimitText();
    }

    public void OnValueChanged()
    {
        // The top position means unlimited rather than maxValue stacks. Other positions store
        // stacks times maxStack, so 3 with stacks of 50 stores 150.
        if(Mathf.RoundToInt(limitSlider.value) == Mathf.RoundToInt(limitSlider.maxValue))
        {
            prodTile.SetProductionLimit(resource, -1);
        } else
        {
            prodTile.SetProductionLimit(resource, Mathf.RoundToInt(limitSlider.value) * maxStack);
        }

        RefreshLimitText();
    }

    private void RefreshLimitText()
    {
        int productionLimit = prodTile.getProductionLimit(resource);
        
        if(productionLimit == -1)
        {
            limitTextValue.text = TranslationHandler.Translate("production_limit_max");
            return;
        }

        limitTextValue.text = productionLimit.ToString();
    }
}
