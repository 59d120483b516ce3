/*
 * Lists the contents of an item container, with a description of the highlighted item and a
 * used/maximum counter. SetData turns the container's entries plus their item database records
 * into display items for the generic list. OnItemChanged, also run when the menu opens, refreshes
 * the description from the tracked selection. Update closes the menu on one input button while the
 * menu accepts input.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace NorviVan.UI
{
    public class InventoryWindow : MonoBehaviour, IMenuEventHandler
    {
        public DataItemContainer itemContainer;
        public TextMeshProUGUI description;
        public GameObject descriptionBlock;
        public SelectedChildTracker container;
        public TextMeshProUGUI capacityText;
        private SimpleMenu menu;

        void Start()
        {
            menu = GetComponent<SimpleMenu>();
        }

        public void SetData(ItemContainer items, ItemDB descriptions)
        {
            List<object> list = new List<object>();
            foreach (var item in items.currentItems)
            {
                var itemDescription = descriptions.GetItem(item.key);
                // Each stored entry becomes its own display item, so two entries with the same key
                // appear as two slots.
                InventoryDisplayItem element = default(InventoryDisplayItem);
                element.item = itemDescription;
                element.count = item.amount;
                list.Add(element);
            }
            itemContainer.SetData(list);
            // Shows used entries against the limit: 3 entries with maxStackCount 10 reads 3/10.
            capacityText.text = string.Format("{0}/{1}", items.currentItems.Count, items.maxStackCount);
            OnItemChanged();
        }

        void Update()
        {
            if (menu.InputEnabled)
            {
                if (InputFocusManager.currentManager.player.GetButtonDown(10))
                {
                    menu.Close();
                }
            }
        }

        public void OnItemChanged()
        {
            var currentItem = container.LastSelectedChild?.GetComponent<InventoryItem>();
            if (currentItem == null)
            {
                // With no selection, such as an empty inventory, the description block is hidden
                // instead of showing stale text.
                descriptionBlock.SetActive(false);
                return;
            }
            descriptionBlock.SetActive(true);
            var data = currentItem.GetItem();
            description.text = TranslationHandler.Translate(data.item.id);
        }

        public void OnMenuEvent(MenuEvent ev)
        {
            switch (ev.type)
            {
                case MenuEvent.Type.Open:
                    OnItemChanged();
                    break;
            }
        }
    }
}
