/*
 * Stores items as a list of keyed entries, each with a count and a per-item weight, limited by an
 * entry count and an optional total weight. Every add first asks RemainingItemSpace how many units
 * fit; AddWithoutChecks then tops up matching entries and appends new ones. Removals walk the list
 * from its end. A running total weight is kept beside the list and is rebuilt from the entries
 * when read from a binary stream. Clear, adds and successful removes raise onContainerChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace NorviVan
{
    public class ItemContainer
    {
        
        /// <summary>
        /// Limit on the number of entries in currentItems. A value of 0 or less turns off entry
        /// counting in RemainingItemSpace, leaving only the weight limit.
        /// </summary>
        public int maxStackCount = int.MaxValue;
        /// <summary>
        /// Per-entry size cap. Because it is 1, itemMaxStackSize returns 1 for any stack limit, so
        /// each added unit gets its own entry.
        /// </summary>
        private const int maxStackSize = 1;
        /// <summary>
        /// Total weight cap; 0 or less means no weight limit.
        /// </summary>
        public float maxWeight;
        /// <summary>
        /// Sum of singleItemWeight times amount over all entries, kept in step by adds, removes and
        /// loads.
        /// </summary>
        private float currentWeight;
        public const float MIN_NON_0_ITEM_WEIGHT = 0.01f;

        [Serializable]
        public class StoredItem
        {
            public string key;
            public int amount;
            public float singleItemWeight;

            public StoredItem(string _key, int _amount, float _itemWeight = 0.0f)
            {

                key = _key;
                amount = _amount;
                singleItemWeight = _itemWeight;
            }

            /// <summary>
            /// Field order here must match the reading constructor below: key, amount, weight.
            /// </summary>
            public void Write(System.IO.BinaryWriter writer)
            {
                writer.Write(key);
                writer.Write(amount);
                writer.Write(singleItemWeight);
            }
            public StoredItem(System.IO.BinaryReader reader, int saveVer)
            {
                key = reader.ReadString();
                amount = reader.ReadInt32();
                singleItemWeight = reader.ReadSingle();
            }

            /// <summary>
            /// Shallow copy. Every field is a value or a string, so changing the copy does not
            /// touch the source.
            /// </summary>
            public StoredItem Copy()
            {
                return (StoredItem)MemberwiseClone();
            }
        }

        public List<StoredItem> currentItems;
        public UnityEngine.Events.UnityEvent onContainerChanged;
        public ItemContainer(int maxStackCount = int.MaxValue)
        {
            this.maxStackCount = maxStackCount;
            onContainerChanged = new UnityEngine.Events.UnityEvent();
            currentItems = new List<StoredItem>();
        }
        public float CurrentWeight
        {
            get { return currentWeight; }
        }
        void SignalContainerChanged()
        {
            if (onContainerChanged != null)
            {
                onContainerChanged.Invoke();
            }
        }
        internal void Clear()
        {
            currentItems.Clear();
            currentWeight = 0;
            SignalContainerChanged();
        }

        /// <summary>
        /// For a limit of 0 or less, returns maxStackSize; otherwise returns the smaller of the
        /// limit and maxStackSize. With maxStackSize at 1, and any positive limit being at least 1,
        /// the result is 1 either way.
        /// </summary>
        public int itemMaxStackSize(string itemKey, int itemStackLimit)
        {
            if (itemStackLimit <= 0)
            {
                return maxStackSize;
            }
            return Math.Min(itemStackLimit, maxStackSize);
        }

        public int RemainingItemSpace(ItemDescription item)
        {
            return RemainingItemSpace(item.id, item.weight, -1);
        }

        /// <summary>
        /// Returns how many more units of the key fit, or -1 when neither limit applies; Add reads
        /// -1 as unlimited. Example: maxWeight 10, currentWeight 7.5 and weight 0.5 give 2.5 / 0.5
        /// = 5 by weight. maxStackCount 8 with 3 entries gives 5 free entries of size 1. The answer
        /// is min(5, 5) = 5.
        /// </summary>
        public int RemainingItemSpace(string itemKey, float itemWeight, int itemStackLimit)
        {
            int resultViaWeight = -1;
            if (maxWeight > 0.0f)
            {
                float remainingWeight = (maxWeight) - currentWeight;

                if (itemWeight > 0.0f)
                {
                    // The small bias stops float error such as 4.9999 from flooring one unit
                    // short.
                    resultViaWeight = Mathf.FloorToInt(remainingWeight / itemWeight + 0.005f);
                }
            }
            int stackSize = itemMaxStackSize(itemKey, itemStackLimit);
            if (maxStackCount > 0)
            {
                var stackCapacity = maxStackCount - currentItems.Count;
                if (stackSize <= 0)
                {
                    if (stackCapacity <= 0 && currentItems.Find(item => item.key == itemKey) == null)
                    {
                        return 0;
                    }
                    return resultViaWeight;
                }
                // Free entries times the per-entry size, plus the room left in matching entries.
                // An entry holding more than the size lowers the total.
                var result = stackCapacity * stackSize;
                foreach (var item in currentItems)
                {
                    if (item.key == itemKey)
                    {
                        result += (stackSize - item.amount);
                    }
                }
                if (maxWeight > 0.0f && itemWeight > 0.0f)
                {
                    // A negative weight result, meaning the container is over its cap, is raised
                    // to 0 so it cannot pass for the -1 unlimited value.
                    result = Math.Min(result, Math.Max(0, resultViaWeight));
                }
                return result;
            }
            else
            {
                // Entry count is unlimited, so this is the weight result, or -1 when weight is
                // unlimited or the item weighs nothing.
                return resultViaWeight;
            }
        }

        /// <summary>
        /// Adds without capacity checks, so callers must check first. Weight for the full amount is
        /// added before entries are split. Example: adding 3 of a key with entry size 1 appends
        /// three entries of amount 1 and adds 3 × weight to currentWeight.
        /// </summary>
        void AddWithoutChecks(string itemKey, int amount, float singleItemWeight, int itemStackLimit)
        {
            float itemWeight = singleItemWeight * amount;
            currentWeight += itemWeight;

            int stackSize = itemMaxStackSize(itemKey, itemStackLimit);

            foreach (var item in currentItems)
            {
                if (item.key != itemKey)
                {
                    continue;
                }
                if (stackSize <= 0)
                {
                    item.amount += amount;
                    amount = 0;
                }
                else
                {
                    var lacking = Math.Min(amount, stackSize - item.amount);
                    item.amount += lacking;
                    amount -= lacking;
                }
            }
            while (amount > 0)
            {
                int toAdd = amount;
                if (stackSize > 0)
                {
                    toAdd = Math.Min(toAdd, stackSize);
                }
                StoredItem newItem = new StoredItem(itemKey, toAdd, singleItemWeight);
                currentItems.Add(newItem);
                amount -= toAdd;
            }


            SignalContainerChanged();
        }
        /// <summary>
        /// All or nothing: returns false and changes nothing when the amount is not positive or is
        /// more than RemainingItemSpace reports.
        /// </summary>
        public bool Add(string itemKey, int amount, float singleItemWeight)
        {
            if (amount <= 0)
            {
                return false;
            }
            int stackLimit = -1;
            int space = RemainingItemSpace(itemKey, singleItemWeight, stackLimit);
            if (space != -1 && space < amount)
            {
                return false;
            }
            AddWithoutChecks(itemKey, amount, singleItemWeight, stackLimit);

            return true;
        }

        /// <summary>
        /// Clamps the amount to the reported space and returns how many were added. When the space
        /// is 0, nothing is added but onContainerChanged still fires.
        /// </summary>
        public int AddAsMuchAsPossible(string itemKey, int amount, float singleItemWeight)
        {
            if (amount <= 0)
            {
                return 0;
            }
            int stackLimit = -1;
            int space = RemainingItemSpace(itemKey, singleItemWeight, stackLimit);
            if (space != -1 && amount > space)
            {
                amount = space;
            }
            AddWithoutChecks(itemKey, amount, singleItemWeight, stackLimit);
            return amount;
        }

        public int AddAsMuchAsPossible(ItemDescription item, int count) => AddAsMuchAsPossible(item.id, count, item.weight);
        public bool Add(ItemDescription item, int count) => Add(item.id, count, item.weight);

        /// <summary>
        /// Sums amounts across every entry with the key, since one key can be spread over many
        /// entries.
        /// </summary>
        public int AmountAvailable(string key)
        {
            int result = 0;
            foreach (StoredItem item in currentItems)
            {
                if (item.key == key)
                {
                    result += item.amount;
                }
            }
            return result;
        }

        /// <summary>
        /// Fails without changes if the key holds fewer than amountNeeded in total. Otherwise it
        /// walks from the end so RemoveAt never shifts an entry still to be visited. It drains
        /// whole entries until one has more than the remainder, then reduces that one.
        /// </summary>
        public bool RemoveItem(string key, int amountNeeded)
        {
            if (AmountAvailable(key) < amountNeeded)
            {
                return false;
            }
            float singleItemWeight = 0.0f;
            int amountRemained = amountNeeded;
            for (var i = currentItems.Count - 1; i >= 0; i--)
            {
                StoredItem item = currentItems[i];
                if (item.key != key)
                {
                    continue;
                }
                singleItemWeight = item.singleItemWeight;
                if (item.amount > amountRemained)
                {
                    item.amount -= amountRemained;
                    break;
                }
                else
                {
                    amountRemained -= item.amount;
                    currentItems.RemoveAt(i);
                }
            }
            // The weight removed uses the per-item weight of the last entry visited. The clamp
            // keeps the total from going below 0.
            currentWeight -= singleItemWeight * amountNeeded;
            currentWeight = Mathf.Max(0, currentWeight);

            SignalContainerChanged();
            return true;
        }
        /// <summary>
        /// Removes every unit of the key and returns how many there were, or 0 when the key is
        /// absent.
        /// </summary>
        public int RemoveItem(string key)
        {
            var amount = AmountAvailable(key);
            RemoveItem(key, amount);
            return amount;
        }

        /// <summary>
        /// Read-only view over the live list, so later changes to the container show through it.
        /// </summary>
        public ReadOnlyCollection<StoredItem> getRawItems()
        {
            return currentItems.AsReadOnly();
        }

        /// <summary>
        /// Copies the limits, the weight and a copy of each entry. Listeners on onContainerChanged
        /// are not copied, and no change event is raised.
        /// </summary>
        public void CopyFrom(ItemContainer container)
        {
            maxStackCount = container.maxStackCount;
            maxWeight = container.maxWeight;
            currentWeight = container.currentWeight;
            currentItems.Clear();
            foreach (var item in container.currentItems)
            {
                currentItems.Add(item.Copy());
            }
        }
        /// <summary>
        /// True once the entry count reaches maxStackCount, whatever the weight.
        /// </summary>
        public bool Full()
        {
            return currentItems.Count >= maxStackCount;
        }
        public bool Empty()
        {
            return currentItems.Count == 0;
        }
        /// <summary>
        /// CopyFrom overwrites the constructor argument, so the copy takes this container's
        /// maxStackCount.
        /// </summary>
        public ItemContainer Copy()
        {
            ItemContainer result = new ItemContainer(int.MaxValue);
            result.CopyFrom(this);
            return result;
        }
        /// <summary>
        /// Reads the layout written by Save: maxStackCount, maxWeight, entry count, then each
        /// entry. currentWeight is not stored and is rebuilt from the entries.
        /// </summary>
        public ItemContainer(System.IO.BinaryReader reader, int saveVer)
        {
            int _maxStackCount = reader.ReadInt32();
            float _maxWeight = reader.ReadSingle();
            int containedCount = reader.ReadInt32();

            onContainerChanged = new UnityEngine.Events.UnityEvent();
            currentItems = new List<StoredItem>();
            maxStackCount = _maxStackCount;
            maxWeight = _maxWeight;
            currentWeight = 0.0f;

            for (int i = 0; i < containedCount; i++)
            {
                StoredItem item = new StoredItem(reader, saveVer);
                currentWeight += item.singleItemWeight * item.amount;
                currentItems.Add(item);
            }
        }

        public void Save(System.IO.BinaryWriter writer)
        {
            writer.Write(maxStackCount);
            writer.Write(maxWeight);
            writer.Write(currentItems.Count);
            foreach (StoredItem item in currentItems)
            {
                item.Write(writer);
            }
        }

    }
}
