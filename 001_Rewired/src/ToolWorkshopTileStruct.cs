/*
 * Tool workshop that crafts bottles and gears into the island's first storage tile each day, each
 * product behind its own switch. The switches are saved by hand after the base data, bottle first,
 * then gear. getGoodsProduced estimates both outputs for display. NewDay does the crafting and
 * adds a Glassmaker skill roll for one extra bottle.
 */
using System.IO;
using UnityEngine;

[Save_SI(StructureStoruageClass = "BuildingCollection", StructureStorageArray = "mapTileSet",
    MakeReadonly = true)]
public class ToolWorkshopTileStruct : ProductionTileStruct
{
    public new const string buildingType = TOOL_WORKSHOP_IDENTIFICATOR;
    /// <summary>
    /// Not covered by the attribute-driven save; Save and Load write and read both switches
    /// explicitly.
    /// </summary>
    [Save_SI(Ignore = true)] public bool bottleProductionOn = true;

    [Save_SI(Ignore = true)] public bool gearProductionOn = true;

    public ToolWorkshopTileStruct()
    {
    }

    public ToolWorkshopTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType,
        _buildingLevel, _islandId, 3)
    {
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        // Order must match Save: the bottle switch first, then the gear switch.
        bottleProductionOn = reader.ReadBoolean();
        gearProductionOn = reader.ReadBoolean();
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(bottleProductionOn);
        writer.Write(gearProductionOn);
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        // Each entry is the recipe output times buildingLevel + 1 when staffed and switched on,
        // otherwise 0. The Glassmaker bonus is left out.
        return new[]
        {
            new ResourceCostHint.ResourceCostRecord(
                peopleAssigned >= peopleToOperate && bottleProductionOn
                    ? GetRecipeOutput("res_bottle", "") * (buildingLevel + 1)
                    : 0, ResourceCostHint.ResourceCostRecord.resType.item, "res_bottle"),
            new ResourceCostHint.ResourceCostRecord(
                peopleAssigned >= peopleToOperate && gearProductionOn
                    ? GetRecipeOutput("res_gear", "") * (buildingLevel + 1)
                    : 0, ResourceCostHint.ResourceCostRecord.resType.item, "res_gear")
        };
    }

    public override void NewDay(int dayNum)
    {
        if (canOperate())
        {
            var mapIsland = Profile.getInstance().activeSession.currentMap.islands[islandId];

            // Without a storage tile on the island, neither product is crafted that day.
            var storageOfIsland = mapIsland.GetFirstTileWithType(STORAGE_IDENTIFICATOR) as StorageTileStruct;

            if (storageOfIsland != null)
            {
                if (bottleProductionOn)
                {
                    var extra = 0;
                    // The extra bottle needs the skill above level zero and a uniform roll below
                    // its percentage. Gears get no such bonus.
                    if (Profile.getInstance().activeSession.captain.gameSkills.availableSkills[
                            GameSkills.GLASSMAKER_SKILL_ID].level > 0 &&
                        Random.Range(0f, 1f) < Profile.getInstance().activeSession.captain.gameSkills.availableSkills[
                            GameSkills.GLASSMAKER_SKILL_ID].getPercentageBasedOnLevelEffects())
                    {
                        extra = 1;
                    }

                    CraftResource("res_bottle", buildingLevel + 1, storageOfIsland.inventory, extra);
                }

                if (gearProductionOn)
                {
                    CraftResource("res_gear", buildingLevel + 1, storageOfIsland.inventory);
                }
            }
        }
    }
}
