/*
 * Slider dialog that maps a 0–1 slider position to an integer price between a minimum and a
 * maximum, and reports the choice through callbacks. Init must run first: it stores the range,
 * index and both callbacks, sets the slider, refreshes the label and opens the menu. ChangedValue
 * updates the shown price and an inverse demand fill as the slider moves. ValueConfirmed or
 * ValueCancelled calls the matching callback with the stored index and closes the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PriceSetter : MonoBehaviour
{
    public TextMeshProUGUI valueText;
    public Slider priceSlider;
    public Image demandSlider;
    public Image resourceIcon;
    public GamepadMultiRowMenu menu;
    int basePrice;

    PriceSelected callback, cancelCallback;
    int index;

    int minPrice, maxPrice;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    int calculateNewPrice(int minP, int maxP, float percentage)
    {
        // Linear interpolation rounded to an int. For example, min 10, max 30 and 0.25 give 10 +
        // round(5) = 15.
        return minP + (int)Mathf.Round((maxP - minP) * percentage);
    }

    public struct PriceSetting
    {
        public string key;
        public int basePrice;
        public int salePrice;
        public float percentage;
        public float salePercentage;
    }

    public delegate void PriceSelected(int index, PriceSetting newSettings);

    public void ChangedValue(float newVal)
    {
        // The demand fill runs opposite to the price: a slider value of 0.2 gives a fill of 0.8.
        demandSlider.fillAmount = 1f - newVal;
        valueText.text = calculateNewPrice(minPrice, maxPrice, newVal).ToString();
    }

    public void Init(float basePercentage, int _minPrice, int _maxPrice, int _index, Sprite _iconImage, PriceSelected _priceConfirmCallback, PriceSelected _priceCancelCallback)
    {
        //Returns slider via callback, the price depending on slider. Contains base as well.
        minPrice = _minPrice;
        maxPrice = _maxPrice;
        priceSlider.value = basePercentage;
        callback = _priceConfirmCallback;
        cancelCallback = _priceCancelCallback;
        // Midpoint of the range using integer division, so 10 and 31 give 20.
        basePrice = (_maxPrice + _minPrice) / 2;
        index = _index;
        ChangedValue(basePercentage);
        MenuManager.AttemptOpen(menu, false);
        resourceIcon.sprite = _iconImage;
    }

    public void ValueConfirmed()
    {
        if (callback != null)
        {
            PriceSetting settings = new PriceSetting();
            settings.basePrice = basePrice;
            settings.percentage = priceSlider.value;
            settings.salePrice = calculateNewPrice(minPrice, maxPrice, settings.percentage);
            // Takes 1 minus the slider value and clamps it to 0.1–0.95. For example, 0.3 gives
            // 0.7, and 0.98 gives 0.02, which becomes 0.1.
            settings.salePercentage = Mathf.Min(0.95f, Mathf.Max(1f - settings.percentage, 0.1f));
            callback.Invoke(index, settings);
        }
        MenuManager.AttemptClose(menu);
    }

    public void ValueCancelled()
    {
        if (cancelCallback != null)
        {
            // Cancel passes a default PriceSetting, so key is null and every number is zero.
            cancelCallback.Invoke(index, new PriceSetting());
        }
        MenuManager.AttemptClose(menu);
    }
}
