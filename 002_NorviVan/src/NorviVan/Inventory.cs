/*
 * Holds a character's item container; on each enable it copies the inspector limits for stack
 * count and weight onto the container.
 */
using System;
using UnityEngine;

namespace NorviVan
{
    class InventoryFullEvent
    {

    }

    public class Inventory : MonoBehaviour
    {
        public float maxWeight = 0;
        public int maxItemCount = 20;
        public ItemContainer items = new ItemContainer(Int32.MaxValue);

        void OnEnable()
        {
            items.maxStackCount = maxItemCount;
            items.maxWeight = maxWeight;
        }
    }
}
