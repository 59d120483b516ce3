/*
 * Tracks a shipwreck island through a chicken-raising state machine. Status moves from waiting for
 * a chicken to having one once a growing chick reaches full growth. After that, stored wheat
 * speeds up egg laying. ProvideWheat moves wheat from the ship's container into a capped store.
 * NewDay advances growth or egg progress and posts a map message at each milestone. All six state
 * values follow the base data in a fixed save order.
 */
using System.IO;

[Save_SI(StructureStoruageClass = "BuildingCollection", StructureStorageArray = "mapTileSet",
    MakeReadonly = true)]
public class ShipWreckChickenTileStruct : IslandTileStruct
{
    public new const string buildingType = SHIPWRECK_IDENTIFICATOR;
    /// <summary>
    /// DEFAULT shares NORMAL's value, so it compares equal to NORMAL.
    /// </summary>
    public enum ISLAND_STATUS : short
    {
        NORMAL,
        SHIPWRECKED,
        WAITING_FOR_CHICKEN,
        CHICKEN,
        DEFAULT = NORMAL
    }

    public enum CHICKEN_STAGE : short
    {
        NEEDS_WHEAT,
        NEEDS_EGG,
        GROWING,
        /// <summary>
        /// EMPTY and CHICK are aliases with the same values as NEEDS_WHEAT and GROWING.
        /// </summary>
        EMPTY = NEEDS_WHEAT,
        CHICK = GROWING
    }

    public ISLAND_STATUS status;
    public CHICKEN_STAGE chickenStage;
    public int chickenGrowth;

    public const int MAX_WHEAT = 15;

    public int wheatStored;

    public const int MAX_EGGS_STORED = 5;

    public const int MAX_CHICKEN_GROWTH = 15;

    public int eggsStored;

    public const int EGG_COMPLETION_FILL = 30;

    public int eggCompletion;

    public ShipWreckChickenTileStruct()
    {
    }

    public ShipWreckChickenTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType,
        _buildingLevel, _islandId, 0)
    {
        status = ISLAND_STATUS.NORMAL;
        wheatStored = 0;
        chickenStage = CHICKEN_STAGE.NEEDS_WHEAT;
        eggsStored = 0;
        eggCompletion = 0;
        chickenGrowth = 0;
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        // Both enums are read as Int16 to match the short casts in Save.
        status = (ISLAND_STATUS) reader.ReadInt16();
        chickenStage = (CHICKEN_STAGE) reader.ReadInt16();
        wheatStored = reader.ReadInt32();
        eggsStored = reader.ReadInt32();
        eggCompletion = reader.ReadInt32();
        chickenGrowth = reader.ReadInt32();
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write((short) status);
        writer.Write((short) chickenStage);
        writer.Write(wheatStored);
        writer.Write(eggsStored);
        writer.Write(eggCompletion);
        writer.Write(chickenGrowth);
    }

    /// <summary>
    /// Tops the store up toward MAX_WHEAT from what the ship holds and returns the amount added. It
    /// returns 0 when the ship has no wheat or RemoveItem reports nothing taken. Example: with 10
    /// stored and 8 on board it asks for 5 and leaves 15 stored.
    /// </summary>
    public int ProvideWheat(ResourceContainer mainShipContainer)
    {
        var countWheat = mainShipContainer.CountAmount("res_wheat");

        if (countWheat > 0)
        {
            var requireWheat = MAX_WHEAT - wheatStored;
            if (countWheat < requireWheat)
            {
                requireWheat = countWheat;
            }

            var removed = mainShipContainer.RemoveItem("res_wheat", requireWheat);
            if (removed > 0)
            {
                wheatStored += requireWheat;
                return requireWheat;
            }
        }

        return 0;
    }

    public override void NewDay(int dayNum)
    {
        // Eggs only progress while fewer than MAX_EGGS_STORED are held; at the cap, laying pauses
        // until eggsStored drops.
        if (status == ISLAND_STATUS.CHICKEN && eggsStored < MAX_EGGS_STORED)
        {
            // lay eggs
            if (eggCompletion < EGG_COMPLETION_FILL)
            {
                // Wheat doubles daily progress. With wheat an egg takes 30 / 6 = 5 days and one
                // wheat per day; without it, 30 / 3 = 10 days.
                if (wheatStored > 0)
                {
                    wheatStored--;
                    eggCompletion += 2 * 3;
                }
                else
                {
                    eggCompletion += 3;
                }
            }

            if (eggCompletion >= EGG_COMPLETION_FILL && eggsStored < MAX_EGGS_STORED)
            {
                eggsStored++;
                eggCompletion = 0;
                SendMapMessage(TranslationHandler.Translate("new_egg_laid"));
            }
        }
        else if (status == ISLAND_STATUS.WAITING_FOR_CHICKEN && chickenStage == CHICKEN_STAGE.GROWING)
        {
            // A growing chick needs MAX_CHICKEN_GROWTH, that is 15, days. Only status changes
            // here; chickenStage is left as it was.
            chickenGrowth++;
            if (chickenGrowth >= MAX_CHICKEN_GROWTH)
            {
                status = ISLAND_STATUS.CHICKEN;
                SendMapMessage(TranslationHandler.Translate("chicken_grew_up"));
            }
        }
    }
}
