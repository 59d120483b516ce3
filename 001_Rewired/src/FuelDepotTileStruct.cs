/*
 * Stores a fuel depot's price per unit of fuel as a single byte, so it ranges from 0 to 255. It is
 * set at construction and saved and loaded right after the base tile data.
 */
using UnityEngine;

public class FuelDepotTileStruct : IslandTileStruct {
    public new const string buildingType = FUEL_DEPOT_IDENTIFICATOR;
    /// <summary>
    /// How much 1 Fuel is worth in terms of money.
    /// </summary>
    public byte costPerFuel;

    public FuelDepotTileStruct() : base() {

    }

    public FuelDepotTileStruct (string _buildingType, int _buildingLevel, int _islandId, byte _costPerFuel) : base(_buildingType, _buildingLevel, _islandId, 0) {
         costPerFuel = _costPerFuel;
    }

    public override void Load (System.IO.BinaryReader reader, int saveVer) {
        base.Load(reader, saveVer);
        costPerFuel = reader.ReadByte();
    }

    public override void Save (System.IO.BinaryWriter writer) {
        base.Save(writer);
        writer.Write(costPerFuel);
    }
}
