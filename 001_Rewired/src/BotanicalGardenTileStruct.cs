/*
 * Stores an upgrade progress counter for a botanical garden tile. A newly built tile starts at 0,
 * and the counter is saved and loaded as one Int32 right after the base tile data.
 */
using UnityEngine;
using System.IO;

public class BotanicalGardenTileStruct : IslandTileStruct {
    public new const string buildingType = BOTANICAL_GARDEN_IDENTIFICATOR;
    /// <summary>
    /// At 5, the tile upgrades and the progress resets to 0 again.
    /// </summary>
    public int upgradeProgress;

    public BotanicalGardenTileStruct() : base() {

    }

    public BotanicalGardenTileStruct (string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 0) {
        upgradeProgress = 0;
    }

    public override void Load (BinaryReader reader, int saveVer) {
        base.Load(reader, saveVer);
        upgradeProgress = reader.ReadInt32();
    }

    public override void Save (BinaryWriter writer) {
        base.Save(writer);
        writer.Write(upgradeProgress);
    }
}
