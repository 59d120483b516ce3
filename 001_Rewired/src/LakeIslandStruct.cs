/// <summary>
/// Lake island tile. Lakes are generated as plain IslandTileStruct tiles, so this type only names
/// their building type.
/// </summary>
public class LakeIslandStruct : IslandTileStruct
{
    public new const string buildingType = LAKE_FISH_IDENTIFICATOR;
}
