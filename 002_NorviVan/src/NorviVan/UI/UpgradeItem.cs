/*
 * Shows one upgrade in a list row, with the translated upgrade id as the label and the price from
 * GetCost at the current level, and returns the stored data.
 */
using TMPro;
using UnityEngine;

namespace NorviVan.UI 
{
    public class UpgradeItem : MonoBehaviour, IDataItemDisplay
    {
        public TextMeshProUGUI label;
        public TextMeshProUGUI price;

        private UpgradeDisplayData data;
        
        public void SetData(object obj)
        {
            UpgradeDisplayData upgradeData = (UpgradeDisplayData)obj;
            data = upgradeData;
            label.text = TranslationHandler.Translate(data.item.id);
            price.text = $"{data.item.GetCost(upgradeData.currentLevel)}";
        }

        public UpgradeDisplayData GetItem()
        {
            return data;
        }

        public object GetData()
        {
            return data;
        }
    }
}
