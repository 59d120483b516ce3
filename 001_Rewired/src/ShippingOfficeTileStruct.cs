/*
 * Shipping office that owns a list of ships, caps how many it may hold by its level, and counts
 * the ones without a route. The list is kept out of the attribute-driven save and written by hand
 * as a count followed by each ship.
 */
using System.Collections.Generic;
using System.IO;

[Save_SI(StructureStoruageClass = "BuildingCollection", StructureStorageArray = "mapTileSet",
    MakeReadonly = true)]
public class ShippingOfficeTileStruct : IslandTileStruct
{
    public new const string buildingType = CARAVAN_OFFICE_IDENTIFICATOR;
    [Save_SI(Ignore = true)] public List<ShipData> availableShipList;

    private const int SHIPS_PER_LEVEL = 2;

    /// <summary>
    /// Capacity grows by two per level: level 0 holds 2 ships and level 2 holds 6.
    /// </summary>
    public int GetMaxShips()
    {
        return (buildingLevel + 1) * SHIPS_PER_LEVEL;
    }

    /// <summary>
    /// Can go negative when the list holds more ships than the current cap. AddShip does no
    /// capacity check of its own, so this value is the only place the cap shows.
    /// </summary>
    public int GetFreeShipSlots()
    {
        return GetMaxShips() - availableShipList.Count;
    }

    public void AddShip(ShipData ship)
    {
        availableShipList.Add(ship);
    }

    public void RemoveShip(int id)
    {
        // id is a position in the list, so removing one moves every later ship down by one
        // position.
        availableShipList.RemoveAt(id);
    }

    public ShippingOfficeTileStruct()
    {
        // The list starts empty, so a freshly built office can take ships before any Load.
        availableShipList = new List<ShipData>();
    }

    public ShippingOfficeTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType,
        _buildingLevel, _islandId, 25)
    {
        availableShipList = new List<ShipData>();
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        var shipCount = reader.ReadInt32();
        availableShipList = new List<ShipData>();

        for (var i = 0; i < shipCount; ++i)
        {
            availableShipList.Add(new ShipData(reader, saveVer));
        }
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(availableShipList.Count);
        for (var i = 0; i < availableShipList.Count; ++i)
        {
            availableShipList[i].Save(writer);
        }
    }

    /// <summary>
    /// Counts the ships for which HasRoute is false.
    /// </summary>
    public int GetUnusedShips()
    {
        var result = 0;

        foreach (var ship in availableShipList)
        {
            if (!ship.HasRoute())
            {
                result++;
            }
        }

        return result;
    }
}
