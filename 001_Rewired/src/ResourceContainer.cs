/*
 * A slot-based item store: currentItems is a list of stacks in which emptied slots become null
 * rather than being removed, and storageCapacity caps how many slots the list may grow to. Adds
 * fill partial stacks of the same key first, then null slots, then new appended slots; removals
 * return a fresh StoredItem holding the amount actually taken. Add, RemoveAt, RemoveItem and
 * AutoArrange raise onContainerChanged. The container can be copied, compared by per-key totals,
 * and saved or loaded as capacity, slot count and key/amount pairs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;

public class ResourceContainer
{
	public class StoredItem
	{
		public string key;		public int amount;		public StoredItem(string _key, int _amount)
		{
			this.key = _key;
			this.amount = _amount;
		}

		public void Write(BinaryWriter writer)
		{
			writer.Write(this.key);
			writer.Write(this.amount);
		}

		/// <summary>
		/// Reads the fields in the same order Write writes them: key, then amount.
		/// </summary>
		public StoredItem(BinaryReader reader, int saveVer)
		{
			this.key = reader.ReadString();
			this.amount = reader.ReadInt32();
		}
	}
	public struct AddRecord
	{
		/// <summary>
		/// notAdded is the amount that did not fit; firstIndex is the first slot that received
		/// items, or -1 if none did.
		/// </summary>
		public int notAdded;		public int firstIndex;
	}
	public int storageCapacity;
	public List<ResourceContainer.StoredItem> currentItems;
	public UnityEvent onContainerChanged;
	public ResourceContainer(int capacity)
	{
		this.onContainerChanged = new UnityEvent();
		this.currentItems = new List<ResourceContainer.StoredItem>();
		this.storageCapacity = capacity;
	}

	/// <summary>
	/// Only raises the cap; Add appends slots up to it later.
	/// </summary>
	public void Expand(int newCapacity)
	{
		this.storageCapacity = newCapacity;
	}

	/// <summary>
	/// Removes all slots, null placeholders included, without firing onContainerChanged.
	/// </summary>
	internal void Clear()
	{
		this.currentItems.Clear();
	}

	/// <summary>
	/// With max stack 10, capacity 3 and slots [wood 7, null], adding 15 wood tops slot 0 up to 10,
	/// fills slot 1 with 10 and appends slot 2 with 2. It returns notAdded 0 and firstIndex 0.
	/// </summary>
	public ResourceContainer.AddRecord Add(string itemKey, int amount, int maxStackSize)
	{
		ResourceContainer.AddRecord result = default(ResourceContainer.AddRecord);
		result.notAdded = amount;
		result.firstIndex = -1;
		for (int i = 0; i < this.currentItems.Count; i++)
		{
			if(amount <= 0)
				break;
			if (this.currentItems[i] != null && this.currentItems[i].key == itemKey && this.currentItems[i].amount < maxStackSize)
			{
				if (result.firstIndex == -1)
				{
					result.firstIndex = i;
				}
				if (this.currentItems[i].amount + amount > maxStackSize)
				{
					amount -= maxStackSize - this.currentItems[i].amount;
					this.currentItems[i].amount = maxStackSize;
				}
				else
				{
					this.currentItems[i].amount += amount;
					amount = 0;
				}
			}
		}

		// The second pass reuses slots emptied by removals before the list grows.
		for (int k = 0; k < this.currentItems.Count; k++)
		{
			if(amount <= 0)
				break;
			if (this.currentItems[k] == null)
			{
				this.currentItems[k] = new ResourceContainer.StoredItem(itemKey, 0);
				if(this.currentItems[k].amount < maxStackSize)
				{
					if (result.firstIndex == -1)
					{
						result.firstIndex = k;
					}
					if (this.currentItems[k].amount + amount > maxStackSize)
					{
						amount -= maxStackSize - this.currentItems[k].amount;
						this.currentItems[k].amount = maxStackSize;
					}
					else
					{
						this.currentItems[k].amount += amount;
						amount = 0;
					}
				}
				
			}
		}

		if (amount > 0)
		{
			// The third pass grows the list in full stacks until the amount or the capacity runs
			// out; anything left is reported in notAdded.
			while (amount > 0 && this.storageCapacity > this.currentItems.Count)
			{
				
				if (result.firstIndex == -1)
				{
					result.firstIndex = this.currentItems.Count;
				}
				if (amount > maxStackSize)
				{
					ResourceContainer.StoredItem item = new ResourceContainer.StoredItem(itemKey, maxStackSize);
					this.currentItems.Add(item);
					amount -= maxStackSize;
				}
				else
				{
					ResourceContainer.StoredItem item2 = new ResourceContainer.StoredItem(itemKey, amount);
					this.currentItems.Add(item2);
					amount = 0;
				}
			}
		}
		if (this.onContainerChanged != null)
		{
			this.onContainerChanged.Invoke();
		}
		result.notAdded = amount;
		return result;
	}

	internal bool CanAddItem(string resourceName, int amount, int maxStackSize)
	{
		return CanAddItemAmount(resourceName, amount, maxStackSize) == amount;
	}

	public int CanAddItemAmount(string resourceName, int requestedAmount, int maxStackSize)
	{
		// Adding 0.499 before rounding rounds up amounts that don't divide exactly: 25/10 = 2.5
		// becomes 3 slots, while 20/10 stays 2.
		int slotsNeeded = Mathf.RoundToInt((float)requestedAmount / maxStackSize + 0.499f);
		int freeSlots = CountFreeSlots();
		if(freeSlots >= slotsNeeded)
			return requestedAmount;

		int leftOver = requestedAmount;
		// Space left in partial stacks of the same key is subtracted before the second slot check.
		for (int i = 0; i < currentItems.Count; i++)
		{
			if (currentItems[i] != null && currentItems[i].key == resourceName && currentItems[i].amount < maxStackSize)
			{
				if (currentItems[i].amount + leftOver > maxStackSize)
				{
					leftOver -= maxStackSize - currentItems[i].amount;
				}
				else
				{
					leftOver = 0;
				}
			}
		}

		slotsNeeded = Mathf.RoundToInt((float)leftOver / maxStackSize + 0.499f);
		if(freeSlots >= slotsNeeded)
			return requestedAmount;

		// Partial result: what fits into partial stacks plus full stacks in free slots. Requesting
		// 25 with max 10, one free slot and a wood stack of 7 gives leftOver 22 and a result of
		// 25-22+10 = 13.
		return requestedAmount - leftOver + freeSlots * maxStackSize;
	}
	
	/// <summary>
	/// Counts null or zero-amount slots plus the slots the list has not grown into yet.
	/// </summary>
	public int CountFreeSlots()
	{
		int freeSlots = 0;
		for (int i = 0; i < this.currentItems.Count; i++)
		{
			if (this.currentItems[i] == null || this.currentItems[i].amount == 0)
			{
				freeSlots++;
			}
		}
		freeSlots += this.storageCapacity - this.currentItems.Count;
		return freeSlots;
	}


	public bool IsEmpty()
	{
		for (int i = 0; i < this.currentItems.Count; i++)
		{
			if (this.currentItems[i] != null && this.currentItems[i].amount > 0)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Picks uniformly among non-empty slots, since int Random.Range excludes the upper bound;
	/// returns -1 when nothing is stored.
	/// </summary>
	public int GetRandomItemIndex()
	{
		List<int> list = new List<int>();
		for (int i = 0; i < this.currentItems.Count; i++)
		{
			if (this.currentItems[i] != null && this.currentItems[i].amount > 0)
			{
				list.Add(i);
			}
		}
		if (list.Count > 0)
		{
			return list[UnityEngine.Random.Range(0, list.Count)];
		}
		return -1;
	}

	public int ItemAmount()
	{
		int total = 0;
		for (int i = 0; i < this.currentItems.Count; i++)
		{
			if (this.currentItems[i] != null)
			{
				total += this.currentItems[i].amount;
			}
		}
		return total;
	}

	public bool hasItem(string key)
	{
		for (int i = 0; i < this.currentItems.Count; i++)
		{
			if (this.currentItems[i] != null && this.currentItems[i].key == key && this.currentItems[i].amount > 0)
			{
				return true;
			}
		}
		return false;
	}

	public bool hasAmount(string key, int neededAmount)
	{
		return this.CountAmount(key) >= neededAmount;
	}

	public int CountAmount(string key)
	{
		int total = 0;
		for (int i = 0; i < this.currentItems.Count; i++)
		{
			if (this.currentItems[i] != null && this.currentItems[i].key == key && this.currentItems[i].amount > 0)
			{
				total += this.currentItems[i].amount;
			}
		}
		return total;
	}

	/// <summary>
	/// Takes from the first non-empty slot only, either the whole stack or one unit, and returns
	/// null when nothing is stored.
	/// </summary>
	public ResourceContainer.StoredItem RemoveNextItemFromStack(bool removeAll)
	{
		for (int i = 0; i < this.currentItems.Count; i++)
		{
			if (this.currentItems[i] != null && this.currentItems[i].amount > 0)
			{
				if (removeAll)
				{
					return this.RemoveAt(i, this.currentItems[i].amount);
				}
				return this.RemoveAt(i, 1);
			}
		}
		return null;
	}

	/// <summary>
	/// Returns null for an out-of-range or empty slot. Otherwise the returned stack holds the
	/// amount actually taken, at most what the slot had, and the slot is set to null once it
	/// reaches zero.
	/// </summary>
	public ResourceContainer.StoredItem RemoveAt(int slotNum, int amount)
	{
		if (this.currentItems.Count <= slotNum || slotNum < 0)
		{
			return null;
		}
		if (this.currentItems[slotNum] == null)
			return null;
		ResourceContainer.StoredItem storedItem = null;
		storedItem = new ResourceContainer.StoredItem(this.currentItems[slotNum].key, 0);
		if (this.currentItems[slotNum].amount >= amount)
		{
			this.currentItems[slotNum].amount -= amount;
			storedItem.amount = amount;
		}
		else
		{
			storedItem.amount = this.currentItems[slotNum].amount;
			this.currentItems[slotNum].amount = 0;
		}
		if (this.currentItems[slotNum].amount == 0)
		{
			this.currentItems[slotNum] = null;
		}
		if (this.onContainerChanged != null)
		{
			this.onContainerChanged.Invoke();
		}
		return storedItem;
	}

	/// <summary>
	/// Strict mode is all-or-nothing and returns 0 without changes; otherwise slots are drained
	/// front to back. Needing 6 from slots of 4 and 5 empties the first, leaves 3 in the second
	/// from the running total of 9, and returns 6.
	/// </summary>
	public int RemoveItem(string key, int amountNeeded, bool strict = false)
	{
		int removed = 0;
		if (strict && !this.hasAmount(key, amountNeeded))
		{
			return 0;
		}
		for (int i = 0; i < this.currentItems.Count; i++)
		{
			if (this.currentItems[i] != null && this.currentItems[i].key == key && this.currentItems[i].amount > 0)
			{
				removed += this.currentItems[i].amount;
				if (removed >= amountNeeded)
				{
					// removed is the running total, so this leaves only this slot's surplus.
					this.currentItems[i].amount = removed - amountNeeded;
					removed = amountNeeded;
					if (this.currentItems[i].amount == 0)
					{
						this.currentItems[i] = null;
					}
					break;
				}
				this.currentItems[i] = null;
			}
		}
		if (this.onContainerChanged != null)
		{
			this.onContainerChanged.Invoke();
		}
		return removed;
	}

	/// <summary>
	/// Returns the stored object itself, so changing it changes the container; slots past the end
	/// give null.
	/// </summary>
	public ResourceContainer.StoredItem GetItemAt(int slotNum)
	{
		if (this.currentItems.Count > slotNum)
		{
			return this.currentItems[slotNum];
		}
		return null;
	}

	public ReadOnlyCollection<ResourceContainer.StoredItem> getRawItems()
	{
		return this.currentItems.AsReadOnly();
	}

	/// <summary>
	/// Adds into a copy of this container, so the check changes neither container; it stops at the
	/// first stack that does not fully fit.
	/// </summary>
	public bool CanMoveAllItemsFrom(ResourceContainer originalContainer)
	{
		bool result = true;
		ResourceContainer resourceContainer = new ResourceContainer(this);
		for (int i = 0; i < originalContainer.getRawItems().Count; i++)
		{
			if (originalContainer.currentItems[i] != null && resourceContainer.Add(originalContainer.currentItems[i].key, originalContainer.currentItems[i].amount, ResourceLoader.GetMaxStackSize(originalContainer.currentItems[i].key)).notAdded > 0)
			{
				result = false;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Drains this container slot by slot into the given one through its Add.
	/// </summary>
	public void MoveItems(ResourceContainer originalContainer)
	{
		ResourceContainer.StoredItem storedItem = null;
		do
		{
			storedItem = this.RemoveNextItemFromStack(true);
			if (storedItem != null)
			{
				originalContainer.Add(storedItem.key, storedItem.amount, ResourceLoader.GetMaxStackSize(storedItem.key));
			}
		}
		while (storedItem != null);
	}

	/// <summary>
	/// For each slot, the part that fits is moved: a slot whose whole stack moved is emptied,
	/// otherwise it keeps just the remainder.
	/// </summary>
	public void MoveItemsIfPossible(ResourceContainer targetContainer)
	{
		ResourceContainer.StoredItem storedItem = null;
		for (int i = 0; i < this.currentItems.Count; i++)
		{
			storedItem = this.currentItems[i];
			if (storedItem != null && storedItem.amount > 0)
			{
				AddRecord addRecord = targetContainer.Add(storedItem.key, storedItem.amount, ResourceLoader.GetMaxStackSize(storedItem.key));
				if(addRecord.notAdded > 0)
				{
					storedItem.amount = addRecord.notAdded;
				}
				else
				{
					RemoveAt(i, storedItem.amount);				
				}
			}
		}
	}
	
	
	/// <summary>
	/// Reads the capacity and saved slot count, then builds exactly capacity slots, reading key and
	/// amount only for the saved ones. An empty key or a zero amount becomes a null slot.
	/// </summary>
	public ResourceContainer(BinaryReader reader, int saveVer)
	{
		int capacity = reader.ReadInt32();
		int storedCount = reader.ReadInt32();
		this.onContainerChanged = new UnityEvent();
		this.currentItems = new List<ResourceContainer.StoredItem>();
		this.storageCapacity = capacity;
		for (int i = 0; i < this.storageCapacity; i++)
		{
			string key = "";
			int amount = 0;
			if (storedCount > i)
			{
				key = reader.ReadString();
				amount = reader.ReadInt32();
			}
			if (key != "" && amount > 0)
			{
				this.currentItems.Add(new ResourceContainer.StoredItem(key, amount));
			}
			else
			{
				this.currentItems.Add(null);
			}
		}
	}

	/// <summary>
	/// Each stack becomes a new StoredItem and the event is new, so listeners on the original are
	/// not carried over.
	/// </summary>
	public ResourceContainer(ResourceContainer copiedContainer)
	{
		this.storageCapacity = copiedContainer.storageCapacity;
		this.currentItems = new List<ResourceContainer.StoredItem>();
		this.onContainerChanged = new UnityEvent();
		for (int i = 0; i < copiedContainer.getRawItems().Count; i++)
		{
			if (copiedContainer.getRawItems()[i] == null)
			{
				this.currentItems.Add(null);
			}
			else
			{
				this.currentItems.Add(new ResourceContainer.StoredItem(copiedContainer.getRawItems()[i].key, copiedContainer.getRawItems()[i].amount));
			}
		}
	}

	/// <summary>
	/// Writes the capacity and slot count, then key and amount for each existing slot, with an
	/// empty key and 0 for null, matching the loading constructor.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		writer.Write(this.storageCapacity);
		writer.Write(this.currentItems.Count);
		for (int i = 0; i < this.storageCapacity; i++)
		{
			if (this.currentItems.Count > i)
			{
				if (this.currentItems[i] != null)
				{
					writer.Write(this.currentItems[i].key);
					writer.Write(this.currentItems[i].amount);
				}
				else
				{
					writer.Write("");
					writer.Write(0);
				}
			}
		}
	}

	/// <summary>
	/// Tops up each partial stack from later slots of the same key. With max 10 and slots [wood 6,
	/// wood 3, wood 5], slot 0 takes 3 and then 1 from slot 2, leaving [10, null, 4].
	/// </summary>
	public void AutoArrange()
	{
		for (int i = 0; i < this.currentItems.Count; i++)
		{
			if (this.currentItems[i] != null && !(this.currentItems[i].key == ""))
			{
				int maxStackSize = ResourceLoader.GetMaxStackSize(this.currentItems[i].key);
				if (this.currentItems[i].amount < maxStackSize)
				{
					int missing = maxStackSize - this.currentItems[i].amount;
					for (int j = i + 1; j < this.currentItems.Count && missing > 0; j++)
					{
						if (this.currentItems[j] != null && this.currentItems[j].key == this.currentItems[i].key)
						{
							ResourceContainer.StoredItem storedItem = this.RemoveAt(j, missing);
							if (storedItem.amount < missing)
							{
								this.currentItems[i].amount += storedItem.amount;
								missing -= storedItem.amount;
								if (this.onContainerChanged != null)
								{
									this.onContainerChanged.Invoke();
								}
							}
							else
							{
								this.currentItems[i].amount = maxStackSize;
								missing = 0;
								if (this.onContainerChanged != null)
								{
									this.onContainerChanged.Invoke();
								}
								break;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Goes through the target's Add, so stacks merge under its stacking rules and this container
	/// is left unchanged.
	/// </summary>
	public void CopyItemsTo(ResourceContainer targetContainer)
	{
		using (List<ResourceContainer.StoredItem>.Enumerator enumerator = this.currentItems.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				ResourceContainer.StoredItem current = enumerator.Current;
				if (current != null)
				{
					targetContainer.Add(current.key, current.amount, ResourceLoader.GetMaxStackSize(current.key));
				}
			}
		}
	}

	/// <summary>
	/// Compares the total amount of each key in both directions, so slot layout and stack splits
	/// don't matter.
	/// </summary>
	public static bool AreEqual(ResourceContainer c1, ResourceContainer c2)
	{
		using (List<ResourceContainer.StoredItem>.Enumerator enumerator = c1.currentItems.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				ResourceContainer.StoredItem current = enumerator.Current;
				if (current != null && current.key != null && c2.CountAmount(current.key) != c1.CountAmount(current.key))
				{
					return false;
				}
			}
		}
		using (List<ResourceContainer.StoredItem>.Enumerator enumerator = c2.currentItems.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				ResourceContainer.StoredItem current2 = enumerator.Current;
				if (current2 != null && current2.key != null && c2.CountAmount(current2.key) != c1.CountAmount(current2.key))
				{
					return false;
				}
			}
		}
		return true;
	}
}
