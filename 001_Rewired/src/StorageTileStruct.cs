/*
 * Island storage building wrapping the ResourceContainer that production buildings craft into. The
 * container is saved after the base data and rebuilt from the stream on Load.
 */
using System.IO;

[Save_SI(StructureStoruageClass = "BuildingCollection", StructureStorageArray = "mapTileSet", MakeReadonly = true)]
public class StorageTileStruct : IslandTileStruct
{
    public new const string buildingType = STORAGE_IDENTIFICATOR;
    [Save_SI(Ignore = true)] public ResourceContainer inventory;

    public StorageTileStruct()
    {
    }

    public StorageTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType,
        _buildingLevel, _islandId, 0)
    {
        // New storage starts with a container of size 4.
        inventory = new ResourceContainer(4);
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        inventory = new ResourceContainer(reader, saveVer);
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        inventory.Save(writer);
    }

    public override void Upgrade()
    {
        base.Upgrade();
        // Reads buildingLevel as base.Upgrade leaves it; at level 2 this passes 4 + 4 = 8.
        inventory.Expand(4 + (buildingLevel * 2));
    }
}
