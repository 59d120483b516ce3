/*
 * Statue whose only own state is a day counter that NewDay counts down to zero. The counter is
 * saved as a short after the base data. Saves older than version 16 lack it and load with it at 0.
 */
using System.IO;

[Save_SI(StructureStoruageClass = "BuildingCollection", StructureStorageArray = "mapTileSet",
    MakeReadonly = true)]
public class StatueTileStruct : IslandTileStruct
{
    public const string buildingType_hub = TRADE_HUB_STATUE_IDENTIFICATOR;
    public const string buildingType_explorer = GRIETTE_STATUE_EXPLORER_IDENTIFICATOR;
    public const string buildingType_builder = GRIETTE_STATUE_BUILDER_IDENTIFICATOR;
    public const string buildingType_merchant = GRIETTE_STATUE_MERCHANT_IDENTIFICATOR;
    public const string buildingType_musician = GRIETTE_STATUE_MUSICIAN_IDENTIFICATOR;

    /// <summary>
    /// Length of the countdown; nothing in this class assigns it to daysLeft.
    /// </summary>
    public const int RELOAD_TIME = 14;

    public short daysLeft;

    public override void NewDay(int dayNum)
    {
        // Stops at zero, so the counter never goes negative.
        if (daysLeft > 0)
        {
            daysLeft--;
        }
    }

    public StatueTileStruct()
    {
    }

    public StatueTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType,
        _buildingLevel, _islandId, 0)
    {
        daysLeft = 0;
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        if (saveVer < 16)
        {
            daysLeft = 0;
        }
        else
        {
            // Read as Int16 to match the short written by Save.
            daysLeft = reader.ReadInt16();
        }
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(daysLeft);
    }
}
