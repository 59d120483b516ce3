/*
 * Holds one ship's persistent state (cargo container, map position, crew, fuel, water, module
 * slots and an optional caravan route) together with the rules that change it. Changes to fuel,
 * crew, water and modules are clamped to their limits and then sent as an ObserverEngine message
 * on the fuel or crew channel, so listeners can refresh. Modules sit in a fixed array of slots:
 * use wears their durability down, scrap restores it, and the static requirements table supplies
 * each module's price, name key and scrap repair cost. The BinaryReader constructor and Save must
 * keep the same field order, and older save versions skip the route and water fields.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class ShipData
{

    /// <summary>
    /// Durability below this counts as worn out. hasAddon ignores such slots unless zeroCounts is
    /// set, and takeModuleDurability skips them and snaps any value that falls under it to 0.
    /// </summary>
    private const float DURABILITY_MINIMUM = 0.01f;

    /// <summary>
    /// Channel names passed to ObserverEngine.SendGameMessage; only the fuel and crew channels
    /// below are sent to from this class.
    /// </summary>
    public const string SHIP_CHANNEL = "ship_info";
    public const string CARAVAN_CHANNEL = "caravan_info";
    public const string SHIP_DOCKED_MESSAGE = "ship_docked";
    public const string CARAVAN_AMOUNT_CHANGE = "caravan_amount";

    public const int CARAVAN_AMOUNT_KEY = 0;

    /// <summary>
    /// Cargo hold. Its storageCapacity also sets the water limit through getMaxWaterStored, and
    /// TryTakeFuelFromStorage draws batteries from it.
    /// </summary>
    public ResourceContainer mainShipContainer;

    public Vector2 mapPosition;
    public int crew;
    public int maxCrew;

    /// <summary>
    /// Crew count at which getPerformanceRatio reaches 1. Extra crew adds nothing, and fewer crew
    /// scales performance down linearly toward 0.25.
    /// </summary>
    public int optimalCrew;

    public int maintenanceCost;
    /// <summary>
    /// Number of entries in addonSlots. Save loops this many times, so it must match the array
    /// length.
    /// </summary>
    public int addonSlotAmount;
    public int waterStored; //8 water storage slots per unit of resource storage capacity
    public const short WATER_COEFF = 8;

    //fuel
    public float maxFuel;
    /// <summary>
    /// Kept between 0 and maxFuel by AddFuel and RemoveFuel.
    /// </summary>
    public float currentFuel;
    /// <summary>
    /// Base drain before any modifiers; getFuelConsumptionPerSecond applies the skill and crew
    /// factors to it.
    /// </summary>
    float consumptionPerSecond;

    //fuel messages
    public const string FUEL_CHANNEL = "fuel";
    /// <summary>
    /// Message names on FUEL_CHANNEL. Fuel changes, module purchases and water changes share that
    /// channel and are told apart by this key.
    /// </summary>
    public const string FUEL_MESSAGE_KEY = "fuel";
    public const string MODULE_USAGE_KEY = "module_used";
    public const string MODULE_PURCHASE_KEY = "module_purchased";
    public const string WATER_CHANGED_KEY = "water_added";

    //crew messages
    public const int CREW_ADDITION_KEY = 0;
    /// <summary>
    /// Data indexes in a crew message: the amount passed to AddCrew or RemoveCrew, and the crew
    /// total after clamping.
    /// </summary>
    public const int CREW_TOTAL_VALUE_KEY = 1;

    /// <summary>
    /// Data indexes filled by SendFuelMessage: the tank fraction from 0 to 1, the signed change,
    /// the new total, and the instant-refill flag.
    /// </summary>
    public const int FUEL_PERCENTAGE_KEY = 0;
    public const int FUEL_CHANGE_VALUE_KEY = 1;
    public const int FUEL_NEW_TOTAL_VALUE_KEY = 2;
    public const int FUEL_INSTANT_INDICATOR_REFILL = 3;

    public const string CREW_CHANNEL = "crew";
    public const string CREW_MESSAGE_KEY = "crew";

    /// <summary>
    /// One module slot. It is a struct, so a change sticks only when written through addonSlots[i],
    /// as takeModuleDurability does, and not through a copied local.
    /// </summary>
    public struct ShipAddonSlot
    {
        public SHIP_ADDON addon;
        public float durability;

        public ShipAddonSlot(SHIP_ADDON _type, float _durability)
        {
            addon = _type;
            durability = _durability;
        }
    }

    /// <summary>
    /// Saved and loaded, but never changed by this class.
    /// </summary>
    public bool docked;
    /// <summary>
    /// Saved as a short, so existing numbers must not change. isBeginnerShip also relies on
    /// VERY_SMOL and SMOL being the two lowest values.
    /// </summary>
    public enum SHIP_TYPE : short
    {
        VERY_SMOL = 0,
        SMOL = 1,
        MEDIUM = 2,
        LARGE = 3,
        YUGE = 4,
        STARTER = 5,
        TINY = 6,
        YELLOWZONE = 7,
        REDZONE = 8,
        LIGHTBLUEZONE = 9,
        TURTLE = 10
    }

    public SHIP_TYPE shipType;

    public int shipPrice;

    public float shipSpeed;

    /// <summary>
    /// Saved as a short in each slot, so the values must stay fixed. NONE marks an empty slot.
    /// </summary>
    public enum SHIP_ADDON : short
    {
        NONE = 0, STORAGE = 1, BASKETS = 2, AXES = 3, IRON_PICKAXES = 4, STEEL_PICKAXES = 5, FISHING_NETS = 6, BUNKS = 7, BATTERY = 8, SAILS = 9, SHOVELS = 10, STURDY_SHOVELS = 11, STURDY_PICKAXES = 12, SPYGLASS = 13, AUTOCHARGER = 14, SAILS_2 = 15, CRANE = 16, LIGHTNING_CATCHER = 17, SCRAP_PROCESSOR = 18,
        SCRAP_MAGNET = 19, SCYTHES = 20, WATER_BARREL = 21,
        BOILER = 22, THRUSTERS = 23, SHARP_BLADES = 24, SUB_REPAIR_A = 25, SUB_REPAIR_B = 26, FUEL = 27, LANTERNS = 28, WINGS = 29, CARGO_EXPANDERS = 30, ENGINE_MK_2 = 31, FUELTANK_MK_2 = 32,
        FUELTANK_MK_3 = 33, HULL_SOLAR_WINGS_MK_1 = 34, HULL_SOLAR_WINGS_MK_2 = 35, STEALTH = 36, MINICOMPUTER = 37, LEAF_LANTERNS = 38, SKULL_LANTERN = 39, DRAGONWING_ARMORING = 40, ICE_SAILS = 41, ECHO_SAILS = 42, CONTROL = 43
    }

    /// <summary>
    /// Route this ship follows, or null. HasRoute also treats an empty or finished route as no
    /// route.
    /// </summary>
    public ShipRoute activeCaravanRoute;

    public ShipAddonSlot[] addonSlots;
    

    /// <summary>
    /// Wears the first usable copy of a module. The response tells whether a usable copy was found
    /// and, if this use broke it, which module broke; brokenModule stays NONE otherwise.
    /// </summary>
    public ModuleUseResponse takeModuleDurability(SHIP_ADDON necessaryModule, float durabilityTaken)
    {
        ModuleUseResponse resp = new ModuleUseResponse();
        resp.brokenModule = SHIP_ADDON.NONE;
        resp.modulefound = false;
        // The !modulefound test ends the loop at the first match. With two copies installed, the
        // later one is only worn once the first has dropped below the minimum.
        for(int i = 0; i < addonSlots.Length && !resp.modulefound; i++)
        {
            if (addonSlots[i].addon == necessaryModule && addonSlots[i].durability >= DURABILITY_MINIMUM)
            {
                addonSlots[i].durability -= durabilityTaken;
                // Example: durability 0.05 minus 0.05 leaves 0, which is under 0.01, so the slot
                // is zeroed and reported broken. Minus 0.03 leaves 0.02, and the module keeps
                // working.
                if (addonSlots[i].durability < DURABILITY_MINIMUM)
                {
                    resp.brokenModule = addonSlots[i].addon;
                    addonSlots[i].durability = 0;
                }
                resp.modulefound = true;
            }

        }
        return resp;
    }

    /// <summary>
    /// True if any slot holds the module with durability of at least DURABILITY_MINIMUM. With
    /// zeroCounts set, a worn-out copy also counts.
    /// </summary>
    public bool hasAddon(SHIP_ADDON addon, bool zeroCounts= false)
    {
        for (int i = 0; i < addonSlots.Length; i++)
        {
            if (addonSlots[i].addon == addon)
            {
                if(zeroCounts || addonSlots[i].durability >= DURABILITY_MINIMUM)
                    return true;
            }

        }
        return false;
    }

    /// <summary>
    /// Per-module data in constructor order: cost records, translation name key, scrap repair cost
    /// and unique flag. A scrapRepairCost of 0 makes RestoreMostDamagedAddon never pick that
    /// module. A cost of 10 means 10 scrap restore a full 1.0 of durability.
    /// </summary>
    public static readonly Dictionary<SHIP_ADDON,ModulePurchaseRequirements> MODULE_PURCHASE_REQUIREMENTS = new Dictionary<SHIP_ADDON,ModulePurchaseRequirements>()
    {
        { SHIP_ADDON.NONE, new ModulePurchaseRequirements(SHIP_ADDON.NONE, new ResourceCostHint.ResourceCostRecord[]{},"addon_none", 0, false)},
        { SHIP_ADDON.AXES, new ModulePurchaseRequirements(SHIP_ADDON.AXES, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(120, ResourceCostHint.ResourceCostRecord.resType.resource, "gold")}, "addon_axes",10,false) },
        { SHIP_ADDON.BASKETS, new ModulePurchaseRequirements(SHIP_ADDON.BASKETS, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(60, ResourceCostHint.ResourceCostRecord.resType.resource, "gold")}, "addon_baskets", 5, false) },
        { SHIP_ADDON.IRON_PICKAXES, new ModulePurchaseRequirements(SHIP_ADDON.IRON_PICKAXES, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(225, ResourceCostHint.ResourceCostRecord.resType.resource, "gold")}, "addon_iron_pickaxes",15, false) },
        { SHIP_ADDON.STEEL_PICKAXES, new ModulePurchaseRequirements(SHIP_ADDON.STEEL_PICKAXES, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(750, ResourceCostHint.ResourceCostRecord.resType.resource, "gold")}, "addon_steel_pickaxes",25,false) },
        { SHIP_ADDON.SAILS, new ModulePurchaseRequirements(SHIP_ADDON.SAILS, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(500, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") }, "addon_sails", 0, true) },
        { SHIP_ADDON.SHOVELS, new ModulePurchaseRequirements(SHIP_ADDON.SHOVELS, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(75, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") }, "addon_shovels",8,false) },
        { SHIP_ADDON.STURDY_PICKAXES, new ModulePurchaseRequirements(SHIP_ADDON.STURDY_PICKAXES, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(3, ResourceCostHint.ResourceCostRecord.resType.resource, "guild_ticket") }, "addon_sturdy_pickaxes",35, false) },
        { SHIP_ADDON.STURDY_SHOVELS, new ModulePurchaseRequirements(SHIP_ADDON.STURDY_SHOVELS, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(1, ResourceCostHint.ResourceCostRecord.resType.resource, "guild_ticket") }, "addon_sturdy_shovels",15,false) },
        { SHIP_ADDON.SPYGLASS, new ModulePurchaseRequirements(SHIP_ADDON.SPYGLASS, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(1, ResourceCostHint.ResourceCostRecord.resType.resource, "guild_ticket") }, "addon_spyglass", 0, true) },
        { SHIP_ADDON.AUTOCHARGER, new ModulePurchaseRequirements(SHIP_ADDON.AUTOCHARGER, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(6, ResourceCostHint.ResourceCostRecord.resType.resource, "guild_ticket") }, "addon_autocharger", 0, false) },
        { SHIP_ADDON.SAILS_2, new ModulePurchaseRequirements(SHIP_ADDON.SAILS_2, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(10, ResourceCostHint.ResourceCostRecord.resType.resource, "guild_ticket") }, "addon_supersails", 0, true) },
        { SHIP_ADDON.CRANE, new ModulePurchaseRequirements(SHIP_ADDON.CRANE, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(250, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") }, "addon_crane", 30, true) },
        { SHIP_ADDON.LIGHTNING_CATCHER, new ModulePurchaseRequirements(SHIP_ADDON.LIGHTNING_CATCHER, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(8, ResourceCostHint.ResourceCostRecord.resType.resource, "guild_ticket") }, "addon_lightning_catcher", 25, true) },
        { SHIP_ADDON.SCRAP_PROCESSOR, new ModulePurchaseRequirements(SHIP_ADDON.SCRAP_PROCESSOR, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(3, ResourceCostHint.ResourceCostRecord.resType.resource, "guild_ticket") }, "addon_scrap_processor", 40, true) },
        { SHIP_ADDON.SCRAP_MAGNET, new ModulePurchaseRequirements(SHIP_ADDON.SCRAP_MAGNET, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(12, ResourceCostHint.ResourceCostRecord.resType.resource, "guild_ticket") }, "addon_scrap_magnet", 0, true) },
        { SHIP_ADDON.SCYTHES, new ModulePurchaseRequirements(SHIP_ADDON.SCYTHES, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(100, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") }, "addon_scythes",16, true) },
        { SHIP_ADDON.WATER_BARREL, new ModulePurchaseRequirements(SHIP_ADDON.WATER_BARREL, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(2000, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") }, "addon_water_barrel", 0, true) },
        // The workshops' modules: gold at the ship and Ora workshops, guild tickets for the special
        // workshop's variants, as for the super sails; nothing wears them, so scrap repairs none.
        // CONTROL is the upgrade screen's way back and costs nothing.
        { SHIP_ADDON.BOILER, new ModulePurchaseRequirements(SHIP_ADDON.BOILER, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(400, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") }, "addon_boiler", 0, true) },
        { SHIP_ADDON.THRUSTERS, new ModulePurchaseRequirements(SHIP_ADDON.THRUSTERS, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(750, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") }, "addon_thrusters", 0, true) },
        { SHIP_ADDON.FUEL, new ModulePurchaseRequirements(SHIP_ADDON.FUEL, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(300, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") }, "addon_fuel", 0, true) },
        { SHIP_ADDON.LANTERNS, new ModulePurchaseRequirements(SHIP_ADDON.LANTERNS, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(150, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") }, "addon_lanterns", 0, true) },
        { SHIP_ADDON.SHARP_BLADES, new ModulePurchaseRequirements(SHIP_ADDON.SHARP_BLADES, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(200, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") }, "addon_sharp_blades", 0, true) },
        { SHIP_ADDON.WINGS, new ModulePurchaseRequirements(SHIP_ADDON.WINGS, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(1000, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") }, "addon_wings", 0, true) },
        { SHIP_ADDON.SUB_REPAIR_A, new ModulePurchaseRequirements(SHIP_ADDON.SUB_REPAIR_A, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(250, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") }, "addon_sub_repair_a", 0, true) },
        { SHIP_ADDON.SUB_REPAIR_B, new ModulePurchaseRequirements(SHIP_ADDON.SUB_REPAIR_B, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(500, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") }, "addon_sub_repair_b", 0, true) },
        { SHIP_ADDON.LEAF_LANTERNS, new ModulePurchaseRequirements(SHIP_ADDON.LEAF_LANTERNS, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(2, ResourceCostHint.ResourceCostRecord.resType.resource, "guild_ticket") }, "addon_leaf_lanterns", 0, true) },
        { SHIP_ADDON.SKULL_LANTERN, new ModulePurchaseRequirements(SHIP_ADDON.SKULL_LANTERN, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(4, ResourceCostHint.ResourceCostRecord.resType.resource, "guild_ticket") }, "addon_skull_lantern", 0, true) },
        { SHIP_ADDON.DRAGONWING_ARMORING, new ModulePurchaseRequirements(SHIP_ADDON.DRAGONWING_ARMORING, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(8, ResourceCostHint.ResourceCostRecord.resType.resource, "guild_ticket") }, "addon_dragonwing_armoring", 0, true) },
        { SHIP_ADDON.ICE_SAILS, new ModulePurchaseRequirements(SHIP_ADDON.ICE_SAILS, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(10, ResourceCostHint.ResourceCostRecord.resType.resource, "guild_ticket") }, "addon_ice_sails", 0, true) },
        { SHIP_ADDON.ECHO_SAILS, new ModulePurchaseRequirements(SHIP_ADDON.ECHO_SAILS, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(12, ResourceCostHint.ResourceCostRecord.resType.resource, "guild_ticket") }, "addon_echo_sails", 0, true) },
        { SHIP_ADDON.CARGO_EXPANDERS, new ModulePurchaseRequirements(SHIP_ADDON.CARGO_EXPANDERS, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(1500, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") }, "addon_cargo_expanders", 0, true) },
        { SHIP_ADDON.ENGINE_MK_2, new ModulePurchaseRequirements(SHIP_ADDON.ENGINE_MK_2, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(2000, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") }, "addon_engine_mk_2", 0, true) },
        { SHIP_ADDON.FUELTANK_MK_2, new ModulePurchaseRequirements(SHIP_ADDON.FUELTANK_MK_2, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(1000, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") }, "addon_fueltank_mk_2", 0, true) },
        { SHIP_ADDON.FUELTANK_MK_3, new ModulePurchaseRequirements(SHIP_ADDON.FUELTANK_MK_3, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(2000, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") }, "addon_fueltank_mk_3", 0, true) },
        { SHIP_ADDON.HULL_SOLAR_WINGS_MK_1, new ModulePurchaseRequirements(SHIP_ADDON.HULL_SOLAR_WINGS_MK_1, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(1500, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") }, "addon_hull_solar_wings_mk_1", 0, true) },
        { SHIP_ADDON.HULL_SOLAR_WINGS_MK_2, new ModulePurchaseRequirements(SHIP_ADDON.HULL_SOLAR_WINGS_MK_2, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(3000, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") }, "addon_hull_solar_wings_mk_2", 0, true) },
        { SHIP_ADDON.STEALTH, new ModulePurchaseRequirements(SHIP_ADDON.STEALTH, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(2500, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") }, "addon_stealth", 0, true) },
        { SHIP_ADDON.MINICOMPUTER, new ModulePurchaseRequirements(SHIP_ADDON.MINICOMPUTER, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(3000, ResourceCostHint.ResourceCostRecord.resType.resource, "gold") }, "addon_minicomputer", 0, true) },
        { SHIP_ADDON.CONTROL, new ModulePurchaseRequirements(SHIP_ADDON.CONTROL, new ResourceCostHint.ResourceCostRecord[]{}, "addon_control", 0, false) }

    };

    /// <summary>
    /// Purchase and repair data for one module type. addon, costs and name are readonly, but unique
    /// and scrapRepairCost can still be assigned.
    /// </summary>
    public class ModulePurchaseRequirements
    {
        public readonly SHIP_ADDON addon;
        public readonly ResourceCostHint.ResourceCostRecord[] costs;
        public readonly string name;
        public bool unique;
        public int scrapRepairCost;

        public ModulePurchaseRequirements(SHIP_ADDON _addon, ResourceCostHint.ResourceCostRecord[] _costs, string _name, int _scrapRepairCost, bool _unique=false)
        {
            addon = _addon;
            costs = _costs;
            name = _name;
            unique = _unique;
            scrapRepairCost = _scrapRepairCost;
        }

        /// <summary>
        /// Description key derived from the name key: "addon_axes" gives "addon_axes_desc".
        /// </summary>
        public string GetDesc()
        {
            return name + "_desc";
        }

      
    }

    /// <summary>
    /// Rebuilds a ship from a save stream, reading fields in exactly the order Save writes them.
    /// saveVer gates the fields that older saves lack.
    /// </summary>
    public ShipData(BinaryReader reader, int saveVer)
    {

        // The container reads its own block first, because Save writes that block first.
        mainShipContainer = new ResourceContainer(reader,saveVer);
        float x = reader.ReadSingle();
        float y = reader.ReadSingle();
        mapPosition = new Vector2(x, y);
        crew = reader.ReadInt32();
        maxCrew = reader.ReadInt32();
        optimalCrew = reader.ReadInt32();
        maxFuel = reader.ReadSingle();
        currentFuel = reader.ReadSingle();
        consumptionPerSecond = reader.ReadSingle();
        maintenanceCost = reader.ReadInt32();
        addonSlotAmount = reader.ReadInt32();
        docked = reader.ReadBoolean();
        shipType = (SHIP_TYPE)reader.ReadInt16();
        shipPrice = reader.ReadInt32();
        shipSpeed = reader.ReadSingle();
        // The array is sized by the stored count, so a loaded ship keeps the slot count it was
        // saved with.
        addonSlots = new ShipAddonSlot[addonSlotAmount];
        for (int i = 0; i < addonSlotAmount; i++)
        {
            ShipData.SHIP_ADDON addon = (ShipData.SHIP_ADDON)reader.ReadInt16();
            float durab = reader.ReadSingle();
            addonSlots[i] = new ShipAddonSlot(addon, durab);
        }

        // Saves before version 8 have no route flag at all. Reading a boolean there would shift
        // every later field.
        if (saveVer < 8)
        {
            activeCaravanRoute = null;
        }
        else
        {
            // Save writes this flag ahead of the route, so a null route takes a single boolean.
            if (reader.ReadBoolean())//has a route
            {
                activeCaravanRoute = new ShipRoute(reader, saveVer);
            }
            else
            {
                activeCaravanRoute = null;
            }
        }
        // Version 15 added the water field; older saves start with empty water storage.
        if (saveVer >= 15)
        {
            waterStored = reader.ReadInt32();
        }
        else
        {
            waterStored = 0;
        }
    }

    /// <summary>
    /// Always writes the newest layout, including the route flag and water. Any field added here
    /// needs a matching read in the constructor, gated by save version.
    /// </summary>
    public void Save(BinaryWriter writer)
    {
        mainShipContainer.Save(writer);
        writer.Write(mapPosition.x);
        writer.Write(mapPosition.y);
        writer.Write(crew);
        writer.Write(maxCrew);
        writer.Write(optimalCrew);
        writer.Write(maxFuel);
        writer.Write(currentFuel);
        writer.Write(consumptionPerSecond);
        writer.Write(maintenanceCost);
        writer.Write(addonSlotAmount);
        writer.Write(docked);
        writer.Write((short)shipType);
        writer.Write(shipPrice);
        writer.Write(shipSpeed);
        // Loops over addonSlotAmount, not addonSlots.Length, so the array must hold at least that
        // many slots.
        for (int i = 0; i < addonSlotAmount; i++)
        {
            writer.Write((short)addonSlots[i].addon);
            writer.Write(addonSlots[i].durability);

        }
        if (activeCaravanRoute != null)
        {
            writer.Write(true);
            activeCaravanRoute.Save(writer);
        }
        else
        {
            writer.Write(false);

        }
        writer.Write(waterStored);
    }

    //use this for properly defined ships
    public ShipData(SHIP_TYPE _shipType, int storageCapacity, int _crew, int _optimalcrew, int _maxcrew, int _weeklyMaintenanceCost, float _currentFuel, float _maxFuel, float _consumptionPerSecond, int _addonSlots, int _shipPrice, float _shipSpeed)
    {
        // A new ship starts with no route, an empty container of the given capacity and every slot
        // empty at zero durability. Water, map position and docked keep their defaults of 0, zero
        // and false.
        activeCaravanRoute = null;
        mainShipContainer = new ResourceContainer(storageCapacity);
        crew = _crew;
        maxCrew = _maxcrew;
        optimalCrew = _optimalcrew;
        maxFuel =_maxFuel;
        currentFuel = _currentFuel;
        maintenanceCost = _weeklyMaintenanceCost;
        consumptionPerSecond = _consumptionPerSecond;
        addonSlotAmount = _addonSlots;
        addonSlots = new ShipAddonSlot[addonSlotAmount];
        for (int i = 0; i < addonSlotAmount; i++)
        {
            addonSlots[i] = new ShipAddonSlot(ShipData.SHIP_ADDON.NONE, 0);
        }
        shipType = _shipType;
        shipPrice = _shipPrice;
        shipSpeed = _shipSpeed;
    }

    /// <summary>
    /// Adds fuel up to maxFuel and reports the amount actually added. instantRefill only sets a
    /// flag in the message.
    /// </summary>
    public void AddFuel(float _fuel, bool instantRefill=false)
    {
        // Example: maxFuel 100, current 90, adding 20 trims _fuel to 10, so the tank ends at 100
        // and the message reports +10.
        if(_fuel + currentFuel > maxFuel)
        {
            _fuel = maxFuel - currentFuel;
        }
        currentFuel += _fuel;
        SendFuelMessage(_fuel, instantRefill);
    }

    /// <summary>
    /// Real time of the last fuel message sent by RemoveFuel. Starting at -1 makes the first call
    /// always send.
    /// </summary>
    private float lastMessageSent = -1;
    /// <summary>
    /// Drains fuel and returns false when the tank held less than asked. In that case the tank is
    /// emptied and only what was there counts as removed.
    /// </summary>
    public bool RemoveFuel(float _fuel)
    {
        bool used_all = true;
        if(_fuel > currentFuel)
        {
            used_all = false;
            _fuel = currentFuel;
            currentFuel = 0;
        }
        else
        {
            currentFuel -= _fuel;
        }

        // Throttles messages to one per half second of real time, unless a single removal exceeds
        // a tenth of the tank. Example: with maxFuel 50, removing 6 (more than 5) sends at once.
        // Throttled removals send nothing, but the next message carries the current total.
        if(Time.realtimeSinceStartup - lastMessageSent > 0.5f || _fuel > maxFuel / 10f)
        {
            lastMessageSent = Time.realtimeSinceStartup;
            // The change is sent as a negative value, so listeners can tell drains from refills.
            SendFuelMessage(-_fuel);
        }

        
        return used_all;
    }

    /// <summary>
    /// Broadcasts the fuel level on FUEL_CHANNEL. The percentage divides by maxFuel, so a maxFuel
    /// of 0 gives a non-finite value.
    /// </summary>
    public void SendFuelMessage(float changeValue, bool instant=false)
    {

        ObserverEngine.ObserverMessage message = new ObserverEngine.ObserverMessage(FUEL_MESSAGE_KEY);
        message.data[FUEL_PERCENTAGE_KEY] = currentFuel / maxFuel;
        message.data[FUEL_CHANGE_VALUE_KEY] = changeValue;
        message.data[FUEL_NEW_TOTAL_VALUE_KEY] = currentFuel;
        message.data[FUEL_INSTANT_INDICATOR_REFILL] = instant;
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage(FUEL_CHANNEL, message);

    }

    /// <summary>
    /// Fuel missing from a full tank, rounded up: max 100 and current 97.2 give 2.8, which becomes
    /// 3.
    /// </summary>
    public int getFuelNeeded()
    {
        return (int)Mathf.Ceil(maxFuel - currentFuel);
    }

    /// <summary>
    /// Fills exactly the gap through AddFuel, so a message is sent without the instant flag.
    /// </summary>
    public void TotalRefill()
    {
        this.AddFuel(this.maxFuel-this.currentFuel);
    }
    /// <summary>
    /// Batteries in the cargo hold act as stored fuel.
    /// </summary>
    public bool HasFuelInStorage()
    {
        return this.mainShipContainer.hasItem(ShipData.SHIP_BATTERY);
    }

    /// <summary>
    /// Moves batteries from the hold into the tank and returns how many were taken.
    /// </summary>
    public int TryTakeFuelFromStorage()
    {
        // Asks for a fifth of the tank, truncated, but never fewer than 2. maxFuel 30 asks for 6,
        // and maxFuel 8 gives max(2, 1.6), so it asks for 2.
        int fuelToTake = (int)Mathf.Max(2,maxFuel/5);
        int batteriesTaken = mainShipContainer.RemoveItem(ShipData.SHIP_BATTERY,fuelToTake,false);
        if(batteriesTaken > 0)
        {
            // Each battery taken adds one unit of fuel, sent with the instant flag. AddFuel still
            // caps the tank at maxFuel.
            AddFuel(batteriesTaken,true);
        }
        return batteriesTaken;
    }
    public const string SHIP_BATTERY = "res_battery";

    /// <summary>
    /// True when at least one whole unit is missing or the tank is below 95%. Example: max 10 and
    /// current 9.6 is false (gap 0.4, not below 9.5); current 9.4 is true.
    /// </summary>
    public bool needsFuel()
    {
        return (maxFuel-currentFuel) >= 1 || currentFuel < (maxFuel*0.95f);
    }
    
    /// <summary>
    /// Base rate times (1 − fuel efficiency skill fraction) times crew performance. Example: base
    /// 2, a 20% skill and full crew give 2 × 0.8 × 1 = 1.6. With fewer crew the rate drops further.
    /// Needs p.activeSession.captain and its skill list to be present.
    /// </summary>
    public float getFuelConsumptionPerSecond(Profile p)
    {
        return consumptionPerSecond * (1f - p.activeSession.captain.gameSkills.availableSkills[GameSkills.FUEL_EFFICIENCY_ID].getPercentageBasedOnLevelEffects()) * getPerformanceRatio(); 
    }

    public float getBaseConsumptionPerSecond()
    {
        return consumptionPerSecond;
    }

    /// <summary>
    /// Uses a small threshold rather than 0, so float leftovers after RemoveFuel count as empty.
    /// </summary>
    public bool hasFuel()
    {
        return this.currentFuel > 0.0001f;
    }

    /// <summary>
    /// Example: crew 2 with optimalCrew 4 gives 0.25 + 0.5 × 0.75 = 0.625; crew 6 gives 1.375,
    /// which is capped to 1.
    /// </summary>
    public float getPerformanceRatio()
    {
        //at least 25% of performance, or more up to 100% with optimal crew
        return Mathf.Min(1,0.25f + ((float)crew/(float)optimalCrew)*0.75f);
    }

    /// <summary>
    /// Broadcasts a crew change on CREW_CHANNEL together with the crew total after the change.
    /// </summary>
    public void SendCrewMessage(int changeValue)
    {

        ObserverEngine.ObserverMessage message = new ObserverEngine.ObserverMessage(CREW_MESSAGE_KEY);
        message.data[CREW_ADDITION_KEY] = changeValue;
        message.data[CREW_TOTAL_VALUE_KEY] = crew;
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage(CREW_CHANNEL, message);

    }

    /// <summary>
    /// Adds crew up to maxCrew. Example: crew 8, max 10, adding 5 sets crew to 10.
    /// </summary>
    public void AddCrew(int _newCrew)
    {
        if (_newCrew + crew > maxCrew)
        {
            crew = maxCrew;
           
        }
        else
        {
            crew += _newCrew;
        }
        // The message carries the amount passed in, even when clamping added fewer crew.
        SendCrewMessage(_newCrew);
    }

    public void RemoveCrew(int amount)
    {

       

        // Example: crew 3, removing 5 leaves 1.
        if (crew - amount < 1)
        {
            crew = 1; //can never send to 0 crew
        }
        else
        {
            crew -= amount;
        }

        // The amount is sent as a positive value, unlike the negative fuel drains; the total in
        // the message shows the result.
        SendCrewMessage(amount);

    }

    /// <summary>
    /// returns the string for the name of the ship
    /// </summary>
    /// <param name="shipType"></param>
    /// <returns></returns>
    public static string ShipTypeToSizeString(SHIP_TYPE shipType)
    {
        // Each ship type maps to its own translation key. The size types use "_size_name" keys,
        // while the zone and turtle types use plain "_name" keys.
        switch (shipType)
        {
            case SHIP_TYPE.VERY_SMOL:
                return "very_small_ship_size_name";

            case SHIP_TYPE.SMOL:
                return "small_ship_size_name";

            case SHIP_TYPE.MEDIUM:
                return "medium_ship_size_name";

            case SHIP_TYPE.LARGE:
                return "large_ship_size_name";

            case SHIP_TYPE.YUGE:
                return "huge_ship_size_name";
            case SHIP_TYPE.STARTER:
                return "starter_ship_size_name";
            case SHIP_TYPE.TINY:
                return "tiny_ship_size_name";
            case SHIP_TYPE.REDZONE:
                return "redzone_ship_name";
            case SHIP_TYPE.YELLOWZONE:
                return "yellowzone_ship_name";
            case SHIP_TYPE.LIGHTBLUEZONE:
                return "bluezone_ship_name";
            case SHIP_TYPE.TURTLE:
                return "turtle_ship_name";
        }
        return "";
    }

    /// <summary>
    /// Adds water up to capacity × WATER_COEFF. The water message on FUEL_CHANNEL carries no data,
    /// so listeners read the ship's fields themselves.
    /// </summary>
    public void AddWater(int amount)
    {
        waterStored += amount;
        if (waterStored > getMaxWaterStored())
        {
            waterStored = getMaxWaterStored();
        }
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage(FUEL_CHANNEL, new ObserverEngine.ObserverMessage(WATER_CHANGED_KEY));
        

    }

    /// <summary>
    /// Relies on enum order: VERY_SMOL and SMOL are the values at or below SMOL, and STARTER and
    /// TINY are added explicitly.
    /// </summary>
    public bool isBeginnerShip()
    {
        return shipType <= SHIP_TYPE.SMOL || shipType == SHIP_TYPE.STARTER || shipType == SHIP_TYPE.TINY;
    }

    /// <summary>
    /// True if any installed module is below full durability, whether or not it can be repaired
    /// with scrap. RestoreMostDamagedAddon may therefore still find nothing to repair.
    /// </summary>
    public bool ModuleNeedsRepairs()
    {
        for (int i = 0; i < addonSlots.Length; i++)
        {
            if (addonSlots[i].addon != SHIP_ADDON.NONE && addonSlots[i].durability < 0.9999f)
            {
                return true;
            }
        }
        return false;

    }

    /// <summary>
    /// Puts scrap into the installed module with the lowest durability below 1 whose
    /// scrapRepairCost is above 0, and returns false when no slot qualifies. The amount added is
    /// scrap divided by that cost, and it is not capped at 1.
    /// </summary>
    public bool RestoreMostDamagedAddon(int scrap)
    {
        int worstModuleSlot = -1;
        for (int i = 0; i < addonSlots.Length; i++)
        {
            if (addonSlots[i].addon != SHIP_ADDON.NONE && addonSlots[i].durability < 1)
            {
                // The running minimum only ever holds modules that have a repair cost, so a
                // lower-durability module with no cost is passed over, not chosen.
                if (worstModuleSlot == -1 || (addonSlots[worstModuleSlot].durability > addonSlots[i].durability))
                {
                    if (MODULE_PURCHASE_REQUIREMENTS[addonSlots[i].addon].scrapRepairCost > 0)
                    {
                        worstModuleSlot = i;
                    }
                }

            }
        }
        if (worstModuleSlot == -1)
            return false; //well there's nothing to repair

        // Example: AXES (cost 10) at 0.3 with 4 scrap rises to 0.7. At 0.9 with 5 scrap it reaches
        // 1.4.
        addonSlots[worstModuleSlot].durability += scrap / (float)MODULE_PURCHASE_REQUIREMENTS[addonSlots[worstModuleSlot].addon].scrapRepairCost;
        
        // For the scrap processor, durability works as a fill meter. Once it reaches 0.99 it
        // resets to 0 and yields one iron. Example: at cost 40, four calls with 10 scrap each
        // reach 1.0.
        if(addonSlots[worstModuleSlot].addon == SHIP_ADDON.SCRAP_PROCESSOR && addonSlots[worstModuleSlot].durability >= 0.99f)
        {
            MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.chargeUpSound, 1, 1, 0.5f, true, false, false, false, 0.1f);
            addonSlots[worstModuleSlot].durability = 0;
            mainShipContainer.Add("res_iron",1,ResourceLoader.GetMaxStackSize("res_iron"));
        }
        return true;
        

    }

    /// <summary>
    /// Replaces the slot's contents outright and sends MODULE_PURCHASE_KEY. Modules start at full
    /// durability, except the scrap processor, which starts empty because its durability is its
    /// fill meter.
    /// </summary>
    public void InstallAddon(int addonSlot, SHIP_ADDON addonType)
    {
        addonSlots[addonSlot] = new ShipAddonSlot(addonType, addonType==SHIP_ADDON.SCRAP_PROCESSOR ? 0: 1);
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage(FUEL_CHANNEL, new ObserverEngine.ObserverMessage(MODULE_PURCHASE_KEY));
    }

    
    /// <summary>
    /// A route counts only if it exists, has points and its current target has not run past the
    /// last point.
    /// </summary>
    public bool HasRoute()
    {
        return this.activeCaravanRoute != null && this.activeCaravanRoute.routePoints.Count > 0 && !this.activeCaravanRoute.IsDone();
    }

    /// <summary>
    /// Example: storageCapacity 20 gives 20 × 8 = 160 water.
    /// </summary>
    public int getMaxWaterStored()
    {
        return this.mainShipContainer.storageCapacity * ShipData.WATER_COEFF;
    }

    /// <summary>
    /// Room left before AddWater's cap.
    /// </summary>
    public int getWaterNeeded()
    {
        return getMaxWaterStored() - waterStored;
    }

    /// <summary>
    /// Result of takeModuleDurability. brokenModule is NONE unless that call pushed the module
    /// below the minimum.
    /// </summary>
    public struct ModuleUseResponse
    {
        public bool modulefound;
        public SHIP_ADDON brokenModule;
    }
}
