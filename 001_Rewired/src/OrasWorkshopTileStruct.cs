/*
 * Keeps one flag for a workshop tile, false for a newly built tile and saved and loaded as a
 * Boolean right after the base tile data. The default constructor leaves it false until Load sets
 * it.
 */
using UnityEngine;
using System.IO;

public class OrasWorkshopTileStruct : IslandTileStruct {
	public new const string buildingType = ORA_WORKSHOP_IDENTIFICATOR;
	public bool isBuilt;

    public OrasWorkshopTileStruct() : base() {

    }

    public OrasWorkshopTileStruct (string _buildingType, int _buildingLevel, int _islandId) 
		: base(_buildingType, _buildingLevel, _islandId, 0) {
		isBuilt = false;
    }

    public override void Load (BinaryReader reader, int saveVer) {
        base.Load(reader, saveVer);
        isBuilt = reader.ReadBoolean();
    }

    public override void Save (BinaryWriter writer) {
        base.Save(writer);
		writer.Write(isBuilt);
    }
}
