/*
 * Trade guild with one flag for whether a mailbox is installed. Only biome 0 guilds start with a
 * mailbox, and InstallMailbox can set it later. The flag is saved after the base data; saves
 * before version 15 derive it from biome instead.
 */
using System.IO;

[Save_SI(StructureStoruageClass = "BuildingCollection", StructureStorageArray = "mapTileSet", MakeReadonly = true)]
public class TradeGuildTileStruct : IslandTileStruct
{
    public new const string buildingType = GUILD_IDENTIFICATOR;
    public bool hasMailbox;

    public TradeGuildTileStruct()
    {
    }

    public TradeGuildTileStruct(string _buildingType, int _buildingLevel, int _islandId, int _biome) : base(
        _buildingType, _buildingLevel, _islandId, 0)
    {
        biome = _biome;
        if (biome == 0)
        {
            hasMailbox = true;
        }
        else
        {
            hasMailbox = false;
        }
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        if (saveVer >= 15)
        {
            hasMailbox = reader.ReadBoolean();
        }
        else
        {
            // Uses biome as restored by base.Load, which gives the same result the constructor
            // would.
            hasMailbox = biome == 0;
        }
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(hasMailbox);
    }

    public void InstallMailbox()
    {
        hasMailbox = true;
    }
}
