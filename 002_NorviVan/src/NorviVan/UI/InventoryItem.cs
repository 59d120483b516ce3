/*
 * Displays one inventory entry as an icon and a count, and keeps the entry so the window can read
 * back which item is highlighted.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace NorviVan.UI
{
    public class InventoryItem : MonoBehaviour, IDataItemDisplay
    {
        public Image icon;
        public TextMeshProUGUI number;
        private InventoryDisplayItem data;

        void Start()
        {

        }

        void Update()
        {

        }

        public void SetData(object obj)
        {
            var asdf = (InventoryDisplayItem)obj;
            data = asdf;
            icon.sprite = asdf.item.sprite;
            var count = asdf.count;
            // The count text is hidden for a single item, so only stacks of two or more show a
            // number.
            number.gameObject.SetActive(count > 1);
            number.text = string.Format("{0}", count);
        }

        public InventoryDisplayItem GetItem()
        {
            return data;
        }

        public object GetData()
        {
            return data;
        }
    }
}
