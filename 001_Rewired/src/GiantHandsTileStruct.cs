/*
 * Keeps a day countdown for a giant hands tile. Each NewDay lowers daysLeft by one until it
 * reaches 0, and a new tile starts at 0. The value is saved as an Int16 after the base tile data.
 */
using UnityEngine;

public class GiantHandsTileStruct : IslandTileStruct {
    public new const string buildingType = GIANT_HAND_IDENTIFICATOR;
    /// <summary>
    /// Number of days left before the tile is ready again.
    /// </summary>
    public short daysLeft;

    public const int RELOAD_TIME = 5;
    public override void NewDay (int dayNum) {
        if (daysLeft > 0) {
            daysLeft--;
        }
    }

    public GiantHandsTileStruct () : base() {

    }

    public GiantHandsTileStruct (string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 0) {
        daysLeft = 0;
    }

    public override void Load (System.IO.BinaryReader reader, int saveVer) {
        base.Load(reader, saveVer);
        daysLeft = reader.ReadInt16();
    }

    public override void Save (System.IO.BinaryWriter writer) {
        base.Save(writer);
        writer.Write(daysLeft);
    }
}
