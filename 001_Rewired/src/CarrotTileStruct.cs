using UnityEngine;

public class CarrotTileStruct : IslandTileStruct {
    public new const string buildingType = CARROT_IDENTIFICATOR;
    /// <summary>
    /// Number of days left before carrots are growing again. Has no effect on level 1 and level 2 carrot patches.
    /// </summary>
    public short daysLeft;

    public const int RELOAD_TIME = 3;
    public override void NewDay (int dayNum) {
        // Decrements once per day until it reaches zero.
        if (daysLeft > 0) {
            daysLeft--;
        }
    }

    public CarrotTileStruct () : base() {

    }

    public CarrotTileStruct (string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 0) {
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
