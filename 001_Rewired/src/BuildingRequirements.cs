/*
 * Describes where each building may be placed and what it costs. An instance holds accepted island
 * types, prerequisite buildings, a required session flag, a uniqueness rule, base costs and a
 * maximum level, and the static POSSIBLE_BUILDINGS table holds one instance per buildable key.
 * Check tests these rules against the active session's current island in a fixed order and reports
 * the first failure as a CheckResult, naming the missing building when that is the cause.
 * getUpgradeCost derives a level's price from the base costs, and maxLevel also drives the level
 * counter in BuildingProcessor.FormatTitle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BuildingRequirements
{
    /// <summary>
    /// Outcome of Check: reason is OK when every rule passed, otherwise it names the first rule
    /// that failed.
    /// </summary>
    public struct CheckResult
    {
        /// <summary>
        /// Check can return each of these values; OK is the only passing one.
        /// </summary>
        public enum reasonType
        {
            OK,
            WRONG_ISLAND_TYPE,
            REQUIRED_BUILDING_MISSING,
            QUEST_FLAG_MISSING,
            ALREADY_PRESENT
        }

        public reasonType reason;
        /// <summary>
        /// Set only for REQUIRED_BUILDING_MISSING, where it holds the key of the building to build
        /// first; for every other reason it stays null from default(CheckResult).
        /// </summary>
        public string message;
    }

    /// <summary>
    /// IslandType.None anywhere in the list lets the building go on any island type; otherwise the
    /// current island's type must be listed. Index i pairs with requiredBuildings[i] when Check
    /// chooses its message.
    /// </summary>
    public readonly List<IslandMapStruct.IslandType> requiredIslandTypes;
    /// <summary>
    /// Any one listed building present on the island satisfies the rule, and an empty-string entry
    /// turns the rule off.
    /// </summary>
    public readonly List<string> requiredBuildings;
    /// <summary>
    /// Session flag that must be in flagList; the empty string skips the test.
    /// </summary>
    public readonly string required_flag;
    public readonly string building_key;
    /// <summary>
    /// When true, Check refuses a second copy on the same island.
    /// </summary>
    public readonly bool unique;
    /// <summary>
    /// Level-0 prices; getUpgradeCost scales them and leaves this array unchanged.
    /// </summary>
    public readonly ResourceCostHint.ResourceCostRecord[] costs;
    /// <summary>
    /// Unlike the other fields it is writable, and since the table entries are shared statics,
    /// assigning it changes the limit for every reader.
    /// </summary>
    public int maxLevel;
    public const string LUMBERMILL_QUEST_FLAG = "lumbermill_unlocked";

    /// <summary>
    /// Wraps the single island type and prerequisite in one-element lists, so Check treats
    /// instances from both constructors alike.
    /// </summary>
    public BuildingRequirements(string _building_key, IslandMapStruct.IslandType _requiredIslandType,
        string _required_building, string _required_flag,
        bool _unique, ResourceCostHint.ResourceCostRecord[] _costs, int _maxLevel)
    {
        unique = _unique;
        building_key = _building_key;
        required_flag = _required_flag;
        requiredBuildings = new List<string>();
        requiredBuildings.Add(_required_building);
        requiredIslandTypes = new List<IslandMapStruct.IslandType>();
        requiredIslandTypes.Add(_requiredIslandType);
        costs = _costs;
        this.maxLevel = _maxLevel;
    }

    /// <summary>
    /// Stores the caller's lists directly rather than copies, so later changes to them show in this
    /// requirement. Keep the two lists index-aligned so Check names the prerequisite that matches
    /// the island type.
    /// </summary>
    public BuildingRequirements(string _building_key, List<IslandMapStruct.IslandType> _requiredIslandType,
        List<string> _required_building, string _required_flag, bool _unique,
        ResourceCostHint.ResourceCostRecord[] _costs, int _maxLevel)
    {
        this.unique = _unique;
        this.building_key = _building_key;
        required_flag = _required_flag;
        requiredBuildings = _required_building;
        requiredIslandTypes = _requiredIslandType;
        this.costs = _costs;
        maxLevel = _maxLevel;
    }

    /// <summary>
    /// Each amount becomes amount times (level + 1) times (1 - discount), truncated to int, while
    /// rType and id carry over. For storage at level 2 with discount 0.5, 50 gold becomes 75 and 2
    /// wood becomes 3. Lumberjack's 5 wood at level 0 with discount 0.5 gives 2.5, truncated to 2.
    /// Level 0 with no discount returns the base amounts.
    /// </summary>
    public ResourceCostHint.ResourceCostRecord[] getUpgradeCost(int level, float discount)
    {
        // This local array hides the costs field, which is therefore read as this.costs; a fresh
        // array is returned on each call.
        ResourceCostHint.ResourceCostRecord[] costs = new ResourceCostHint.ResourceCostRecord[this.costs.Length];
        for (int i = 0; i < costs.Length; i++)
        {
            // The cast truncates toward zero after the float multiply, so fractional prices round
            // down when they are positive.
            costs[i] = new ResourceCostHint.ResourceCostRecord((int)(this.costs[i].amount * (level + 1) * (1f - discount)), this.costs[i].rType, this.costs[i].id);
        }

        return costs;
    }

    /// <summary>
    /// Tests run in the order island type, flag, uniqueness, prerequisite building. Each runs only
    /// while reason is still OK, so the first failure decides the result.
    /// </summary>
    public CheckResult Check(Profile p)
    {
        // Reads the island the session is currently on from the current map.
        IslandMapStruct island = p.activeSession.currentMap.islands[p.activeSession.islandId];
        CheckResult result = default(CheckResult);
        // Starts as OK so each test below can tell whether an earlier one already failed.
        result.reason = CheckResult.reasonType.OK;

        // Passes when None is listed or the island's own type is listed; a Forest-only building
        // checked on a Sand island stops here with WRONG_ISLAND_TYPE.
        if (!requiredIslandTypes.Contains(IslandMapStruct.IslandType.None) &&
            !requiredIslandTypes.Contains(island.islandType))
        {
            result.reason = CheckResult.reasonType.WRONG_ISLAND_TYPE;
        }

        // Reached only when the island type passed; an entry whose flag is absent from flagList
        // gets QUEST_FLAG_MISSING.
        if (result.reason == CheckResult.reasonType.OK && required_flag != "" &&
            !p.activeSession.flagList.Contains(required_flag))
        {
            result.reason = CheckResult.reasonType.QUEST_FLAG_MISSING;
        }

        // A non-unique building such as lumbermill or oven passes this test even when one is
        // already on the island.
        if (result.reason == CheckResult.reasonType.OK && unique && island.HasTile(building_key))
        {
            result.reason = CheckResult.reasonType.ALREADY_PRESENT;
        }

        // Skipped when any entry is the empty string, as for storage and fueldepot.
        if (result.reason == CheckResult.reasonType.OK && !requiredBuildings.Contains(""))
        {
            var requiredBuildingFound = false;
            for (int i = 0; i < requiredBuildings.Count; i++)
            {
                if (island.HasTile(requiredBuildings[i]))
                {
                    requiredBuildingFound = true;
                    break;
                }
            }

            if (!requiredBuildingFound)
            {
                result.reason = CheckResult.reasonType.REQUIRED_BUILDING_MISSING;
                // The message names the prerequisite paired with the island type. For watertower
                // on a Tea island with none of the four gatherers, typeIndex is 1 and the message
                // is ixnenex_tea_gatherer. For a building accepting None, such as oven, IndexOf
                // finds 0 or -1, and either way the message is requiredBuildings[0],
                // ixnenex_storage.
                int typeIndex = requiredIslandTypes.IndexOf(island.islandType);
                result.message = typeIndex > -1 && typeIndex < requiredBuildings.Count
                    ? requiredBuildings[typeIndex]
                    : requiredBuildings[0];
            }
        }

        return result;
    }

    /// <summary>
    /// Keyed by building key, with each value repeating its key as building_key. The collection
    /// initializer calls Add, so a duplicate key throws when the class is first initialised.
    /// Storage has no island, building or flag requirement. Island-specific producers need storage
    /// plus their island type, while oven, forge, windmill, tool_workshop and alchemist need
    /// storage on any island. Lumbermill requires lumberjack, and caravan_office requires fueldepot
    /// plus flag LR. Only oven, forge and lumbermill are non-unique. Watertower pairs Wheat, Tea,
    /// Spices and Apples with their farm or gatherer.
    /// </summary>
    public static readonly Dictionary<string, BuildingRequirements> POSSIBLE_BUILDINGS = new
        Dictionary<string, BuildingRequirements>()
        {
            {
                "ixnenex_storage", new BuildingRequirements(
                    "ixnenex_storage",
                    IslandMapStruct.IslandType.None,
                    "",
                    "",
                    true,
                    new[]
                    {
                        new ResourceCostHint.ResourceCostRecord(50,
                            ResourceCostHint.ResourceCostRecord.resType.resource, "gold"),
                        new ResourceCostHint.ResourceCostRecord(2, ResourceCostHint.ResourceCostRecord.resType.item,
                            "res_wood")
                    }, 6)
            },
            {
                "ixnenex_lumberjack", new BuildingRequirements(
                    "ixnenex_lumberjack",
                    IslandMapStruct.IslandType.Forest,
                    "ixnenex_storage",
                    "",
                    true,
                    new[]
                    {
                        new ResourceCostHint.ResourceCostRecord(5, ResourceCostHint.ResourceCostRecord.resType.item,
                            "res_wood"),
                        new ResourceCostHint.ResourceCostRecord(2, ResourceCostHint.ResourceCostRecord.resType.item,
                            "res_stone")
                    }, 4)
            },
            {
                "ixnenex_sand_digging", new BuildingRequirements(
                    "ixnenex_sand_digging",
                    IslandMapStruct.IslandType.Sand,
                    "ixnenex_storage",
                    "",
                    true,
                    new[]
                    {
                        new ResourceCostHint.ResourceCostRecord(200,
                            ResourceCostHint.ResourceCostRecord.resType.resource, "gold"),
                        new ResourceCostHint.ResourceCostRecord(3, ResourceCostHint.ResourceCostRecord.resType.item,
                            "res_wood"),
                        new ResourceCostHint.ResourceCostRecord(3, ResourceCostHint.ResourceCostRecord.resType.item,
                            "res_stone"),
                    }, 4)
            },
            {
                "ixnenex_stone_quarry",
                new BuildingRequirements(
                    "ixnenex_stone_quarry",
                    IslandMapStruct.IslandType.StoneMine,
                    "ixnenex_storage",
                    "",
                    true,
                    new[]
                    {
                        new ResourceCostHint.ResourceCostRecord(75,
                            ResourceCostHint.ResourceCostRecord.resType.resource, "gold"),
                        new ResourceCostHint.ResourceCostRecord(3, ResourceCostHint.ResourceCostRecord.resType.item,
                            "res_wood")
                    }, 4)
            },
            {
                "ixnenex_apple_garden",
                new BuildingRequirements(
                    "ixnenex_apple_garden",
                    IslandMapStruct.IslandType.Apples,
                    "ixnenex_storage",
                    "",
                    true,
                    new[]
                    {
                        new ResourceCostHint.ResourceCostRecord(150,
                            ResourceCostHint.ResourceCostRecord.resType.resource, "gold"),
                        new ResourceCostHint.ResourceCostRecord(5, ResourceCostHint.ResourceCostRecord.resType.item,
                            "res_wood")
                    }, 4)
            },
            {
                "ixnenex_gem_quarry",
                new BuildingRequirements(
                    "ixnenex_gem_quarry",
                    IslandMapStruct.IslandType.GemMine,
                    "ixnenex_storage",
                    "",
                    true,
                    new[]
                    {
                        new ResourceCostHint.ResourceCostRecord(1000,
                            ResourceCostHint.ResourceCostRecord.resType.resource, "gold"),
                        new ResourceCostHint.ResourceCostRecord(5, ResourceCostHint.ResourceCostRecord.resType.item,
                            "res_brick"),
                        new ResourceCostHint.ResourceCostRecord(5, ResourceCostHint.ResourceCostRecord.resType.item,
                            "res_iron")
                    }, 4)
            },
            {
                "ixnenex_iron_quarry", new BuildingRequirements(
                    "ixnenex_iron_quarry",
                    IslandMapStruct.IslandType.IronMine,
                    "ixnenex_storage",
                    "",
                    true,
                    new[]
                    {
                        new ResourceCostHint.ResourceCostRecord(350,
                            ResourceCostHint.ResourceCostRecord.resType.resource, "gold"),
                        new ResourceCostHint.ResourceCostRecord(3, ResourceCostHint.ResourceCostRecord.resType.item,
                            "res_brick"),
                        new ResourceCostHint.ResourceCostRecord(3, ResourceCostHint.ResourceCostRecord.resType.item,
                            "res_lumber")
                    }, 4)
            },


            {
                "ixnenex_lumbermill",
                new BuildingRequirements(
                    "ixnenex_lumbermill",
                    IslandMapStruct.IslandType.Forest,
                    "ixnenex_lumberjack",
                    "",
                    false,
                    new[]
                    {
                        new ResourceCostHint.ResourceCostRecord(10,
                            ResourceCostHint.ResourceCostRecord.resType.item, "res_wood"),
                        new ResourceCostHint.ResourceCostRecord(5,
                            ResourceCostHint.ResourceCostRecord.resType.item, "res_stone")
                    }, 4)
            },
            {
                "ixnenex_oven",
                new BuildingRequirements(
                    "ixnenex_oven",
                    IslandMapStruct.IslandType.None,
                    "ixnenex_storage",
                    "",
                    false,
                    new[]
                    {
                        new ResourceCostHint.ResourceCostRecord(15,
                            ResourceCostHint.ResourceCostRecord.resType.item, "res_wood"),
                        new ResourceCostHint.ResourceCostRecord(15,
                            ResourceCostHint.ResourceCostRecord.resType.item, "res_stone")
                    }, 4)
            },

            {
                "ixnenex_forge",
                new BuildingRequirements(
                    "ixnenex_forge",
                    IslandMapStruct.IslandType.None,
                    "ixnenex_storage",
                    "",
                    false,
                    new[]
                    {
                        new ResourceCostHint.ResourceCostRecord(5,
                            ResourceCostHint.ResourceCostRecord.resType.item, "res_brick"),
                        new ResourceCostHint.ResourceCostRecord(3,
                            ResourceCostHint.ResourceCostRecord.resType.item, "res_iron")
                    }, 4)
            },


            {
                "ixnenex_fueldepot",
                new BuildingRequirements(
                    "ixnenex_fueldepot",
                    IslandMapStruct.IslandType.None,
                    "",
                    "HR",
                    true,
                    new[]
                    {
                        new ResourceCostHint.ResourceCostRecord(350,
                            ResourceCostHint.ResourceCostRecord.resType.resource, "gold"),
                        new ResourceCostHint.ResourceCostRecord(2, ResourceCostHint.ResourceCostRecord.resType.item,
                            "res_iron_ingot"),
                        new ResourceCostHint.ResourceCostRecord(2, ResourceCostHint.ResourceCostRecord.resType.item,
                            "res_battery"),
                    }, 0)
            },


            {"ixnenex_tool_workshop", new BuildingRequirements(
                "ixnenex_tool_workshop",
                IslandMapStruct.IslandType.None,
                "ixnenex_storage",
                "",
                true,
                new[]
                {
                    new ResourceCostHint.ResourceCostRecord(10,
                        ResourceCostHint.ResourceCostRecord.resType.item, "res_brick"),
                    new ResourceCostHint.ResourceCostRecord(20,
                        ResourceCostHint.ResourceCostRecord.resType.item, "res_lumber"),
                    new ResourceCostHint.ResourceCostRecord(5,
                        ResourceCostHint.ResourceCostRecord.resType.item, "res_iron_ingot")
                }, 4)
            },
            {"ixnenex_alchemist", new BuildingRequirements(
                "ixnenex_alchemist",
                IslandMapStruct.IslandType.None,
                "ixnenex_storage",
                "",
                true,
                new[]
                {
                    new ResourceCostHint.ResourceCostRecord(16,
                        ResourceCostHint.ResourceCostRecord.resType.item, "res_glass"),
                    new ResourceCostHint.ResourceCostRecord(8,
                        ResourceCostHint.ResourceCostRecord.resType.item, "res_brick"),
                    new ResourceCostHint.ResourceCostRecord(8,
                        ResourceCostHint.ResourceCostRecord.resType.item, "res_lumber")
                }, 4)
            },
            {
                "ixnenex_caravan_office",
                new BuildingRequirements(
                    "ixnenex_caravan_office",
                    IslandMapStruct.IslandType.None,
                    "ixnenex_fueldepot",
                    "LR",
                    true,
                    new[]
                    {
                        new ResourceCostHint.ResourceCostRecord(2000,
                            ResourceCostHint.ResourceCostRecord.resType.resource, "gold"),
                        new ResourceCostHint.ResourceCostRecord(20,
                            ResourceCostHint.ResourceCostRecord.resType.item, "res_brick"),
                        new ResourceCostHint.ResourceCostRecord(20,
                            ResourceCostHint.ResourceCostRecord.resType.item, "res_lumber")
                    }, 2)
            },

            {
                "ixnenex_wheat_farm", new BuildingRequirements(
                    "ixnenex_wheat_farm",
                    IslandMapStruct.IslandType.Wheat,
                    "ixnenex_storage",
                    "",
                    true,
                    new[]
                    {
                        new ResourceCostHint.ResourceCostRecord(300,
                            ResourceCostHint.ResourceCostRecord.resType.resource, "gold"),
                        new ResourceCostHint.ResourceCostRecord(5, ResourceCostHint.ResourceCostRecord.resType.item,
                            "res_wood"),
                        new ResourceCostHint.ResourceCostRecord(5, ResourceCostHint.ResourceCostRecord.resType.item,
                            "res_stone")
                    }, 4)
            },
            {
                "ixnenex_windmill", new BuildingRequirements(
                    "ixnenex_windmill",
                    IslandMapStruct.IslandType.None,
                    "ixnenex_storage",
                    "",
                    true,
                    new[]
                    {
                        new ResourceCostHint.ResourceCostRecord(250,
                            ResourceCostHint.ResourceCostRecord.resType.resource, "gold"),
                        new ResourceCostHint.ResourceCostRecord(10, ResourceCostHint.ResourceCostRecord.resType.item,
                            "res_lumber"),
                        new ResourceCostHint.ResourceCostRecord(10, ResourceCostHint.ResourceCostRecord.resType.item,
                            "res_brick"),
                    }, 4)
            },

            {
                "ixnenex_tea_gatherer", new BuildingRequirements(
                    "ixnenex_tea_gatherer",
                    IslandMapStruct.IslandType.Tea,
                    "ixnenex_storage",
                    "",
                    true,
                    new[]
                    {
                        new ResourceCostHint.ResourceCostRecord(10, ResourceCostHint.ResourceCostRecord.resType.item,
                            "res_sand"),
                        new ResourceCostHint.ResourceCostRecord(4, ResourceCostHint.ResourceCostRecord.resType.item,
                            "res_brick")
                    }, 4)
            },
            {
                "ixnenex_spice_gatherer", new BuildingRequirements(
                    "ixnenex_spice_gatherer",
                    IslandMapStruct.IslandType.Spices,
                    "ixnenex_storage",
                    "",
                    true,
                    new[]
                    {
                        new ResourceCostHint.ResourceCostRecord(10, ResourceCostHint.ResourceCostRecord.resType.item,
                            "res_sand"),
                        new ResourceCostHint.ResourceCostRecord(4, ResourceCostHint.ResourceCostRecord.resType.item,
                            "res_brick")
                    }, 4)
            },
            {
                "ixnenex_watertower", new BuildingRequirements(
                    "ixnenex_watertower",
                    new List<IslandMapStruct.IslandType>()
                    {
                        IslandMapStruct.IslandType.Wheat,
                        IslandMapStruct.IslandType.Tea,
                        IslandMapStruct.IslandType.Spices,
                        IslandMapStruct.IslandType.Apples
                    },
                    new List<string>()
                    {
                        "ixnenex_wheat_farm",
                        "ixnenex_tea_gatherer",
                        "ixnenex_spice_gatherer",
                        "ixnenex_apple_garden"
                    },
                    "",
                    true,
                    new[]
                    {
                        new ResourceCostHint.ResourceCostRecord(20,
                            ResourceCostHint.ResourceCostRecord.resType.item, "res_lumber"),
                        new ResourceCostHint.ResourceCostRecord(20,
                            ResourceCostHint.ResourceCostRecord.resType.item, "res_brick")
                    }, 1)
            }
        };
}
