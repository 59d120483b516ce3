/*
 * Records which towns have been visited and which price levels have been seen for each item. It
 * turns that record into the price index the player perceives, and saves and loads it as counted
 * lists.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class PriceDiscovery
{
	public class PriceInfo
	{
		public List<int> discoveredIndexes;		public PriceInfo()
		{
			this.discoveredIndexes = new List<int>();
		}

		/// <summary>
		/// Appends to discoveredIndexes rather than replacing them, reading a count followed by
		/// that many ints, as Write emits.
		/// </summary>
		public void Load(BinaryReader reader, int saveVer)
		{
			int num = reader.ReadInt32();
			for (int i = 0; i < num; i++)
			{
				this.discoveredIndexes.Add(reader.ReadInt32());
			}
		}

		public void Write(BinaryWriter writer)
		{
			writer.Write(this.discoveredIndexes.Count);
			for (int i = 0; i < this.discoveredIndexes.Count; i++)
			{
				writer.Write(this.discoveredIndexes[i]);
			}
		}
	}
	public List<int> discoveredTowns;	public Dictionary<string, PriceInfo> discoveredPrices;	public PriceDiscovery()
	{
		this.discoveredTowns = new List<int>();
		this.discoveredPrices = new Dictionary<string, PriceInfo>();
	}

	public bool Discover(TradePostTileStruct tradePost)
	{
		bool result = false;
		// Returns true only on the first visit to an island, but prices are merged on every call.
		if (!this.discoveredTowns.Contains(tradePost.islandId))
		{
			this.discoveredTowns.Add(tradePost.islandId);
			result = true;
		}
		foreach (TradePostTileStruct.ItemSaleRecord current in tradePost.tradeableItems)
		{
			if (!this.discoveredPrices.ContainsKey(current.key))
			{
				this.discoveredPrices.Add(current.key, new PriceInfo());
			}
			if (!this.discoveredPrices[current.key].discoveredIndexes.Contains(current.priceIndex))
			{
				this.discoveredPrices[current.key].discoveredIndexes.Add(current.priceIndex);
				// The list is kept sorted so that IndexOf in GetPerceivedPriceIndex gives the rank
				// of an index among those seen.
				this.discoveredPrices[current.key].discoveredIndexes.Sort((int a, int b) => a.CompareTo(b));
			}
		}
		return result;
	}

	public int GetPerceivedPriceIndex(string key, int actualIndex)
	{
		int perceivedIndex;
		if (this.discoveredPrices.ContainsKey(key))
		{
			PriceInfo priceInfo = this.discoveredPrices[key];
			if (priceInfo.discoveredIndexes.Count == TradePostTileStruct.POSSIBLE_PRICE_RATIOS.Length)
			{
				perceivedIndex = actualIndex;
			}
			else
			{
				// Seen indexes are ranked against the top of the scale: with 5 ratios and [1,3]
				// seen, actual 3 maps to 5-2+1 = 4 and actual 1 to 3. An unseen actual index gives
				// IndexOf -1.
				perceivedIndex = TradePostTileStruct.POSSIBLE_PRICE_RATIOS.Length - priceInfo.discoveredIndexes.Count + priceInfo.discoveredIndexes.IndexOf(actualIndex);
			}
		}
		else
		{
			// With nothing seen for the item, the middle index is assumed, for example 5/2 = 2.
			perceivedIndex = TradePostTileStruct.POSSIBLE_PRICE_RATIOS.Length / 2;
		}
		return perceivedIndex;
	}

	/// <summary>
	/// Reads towns and then per-item prices, in the order Save writes them, adding to the existing
	/// collections.
	/// </summary>
	public void Load(BinaryReader reader, int saveVer)
	{
		int num = reader.ReadInt32();
		for (int i = 0; i < num; i++)
		{
			this.discoveredTowns.Add(reader.ReadInt32());
		}
		num = reader.ReadInt32();
		for (int j = 0; j < num; j++)
		{
			string key = reader.ReadString();
			PriceInfo priceInfo = new PriceInfo();
			priceInfo.Load(reader, saveVer);
			this.discoveredPrices.Add(key, priceInfo);
		}
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(this.discoveredTowns.Count);
		for (int i = 0; i < this.discoveredTowns.Count; i++)
		{
			writer.Write(this.discoveredTowns[i]);
		}
		writer.Write(this.discoveredPrices.Count);
		foreach (KeyValuePair<string, PriceInfo> current in this.discoveredPrices)
		{
			writer.Write(current.Key);
			current.Value.Write(writer);
		}
	}
}
