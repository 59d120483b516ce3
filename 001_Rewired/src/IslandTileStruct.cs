using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using DG.Tweening;
using System;


//
// Tile Data for Island Types
//
public class IslandTileStruct
{
    public const string ISLAND_CHANNEL = "ISLAND_DATA";     // Channel to post messages about the current Island

    public const string RESOURCE_PRODUCED_MESSAGE = "RESOURCE_PRODUCED"; 	// Message tag for Resource Produced Messages.
    public const string RESOURCE_PRODUCED_MESSAGE_DISPLAY = "RESOURCE_PRODUCED_DISPLAY"; 	// Message tag for Resource Produced display-only Messages.
    public const string MONEY_MADE_MESSAGE = "MONEY_MADE";					// Message tag for MONEY_MADE
    public const string MAP_ISLAND_MESSAGE = "MAP_ISLAND_MESSAGE"; 			// Message tag for Map UI messages.
    public const string MAP_REPOSITION_MESSAGE = "MAP_REPOSITION_MESSAGE"; 	// Message tag for Map UI messages that we need to reposition the cameras
    /// <summary>
    /// The keys below index each message's data dictionary. Every key must be unique within a
    /// message because the same data is filled with Add.
    /// </summary>
    public const int RESOURCE_NAME_KEY = 0;					   				// dictionary key for resource name (must be unique)
    public const int RESOURCE_AMOUNT_KEY = 1;				   				// dictionary key for amount produced
    public const int RESOURCE_PRODUCED_WHERE_ISLAND_KEY = 2;	   			// dictionary key for island resource was produced
    public const int RESOURCE_PRODUCED_WHERE_TILE_KEY = 3;	   			    // dictionary key for tile resource was produced
    public const int RESOURCE_ADD_TO_STORAGE_KEY = 4;	   			        // dictionary key for if the item should be added to storage or not.
    /// <summary>
    /// Holds the text for map notes sent by SendMapMessage.
    /// </summary>
    public const int MESSAGE_STRING_KEY = 5;
    /// <summary>
    /// Holds the production cap passed with stored production messages.
    /// </summary>
    public const int RESOURCE_PRODUCTION_LIMIT = 6;

    // This should be serialized
    public int islandId;//ID of the island this tile is on; maintained by the map scene (don't worry about it)
    public int tileId;//ID of this tile; ditto on what island id is

    //Building Data
    public int biome;
    public string buildingType;
    public int buildingLevel;// Current level of the building, 1 = new, incriment for updatees

    //Building operations
    public int peopleToOperate; // # people it takes to operate
    public int peopleAssigned; // # people currently operating

    // Set of flags for tiles that constantly do things.
    public List<int> buildingFlags;

    public const string MARKET_IDENTIFICATOR = "ixnenex_market"; // market
    public const string GUILD_IDENTIFICATOR = "ixnenex_tradeguild"; // guild
    public const string POSTOFFICE_IDENTIFICATOR = "ixnenex_postoffice"; // post office
    public const string LUMBERMILL_IDENTIFICATOR = "ixnenex_lumbermill"; // mill
    public const string LUMBERJACK_IDENTIFICATOR = "ixnenex_lumberjack"; // woodcutter's hut
    public const string FOREST_IDENTIFICATOR = "ixnenex_forest";
    public const string STONE_MINE_IDENTIFICATOR = "ixnenex_stone";
    public const string GEM_MINE_IDENTIFICATOR = "ixnenex_gems";
    public const string IRON_MINE_IDENTIFICATOR = "ixnenex_iron";
    public const string APPLE_GROVE_IDENTIFIER = "ixnenex_apples";
    public const string APPLE_GATHERER_IDENTIFICATOR = "ixnenex_apple_garden"; // apple orchard 
    public const string OVEN_IDENTIFICATOR = "ixnenex_oven";
    public const string FORGE_IDENTIFICATOR = "ixnenex_forge";
    public const string TRADEPOST_IDENTIFICATOR = "ixnenex_tradepost";
    public const string STORAGE_IDENTIFICATOR = "ixnenex_storage";
    public const string GIANT_IDENTIFICATOR = "ixnenex_giants";
    public const string HOUSE_IDENTIFICATOR = "ixnenex_house";
    public const string FUEL_DEPOT_IDENTIFICATOR = "ixnenex_fueldepot";
    public const string SHIP_SHOP_IDENTIFICATOR = "ixnenex_shipshop"; //Shipyard
    public const string SHIP_WORKSHOP_IDENTIFICATOR = "ixnenex_ship_workshop"; //Ship Street
    public const string LAKE_FISH_IDENTIFICATOR = "ixnenex_lake_island"; // Angler's hut
    public const string HUGE_FISH_IDENTIFICATOR = "ixnenex_hugefish"; // remora mouth
    public const string STONE_QUARRY_IDENTIFICATOR = "ixnenex_stone_quarry"; // quarry
    public const string IRON_QUARRY_IDENTIFICATOR = "ixnenex_iron_quarry"; // smeltery
    public const string GEM_QUARRY_IDENTIFICATOR = "ixnenex_gem_quarry"; // jewelry
    public const string TOOL_WORKSHOP_IDENTIFICATOR = "ixnenex_tool_workshop"; // tool shop
    public const string ALCHEMIST_IDENTIFICATOR = "ixnenex_alchemist"; // alchemy shop
    public const string TAVERN_IDENTIFICATOR = "ixnenex_tavern"; // brewery
    public const string INN_IDENTIFICATOR = "ixnenex_inn";
    public const string SAND_PIT_IDENTIFICATOR = "ixnenex_sandpit"; // sand mine
    public const string SAND_MINE_IDENTIFICATOR = "ixnenex_sand_digging";
    public const string WHEAT_FIELD_IDENTIFICATOR = "ixnenex_wheat_field";
    public const string WHEAT_FARM_IDENTIFICATOR = "ixnenex_wheat_farm"; // wheat farm
    public const string WINDMILL_IDENTIFICATOR = "ixnenex_windmill"; // windmill
    public const string BANK_IDENTIFICATOR = "ixnenex_bank";
    public const string LIGHTHOUSE_IDENTIFICATOR = "ixnenex_lighthouse";
    public const string CARROT_IDENTIFICATOR = "ixnenex_carrot";
    public const string GIANT_HAND_IDENTIFICATOR = "ixnenex_hands";
    public const string SPECIAL_WORKSHOP_IDENTIFICATOR = "ixnenex_special_workshop";
    public const string TRADE_HUB_STATUE_IDENTIFICATOR = "ixnenex_hub_statue";
    public const string CARAVAN_OFFICE_IDENTIFICATOR = "ixnenex_caravan_office"; // Caravan Office
    public const string SPICE_FIELD_IDENTIFICATOR = "ixnenex_spice_isle"; // The Spice Isle
    public const string SPICE_GATHERER_IDENTIFICATOR = "ixnenex_spice_gatherer"; // Spice Seller
    public const string TEA_FIELD_IDENTIFICATOR = "ixnenex_tea_isle"; // Tea Field
    public const string TEA_GATHERER_IDENTIFICATOR = "ixnenex_tea_gatherer"; // Tea Seller
    public const string MANSION_IDENTIFICATOR = "ixnenex_mansion";
    public const string WISEMEN_IDENTIFICATOR = "ixnenex_wisemen";
    public const string ORA_WORKSHOP_IDENTIFICATOR = "ixnenex_ora_workshop";
    public const string GRIETTE_STATUE_EXPLORER_IDENTIFICATOR = "ixnenex_griette_explorer";
    public const string GRIETTE_STATUE_MERCHANT_IDENTIFICATOR = "ixnenex_griette_merchant";
    public const string GRIETTE_STATUE_BUILDER_IDENTIFICATOR = "ixnenex_griette_builder";
    public const string GRIETTE_STATUE_MUSICIAN_IDENTIFICATOR = "ixnenex_griette_musician";
    public const string SHIPWRECK_IDENTIFICATOR = "ixnenex_shipwreck";
    public const string WATER_TOWER_IDENTIFICATOR = "ixnenex_watertower";
    public const string BOTANICAL_GARDEN_IDENTIFICATOR = "ixnenex_botanical";

    /// <summary>
    /// Flag value kept in buildingFlags to mark that gathering happened.
    /// </summary>
    public const int GATHERING_HAPPENED_FLAG = 111;
    
    public IslandTileStruct(string _buildingType, int _buildingLevel, int _islandId, int _peopleToOperate)
    {
        buildingType = _buildingType;
        buildingLevel = _buildingLevel;
        peopleToOperate = _peopleToOperate;
        peopleAssigned = 0;
        buildingFlags = new List<int>();
        islandId = _islandId;
    }

    /// <summary>
    /// This leaves buildingFlags null, so callers must run Load or set the fields before Save is
    /// called.
    /// </summary>
    public IslandTileStruct() //parameterless constructor for custom type management where we dont need the base call
    {
    }


    // This should be serialized
    public virtual void Load(BinaryReader reader, int saveVer)
    {
        // Load must read fields in exactly the order Save writes them: type, level, biome, people
        // to operate, people assigned, flag count, flags, island id, tile id. Reordering either
        // side corrupts every later field.
        buildingType   = reader.ReadString();

        // Saves older than version 11 may still name the removed mansion, so those tiles load as
        // gem mines instead of an unknown type.
        if (saveVer < 11 && buildingType == MANSION_IDENTIFICATOR)
        {
            // Manison removed. Convert gem factories.
            buildingType = GEM_MINE_IDENTIFICATOR;
        }

        buildingLevel  = reader.ReadInt32();
        // Saves before version 9 have no biome field, so nothing is read here and biome defaults
        // to 0; reading anyway would shift every later field by four bytes.
        if (saveVer < 9)
        {
            // add tile biome.
            biome = 0;
        }
        else
        {
            biome          = reader.ReadInt32();
        }
        peopleToOperate = reader.ReadInt32();
        peopleAssigned  = reader.ReadInt32();
        // The flag count is written before the flags. A count of 0 gives an empty list, not null,
        // so Save can always call Count.
        int flagCount = reader.ReadInt32();
        buildingFlags = new List<int>();
        for (int i = 0; i < flagCount; i++)
        {
             buildingFlags.Add(reader.ReadInt32());
        }
        islandId        = reader.ReadInt32();
        tileId          = reader.ReadInt32();
    }

    /// <summary>
    /// Always writes the current layout, biome included, so any file written here loads through the
    /// version 9 and later branch of Load.
    /// </summary>
    public virtual void Save(BinaryWriter writer)
    {
        writer.Write(buildingType);
        writer.Write(buildingLevel);
        writer.Write(biome);
        writer.Write(peopleToOperate);
        writer.Write(peopleAssigned);
        // Writes the count before the flags so Load knows how many ints to read back.
        writer.Write(buildingFlags.Count);
        for (int i = 0; i < buildingFlags.Count; i++)
        {
            writer.Write(buildingFlags[i]);
        }
        writer.Write(islandId);
        writer.Write(tileId);
    }

    public virtual void NewDay(int dayNum)
    {
    }

    public virtual void NewMonth(int monthNum)
    {
    }

    /// <summary>
    /// Null means the tile produces nothing. Subclasses override this to list their goods.
    /// </summary>
    public virtual ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        return null;
    }

    // Messaging helper functions
    //
    public void SendMapMessage(string msg)
    {

        // The island and tile ids go with the text so the map can place the note on the right
        // tile.
        ObserverEngine.ObserverMessage message = new ObserverEngine.ObserverMessage(IslandTileStruct.MAP_ISLAND_MESSAGE);
        message.data.Add(IslandTileStruct.RESOURCE_PRODUCED_WHERE_ISLAND_KEY, islandId);
        message.data.Add(IslandTileStruct.RESOURCE_PRODUCED_WHERE_TILE_KEY, tileId);
        message.data.Add(IslandTileStruct.MESSAGE_STRING_KEY, msg);
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage(IslandTileStruct.ISLAND_CHANNEL, message);
    }

    // Display only: the goods were already moved elsewhere, e.g. by a caravan.
    public void ProduceResource(string key, int amount)
    {
        ProduceResource(key, amount, 0, false);
    }

    public void ProduceResource(string key, int amount, int limit, bool addToStorage = true)
    {
        if (addToStorage)
        {
            // Stored production carries the storage flag and the production limit. The
            // display-only message below leaves out both keys, so handlers must not expect them
            // there.
            ObserverEngine.ObserverMessage message = new ObserverEngine.ObserverMessage(IslandTileStruct.RESOURCE_PRODUCED_MESSAGE);
            message.data.Add(IslandTileStruct.RESOURCE_NAME_KEY, key);
            message.data.Add(IslandTileStruct.RESOURCE_AMOUNT_KEY, amount);
            message.data.Add(IslandTileStruct.RESOURCE_PRODUCED_WHERE_ISLAND_KEY, islandId);
            message.data.Add(IslandTileStruct.RESOURCE_PRODUCED_WHERE_TILE_KEY, tileId);
            message.data.Add(IslandTileStruct.RESOURCE_ADD_TO_STORAGE_KEY, addToStorage);
            message.data.Add(IslandTileStruct.RESOURCE_PRODUCTION_LIMIT, limit);

            SingletonTemplate<ObserverEngine>.instance.SendGameMessage(IslandTileStruct.ISLAND_CHANNEL, message);
        } else
        {
            // Display-only production shows on the map without touching storage; the limit
            // argument is ignored on this path.
            ObserverEngine.ObserverMessage message = new ObserverEngine.ObserverMessage(IslandTileStruct.RESOURCE_PRODUCED_MESSAGE_DISPLAY);
            message.data.Add(IslandTileStruct.RESOURCE_NAME_KEY, key);
            message.data.Add(IslandTileStruct.RESOURCE_AMOUNT_KEY, amount);
            message.data.Add(IslandTileStruct.RESOURCE_PRODUCED_WHERE_ISLAND_KEY, islandId);
            message.data.Add(IslandTileStruct.RESOURCE_PRODUCED_WHERE_TILE_KEY, tileId);

            SingletonTemplate<ObserverEngine>.instance.SendGameMessage(IslandTileStruct.ISLAND_CHANNEL, message);
        }
    }

    public void MakeMoney(int amount, bool addToBalance = false)
    {
        // Reuses the resource keys: the amount goes under RESOURCE_AMOUNT_KEY and addToBalance
        // under RESOURCE_ADD_TO_STORAGE_KEY. No resource name is sent.
        ObserverEngine.ObserverMessage message = new ObserverEngine.ObserverMessage(IslandTileStruct.MONEY_MADE_MESSAGE);
        message.data.Add(IslandTileStruct.RESOURCE_AMOUNT_KEY, amount);
        message.data.Add(IslandTileStruct.RESOURCE_PRODUCED_WHERE_ISLAND_KEY, islandId);
        message.data.Add(IslandTileStruct.RESOURCE_PRODUCED_WHERE_TILE_KEY, tileId);
        message.data.Add(IslandTileStruct.RESOURCE_ADD_TO_STORAGE_KEY, addToBalance);

        SingletonTemplate<ObserverEngine>.instance.SendGameMessage(IslandTileStruct.ISLAND_CHANNEL, message);
    }

    public virtual void Upgrade()
    {
        // The level has no upper limit here, and subclasses may override this to add upgrade
        // effects.
        buildingLevel += 1;
    }

    //
    // Get a faction key to apply to a store, or empty if buildigns dont give a bonus
    //
    public virtual string getFactionKey()
    {
        if (buildingType == GUILD_IDENTIFICATOR)
        {
            // The guild key depends on the biome, so guilds in biome 2 give
            // "ixnenex_tradeguild_2" and guilds in other biomes give different bonuses.
            return "ixnenex_tradeguild_" + biome;
        }
        else if (buildingType == SHIP_SHOP_IDENTIFICATOR)
        {
            return SHIP_SHOP_IDENTIFICATOR;
        }
        // An empty string means this building gives no faction bonus.
        return "";
    }

    public int getNeededPeopleAmount()
    {
        // This is negative when more people are assigned than needed, e.g. 3 needed and 5 assigned
        // gives -2.
        return peopleToOperate - peopleAssigned;
    }

    public bool canOperate()
    {
        // Staffing at or above the requirement counts as operating, so a building that needs 0
        // people can always run.
        return (getNeededPeopleAmount() <= 0);
    }

    public float getWaterBonus()
    {
        // Only the first water tower on this tile's island counts; more towers add nothing here.
        // This depends on islandId being a valid island index for the current map.
        WaterTowerTileStruct tower = Profile.getInstance().activeSession.currentMap.islands[islandId].GetFirstTileWithType(WATER_TOWER_IDENTIFICATOR, false) as WaterTowerTileStruct;
        if (tower != null)
        {
            return tower.getBonus();
        }
        // With no tower the multiplier is 1, so production stays unchanged.
        return 1f;
    }

    /// <summary>
    /// Returns how much of one output a recipe yields, or 0 if the recipe or the output is unknown.
    /// </summary>
    public static int GetRecipeOutput(string recipeKey, string lookingForOutput = "")
    {
        if (MerchantCraftingRecipes.CRAFTING_ITEMS.ContainsKey(recipeKey))
        {
            ResourceContainer.StoredItem[] results = MerchantCraftingRecipes.CRAFTING_ITEMS[recipeKey].results;

            foreach (ResourceContainer.StoredItem item in results)
            {
                // With no output name given, this matches the result whose key equals the recipe
                // key. For example, recipe "x" with result x×4 returns 4. The first match wins.
                if (item.key == lookingForOutput || (lookingForOutput == "" && recipeKey == item.key)) { return item.amount; }
            }
        }

        return 0;
    }
}
