/*
 * Ship vendor tile holding the list of ships offered and an abandoned flag. Its state is written
 * by hand as the ship count, then each ship's own Save, then the flag. Load reads them back in
 * that order.
 */
using System.IO;

[Save_SI(StructureStoruageClass = "BuildingCollection", StructureStorageArray = "mapTileSet", MakeReadonly = true)]
public class ShipVendorTileStruct : IslandTileStruct
{
    public new const string buildingType = SHIP_SHOP_IDENTIFICATOR;
    /// <summary>
    /// Excluded from the attribute-driven save and handled by Save and Load, so it must be non-null
    /// when Save runs.
    /// </summary>
    [Save_SI(Ignore = true)] public ShipData[] availableShipList;

    public bool abandoned;

    public ShipVendorTileStruct()
    {
    }

    public ShipVendorTileStruct(string _buildingType, int _buildingLevel, int _islandId,
        ShipData[] _availableShipList, bool _abandoned) : base(_buildingType, _buildingLevel, _islandId, 0)
    {
        availableShipList = _availableShipList;
        abandoned = _abandoned;
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        var length = reader.ReadInt32();
        availableShipList = new ShipData[length];

        for (var i = 0; i < length; i++)
        {
            availableShipList[i] = new ShipData(reader, saveVer);
        }

        // Saves older than version 15 carry no abandoned flag, so such vendors load as not
        // abandoned.
        if (saveVer < 15)
        {
            abandoned = false;
        }
        else
        {
            abandoned = reader.ReadBoolean();
        }
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(availableShipList.Length);
        for (var i = 0; i < availableShipList.Length; i++)
        {
            availableShipList[i].Save(writer);
        }
        writer.Write(abandoned);
    }
}
