/*
 * Builds a fixed table of merchant crafting recipes once, in the static constructor. The table is
 * keyed by the item each recipe makes, and each recipe pairs a list of ingredient stacks with a
 * list of output stacks.
 */
using System.Collections.Generic;

public class MerchantCraftingRecipes
{
	/// <summary>
	/// Dictionary.Add throws on a repeated key, so each output key may appear only once in this
	/// table.
	/// </summary>
	public static readonly Dictionary<string, ItemCraft.Recipe> CRAFTING_ITEMS;	static MerchantCraftingRecipes()
	{
		Dictionary<string, ItemCraft.Recipe> dictionary = new Dictionary<string, ItemCraft.Recipe>();
		dictionary.Add("res_brick", new ItemCraft.Recipe(new ResourceContainer.StoredItem[]
		{
			new ResourceContainer.StoredItem("res_sand", 2),
			new ResourceContainer.StoredItem("res_stone", 1)
		}, new ResourceContainer.StoredItem[]
		{
			new ResourceContainer.StoredItem("res_brick", 1)
		}));
		// Ingots are the ingredient of the gear recipe below, so 2 iron becomes 1 ingot and then 3
		// gears.
		dictionary.Add("res_iron_ingot", new ItemCraft.Recipe(new ResourceContainer.StoredItem[]
		{
			new ResourceContainer.StoredItem("res_iron", 2)
		}, new ResourceContainer.StoredItem[]
		{
			new ResourceContainer.StoredItem("res_iron_ingot", 1)
		}));
		// Glass chains on: 5 sand gives 2 glass, each glass gives 3 bottles, and bottles feed the
		// apple juice and medicine recipes.
		dictionary.Add("res_glass", new ItemCraft.Recipe(new ResourceContainer.StoredItem[]
		{
			new ResourceContainer.StoredItem("res_sand", 5)
		}, new ResourceContainer.StoredItem[]
		{
			new ResourceContainer.StoredItem("res_glass", 2)
		}));
		dictionary.Add("res_lumber", new ItemCraft.Recipe(new ResourceContainer.StoredItem[]
		{
			new ResourceContainer.StoredItem("res_wood", 1)
		}, new ResourceContainer.StoredItem[]
		{
			new ResourceContainer.StoredItem("res_lumber", 2)
		}));
		dictionary.Add("res_bottle", new ItemCraft.Recipe(new ResourceContainer.StoredItem[]
		{
			new ResourceContainer.StoredItem("res_glass", 1)
		}, new ResourceContainer.StoredItem[]
		{
			new ResourceContainer.StoredItem("res_bottle", 3)
		}));
		dictionary.Add("res_apple_juice", new ItemCraft.Recipe(new ResourceContainer.StoredItem[]
		{
			new ResourceContainer.StoredItem("res_apple", 3),
			new ResourceContainer.StoredItem("res_bottle", 1)
		}, new ResourceContainer.StoredItem[]
		{
			new ResourceContainer.StoredItem("res_apple_juice", 1)
		}));
		dictionary.Add("res_medicine", new ItemCraft.Recipe(new ResourceContainer.StoredItem[]
		{
			new ResourceContainer.StoredItem("res_tea", 2),
			new ResourceContainer.StoredItem("res_spices", 1),
			new ResourceContainer.StoredItem("res_bottle", 1)
		}, new ResourceContainer.StoredItem[]
		{
			new ResourceContainer.StoredItem("res_medicine", 1)
		}));
		// Bread needs flour, which comes from wheat: 7 wheat gives 2 flour, and two bread crafts
		// of 4 then give 8 bread.
		dictionary.Add("res_bread", new ItemCraft.Recipe(new ResourceContainer.StoredItem[]
		{
			new ResourceContainer.StoredItem("res_flour", 1)
		}, new ResourceContainer.StoredItem[]
		{
			new ResourceContainer.StoredItem("res_bread", 4)
		}));
		dictionary.Add("res_gear", new ItemCraft.Recipe(new ResourceContainer.StoredItem[]
		{
			new ResourceContainer.StoredItem("res_iron_ingot", 1)
		}, new ResourceContainer.StoredItem[]
		{
			new ResourceContainer.StoredItem("res_gear", 3)
		}));
		dictionary.Add("res_flour", new ItemCraft.Recipe(new ResourceContainer.StoredItem[]
		{
			new ResourceContainer.StoredItem("res_wheat", 7)
		}, new ResourceContainer.StoredItem[]
		{
			new ResourceContainer.StoredItem("res_flour", 2)
		}));
		// 3 spices give 2 dyes; spices are also an ingredient of medicine.
		dictionary.Add("res_dyes", new ItemCraft.Recipe(new ResourceContainer.StoredItem[]
		{
			new ResourceContainer.StoredItem("res_spices", 3)
		}, new ResourceContainer.StoredItem[]
		{
			new ResourceContainer.StoredItem("res_dyes", 2)
		}));
		CRAFTING_ITEMS = dictionary;
	}
}
