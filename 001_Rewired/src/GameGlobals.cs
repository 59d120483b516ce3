/*
 * Session-wide economy and faction state with binary save and load. Economy keeps the player's
 * average purchase price per resource and a bazaar supply count per resource. Supply grows as
 * goods are sold and decays toward a floor of 5 through DriveDemandUp, and GetDemandRatio turns an
 * item's share of total supply into a price multiplier. FactionRelationship holds factions keyed
 * by string, each with ordered reputation tiers that IncreaseReputation climbs. Its Load also
 * upgrades older saves by adding or renaming factions and tiers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class Economy
{
	public Dictionary<string, AveragePricingTableEntry> averagePricingTablePlayer;
	public Dictionary<string, int> bazaarSupply;
	/// <summary>
	/// BASE_DEMAND is both the starting supply of each resource and the floor DriveDemandUp never
	/// goes below.
	/// </summary>
	private const int BASE_DEMAND = 5;
	public const float MAX_DEMAND_VALUE = 1.33f;
	private const float DEMAND_DECAY = 0.15f;

	public Economy()
	{
		averagePricingTablePlayer = new Dictionary<string, AveragePricingTableEntry>();
		bazaarSupply = new Dictionary<string, int>();
	}

	/// <summary>
	/// Reads exactly what Save writes, in the same order: a count and key, amount and average-price
	/// triples, then a count and key-supply pairs.
	/// </summary>
	public Economy(BinaryReader reader, int loadedSaveVer)
	{
		averagePricingTablePlayer = new Dictionary<string, AveragePricingTableEntry>();
		int size = reader.ReadInt32();
		for (int i = 0; i < size; ++i)
		{
			string key = reader.ReadString();
			int amount = reader.ReadInt32();
			float avgPrice = reader.ReadSingle();

			averagePricingTablePlayer.Add(key, new AveragePricingTableEntry(amount, avgPrice));
		}

		size = reader.ReadInt32();
		bazaarSupply = new Dictionary<string, int>();

		for (int i = 0; i < size; ++i)
		{
			// C# evaluates arguments left to right, so the key is read before its value, matching
			// Save.
			bazaarSupply.Add(reader.ReadString(), reader.ReadInt32());
		}
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(averagePricingTablePlayer.Count);

		foreach (var item in averagePricingTablePlayer)
		{
			writer.Write(item.Key);
			writer.Write(item.Value.amount);
			writer.Write(item.Value.averagePrice);
		}

		writer.Write(bazaarSupply.Count);

		foreach (var item in bazaarSupply)
		{
			writer.Write(item.Key);
			writer.Write(item.Value);
		}

	}

	/// <summary>
	/// Folds a new purchase into a running weighted average. Example: 4 held at 10 plus 6 bought
	/// for 90 in total gives 10 held at (90 + 40) / 10 = 13.
	/// </summary>
	public static void AddPurchasedItem(Dictionary<string, AveragePricingTableEntry> priceDictionary, string key, int amount, int totalCostTotalNewTransaction)
	{
		if (priceDictionary.ContainsKey(key))
		{
			int newTotalAmount = priceDictionary[key].amount + amount;

			float priceSumBeforeThisUpdate = priceDictionary[key].amount * priceDictionary[key].averagePrice ;

			priceDictionary[key].amount = newTotalAmount;
			priceDictionary[key].averagePrice = (totalCostTotalNewTransaction + priceSumBeforeThisUpdate) / newTotalAmount;
		}
		else
		{
			priceDictionary.Add(key, new AveragePricingTableEntry(amount, (float)totalCostTotalNewTransaction / (float)amount));
		}
	}

	/// <summary>
	/// The entry is dropped once its amount reaches zero or less, so a later purchase starts a
	/// fresh average. Missing keys are ignored.
	/// </summary>
	public static void ReduceItemAmount(Dictionary<string, AveragePricingTableEntry> priceDictionary, string key, int amount)
	{
		if (priceDictionary.ContainsKey(key))
		{
			priceDictionary[key].amount -= amount;
			if (priceDictionary[key].amount <= 0)
				priceDictionary.Remove(key);
		}
	}

	/// <summary>
	/// Returns the live entry, not a copy, or null when the key was never bought or was sold down
	/// to zero.
	/// </summary>
	public static AveragePricingTableEntry GetAveragePurchasePrice(Dictionary<string, AveragePricingTableEntry> priceDictionary, string key)
	{
		if (priceDictionary.ContainsKey(key))
			return priceDictionary[key];

		return null;
	}

	/// <summary>
	/// Seeds every loaded resource at BASE_DEMAND; Dictionary.Add throws if a key is already
	/// present, so this expects an empty supply table.
	/// </summary>
	public void PopulateDemand(ResourceLoader resources)
	{
		foreach (KeyValuePair<string, ResourceLoader.Resource> entry in resources.resourceDictionary)
		{
			bazaarSupply.Add(entry.Key, BASE_DEMAND);
		}
	}

	/// <summary>
	/// Maps an item's share of all bazaar supply to a multiplier: 0.25 or more gives 0.33, 0.15 or
	/// more gives 0.66, 0.08 or more gives 1, and below that 1.33. Example: 20 of a total of 100 is
	/// 0.2, giving 0.66.
	/// </summary>
	public float GetDemandRatio(string key)
	{
		int totalItems = 0;
		foreach (KeyValuePair<string, int> item in bazaarSupply)
		{
			totalItems += item.Value;
		}

		// The total is summed before a missing key is inserted, so that key's own 5 is not part of
		// the total on this call.
		if (!bazaarSupply.ContainsKey(key))
		{
			bazaarSupply.Add(key, BASE_DEMAND);
		}

		float supplyRatio = (float)bazaarSupply[key] / (float)totalItems;
		if (supplyRatio >= 0.25f)
			return 0.33f;
		else if (supplyRatio >= 0.15f)
			return 0.66f;
		else if (supplyRatio >= 0.08f)
			return 1f;

		return MAX_DEMAND_VALUE;
	}

	/// <summary>
	/// A key not yet tracked starts at BASE_DEMAND before the sold amount is added.
	/// </summary>
	public void IncreaseSupply(string key, int amount)
	{
		if (!bazaarSupply.ContainsKey(key))
			bazaarSupply[key] = BASE_DEMAND;

		bazaarSupply[key] += amount;
	}

	/// <summary>
	/// Decays each supply above the floor by 15 percent, rounded, but at least 1, clamped to the
	/// floor. Example: 20 drops by 3 to 17; 6 drops by 1 to 5.
	/// </summary>
	public void DriveDemandUp()
	{
		// Indexing with ElementAt rather than foreach lets values be written during the loop
		// without an active enumerator.
		for (int i = 0; i < bazaarSupply.Count; ++i)
		{
			int inventoryAmount = bazaarSupply.ElementAt(i).Value;
			if (inventoryAmount > BASE_DEMAND)
			{
				int decay =  Mathf.Max(1, Mathf.RoundToInt(inventoryAmount * DEMAND_DECAY));
				bazaarSupply[bazaarSupply.ElementAt(i).Key] -= decay;
				if (bazaarSupply[bazaarSupply.ElementAt(i).Key] < BASE_DEMAND)
					bazaarSupply[bazaarSupply.ElementAt(i).Key] = BASE_DEMAND;
			}
		}
	}

	public class AveragePricingTableEntry
	{
		public int amount;
		public float averagePrice;

		public AveragePricingTableEntry(int _amnt, float _avgPrice)
		{
			amount = _amnt;
			averagePrice = _avgPrice;
		}
	}
}


public class FactionRelationship
{
	public class Faction
	{
		public struct RelationshipLevel
		{
			public string relationshipLevelNameKey;
			public string relationshipDescriptionKey;
			public int pointRequirement;

			public RelationshipLevel(string _relationshipLevelNameKey, string _relationshipDescriptionKey, int _pointRequirement)
			{
				relationshipLevelNameKey = _relationshipLevelNameKey;
				relationshipDescriptionKey = _relationshipDescriptionKey;
				pointRequirement = _pointRequirement;
			}

			public RelationshipLevel(BinaryReader reader, int saveVer)
			{
				relationshipLevelNameKey = reader.ReadString();
				relationshipDescriptionKey = reader.ReadString();
				pointRequirement = reader.ReadInt32();
			}

			/// <summary>
			/// Writes the three fields in the order the reader constructor reads them back.
			/// </summary>
			public void Write(BinaryWriter writer)
			{
				writer.Write(relationshipLevelNameKey);
				writer.Write(relationshipDescriptionKey);
				writer.Write(pointRequirement);
			}
		}

		/// <summary>
		/// Result of one reputation gain; scoreBefore, scoreAfter and repLevel are set only when a
		/// tier remained to climb.
		/// </summary>
		public struct ReputationIncreaseResult
		{
			public int amount;
			public int scoreBefore;
			public int scoreAfter;
			public bool reachedNewRep;
			public RelationshipLevel repLevel;
		}

		public string key;
		public string factionName;
		public int relationshipScore;
		public int relationshipLevel;

		public List<RelationshipLevel> relationshipTiers;

		public Faction(string _key, string _name, List<RelationshipLevel> possibleLevels)
		{
			key = _key;
			factionName = _name;
			relationshipScore = 0;
			relationshipLevel = 0;

			relationshipTiers = possibleLevels;
		}

		/// <summary>
		/// The level is read before the score, matching Write. Old trade-guild saves are then
		/// patched: below version 6 a master tier is added if fewer than 3 tiers exist, and below
		/// version 9 the key gets its _0 suffix.
		/// </summary>
		public Faction(BinaryReader reader, int saveVer)
		{
			key = reader.ReadString();
			factionName = reader.ReadString();
			relationshipLevel = reader.ReadInt32();
			relationshipScore = reader.ReadInt32();
			relationshipTiers = new List<RelationshipLevel>();
			int tierCount = reader.ReadInt32();
			for (int i = 0; i < tierCount; ++i)
			{
				relationshipTiers.Add(new RelationshipLevel(reader, saveVer));
			}

			if (saveVer < 6 && key == "ixnenex_tradeguild")
			{
				if (relationshipTiers.Count < 3)
				{
					RelationshipLevel newTier = new RelationshipLevel("trade_guild_rank_master", "trade_guild_rank_master_desc", 1000);
					relationshipTiers.Add(newTier);
				}
			}

			if (saveVer < 9 && key == "ixnenex_tradeguild")
			{
				key = "ixnenex_tradeguild_0";
			}
		}

		public void Write(BinaryWriter writer)
		{
			writer.Write(key);
			writer.Write(factionName);
			writer.Write(relationshipLevel);
			writer.Write(relationshipScore);

			writer.Write(relationshipTiers.Count);
			for (int i = 0; i < relationshipTiers.Count; ++i)
			{
				relationshipTiers[i].Write(writer);
			}
		}

		/// <summary>
		/// Adds points toward the current tier and advances one level when its requirement is met,
		/// resetting the score to 0. Example: 350 of 358 plus 20 reaches 370, so the level rises,
		/// scoreAfter reports 358 and the extra 12 points are dropped. Once every tier is passed
		/// nothing changes and amount stays 0.
		/// </summary>
		public ReputationIncreaseResult IncreaseReputation(int repReward)
		{
			// raise reputation
			ReputationIncreaseResult result = new ReputationIncreaseResult();
			result.amount = 0;
			result.reachedNewRep = false;
			if(relationshipTiers.Count > relationshipLevel)
			{
				result.scoreBefore = relationshipScore;
				relationshipScore += repReward;
				result.amount = repReward;
				result.repLevel = relationshipTiers[relationshipLevel];
				if (relationshipScore >= relationshipTiers[relationshipLevel].pointRequirement)
				{
					result.scoreAfter = relationshipTiers[relationshipLevel].pointRequirement;
					result.reachedNewRep = true;
					relationshipLevel++;
					relationshipScore = 0;
				}
				else
				{
					result.scoreAfter = relationshipScore;
				}
			}
			return result;
		}
	}

	public Dictionary<string, Faction> availableFactions;

	public FactionRelationship()
	{
		availableFactions = new Dictionary<string, Faction>();
	}

	/// <summary>
	/// Adds loaded factions to the existing dictionary under their possibly renamed keys. Saves
	/// older than version 3 get the trade guild and saves older than version 6 get the shipshop
	/// faction; Dictionary.Add throws if either key was already loaded.
	/// </summary>
	public void Load(BinaryReader reader, int saveVer)
	{
		int factionCount = reader.ReadInt32();
		for (int i = 0; i < factionCount; ++i)
		{
			Faction newFaction = new Faction(reader, saveVer);
			availableFactions.Add(newFaction.key, newFaction);
		}

		if (saveVer < 3)
		{
			string guildName = string.Format(TranslationHandler.Translate("guild_faction_name"));
			string tradeGuildKey = "ixnenex_tradeguild_0";
			availableFactions.Add(tradeGuildKey, new Faction(tradeGuildKey, guildName, new List<Faction.RelationshipLevel>
			{
				new Faction.RelationshipLevel("trade_guild_rank_apprentice", "trade_guild_rank_apprentice_desc", 358),
				new Faction.RelationshipLevel("trade_guild_rank_journeyman", "trade_guild_rank_journeyman_desc", 600),
				new Faction.RelationshipLevel("trade_guild_rank_master", "trade_guild_rank_master_desc", 1000)
			}));
		}
		if (saveVer < 6)
		{
			availableFactions.Add("ixnenex_shipshop", new Faction("ixnenex_shipshop", TranslationHandler.Translate("ship_faction_name"), new List<Faction.RelationshipLevel>
			{
				new Faction.RelationshipLevel("shipwright_rank_0", "shipwright_rank_0_desc", 120),
				new Faction.RelationshipLevel("shipwright_rank_1", "shipwright_rank_1_desc", 120)
			}));
		}

	}

	/// <summary>
	/// Writes the count, then each faction, in the layout Load and the Faction reader constructor
	/// expect.
	/// </summary>
	public void Write(BinaryWriter writer)
	{
		writer.Write(availableFactions.Count);
		foreach (KeyValuePair<string, Faction> item in availableFactions)
		{
			item.Value.Write(writer);
		}
	}
}
