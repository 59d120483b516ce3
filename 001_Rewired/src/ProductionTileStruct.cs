using UnityEngine;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// Island tile struct, but with properties that keep track of production limits and production-critical properties.
/// </summary>
public class ProductionTileStruct : IslandTileStruct {
    /// <summary>
    /// How much can this tile refine certain resources?
    /// <resource type, limit>
    /// </summary>
    Dictionary<string, int> productionLimits;

	/// <summary>
	/// Returned by getProductionLimit for any resource without an entry, so a resource counts as
	/// unlimited until a limit is set for it.
	/// </summary>
	public const int MAX_LIMIT_INDICATOR = -1;
	/// <summary>
	/// Gets the production limit for a particular resource.
	/// </summary>
	/// <returns>The production limit.</returns>
	/// <param name="resource">Resource.</param>
	public int getProductionLimit(string resource) {
        // Only resources with an explicit entry are limited; everything else falls through to
        // MAX_LIMIT_INDICATOR.
        if (productionLimits.ContainsKey(resource)) {
            return productionLimits[resource];
        }
        return MAX_LIMIT_INDICATOR;
    }

    /// <summary>
    /// Set production limit of a resource type.
	/// Pass in the MAX_LIMIT_INDICATOR to the limit to make it unlimited
	/// It is recommend you use ResourceContainer.MAX_SPACE instead for MAX_LIMIT_INDICATOR
    /// </summary>
    /// <param name="resource">Resource.</param>
    /// <param name="limit">Limit.</param>
    public void SetProductionLimit(string resource, int limit) {
        // Overwrites any earlier limit for the same resource rather than adding a second entry.
        productionLimits[resource] = limit;
    }

    /// <summary>
    /// productionLimits stays unset here. Load creates it, so an instance built this way needs Load
    /// before any limit is read or set.
    /// </summary>
    public ProductionTileStruct() : base() {
        
    }

    public ProductionTileStruct (string _buildingType, int _buildingLevel, int _islandId, int _peopleToOperate) : 
        base(_buildingType, _buildingLevel, _islandId, _peopleToOperate) {
        productionLimits = new Dictionary<string, int>();
    }

    public override void Load(System.IO.BinaryReader reader, int saveVer) {
        base.Load(reader, saveVer);
        // Recreated on every load so limits from an earlier state never carry over.
        productionLimits = new Dictionary<string, int>();
        // Saves older than version 17 hold no limit block, so every resource loads as unlimited.
        if (saveVer >= 17) {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++) {
                string _type = reader.ReadString();
                int limit = reader.ReadInt32();
                productionLimits.Add(_type, limit);
            }
        }
    }

    public override void Save(System.IO.BinaryWriter writer) {
        base.Save(writer);
        // The count goes first because Load reads it to know how many key/limit pairs follow.
        writer.Write(productionLimits.Count);
        foreach (KeyValuePair<string,int> pair in productionLimits) {
            writer.Write(pair.Key);
            writer.Write(pair.Value);
        }

    }

	/// <summary>
	/// Crafts the resource.
	/// </summary>
	/// <param name="key">Resource to craft.</param>
	/// <param name="amount">How many times to craft.</param>
	/// <param name="targetContainer">Storage container that's used to store and seek materials to craft the goods.</param>
	/// <param name="extraAmount">Extra amount of items made per craft.</param>
    public void CraftResource(string key, int amount, ResourceContainer targetContainer, int extraAmount=0) {
        // Keys with no recipe are ignored silently and nothing is crafted.
        if (MerchantCraftingRecipes.CRAFTING_ITEMS.ContainsKey(key)) {
            ItemCraft.CraftResultRecord result = 
                ItemCraft.CraftItem(
                    MerchantCraftingRecipes.CRAFTING_ITEMS[key],
                    amount,
                    getProductionLimit(key),
                    targetContainer, 
                    ResourceLoader.activeLoader,
                    extraAmount);

            if (result.craftStatus == ItemCraft.CRAFT_STATUS.FULLY_DONE ||
                result.craftStatus == ItemCraft.CRAFT_STATUS.PARTIALLY_DONE) {
                for (int i = 0; i < result.producedItems.Count; i++) {
                    // The craft has already applied this tile's limit, so the output is stored
                    // with no second limit check.
                    ProduceResource(result.producedItems[i].key, result.producedItems[i].amount, MAX_LIMIT_INDICATOR, false);
                }
            }
        }
    }
}
