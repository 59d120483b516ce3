/*
 * Runs an oven that crafts bricks and bread each day, with a separate on/off switch for each
 * product. The two switches are saved after the base building data and read back in the same
 * order. getGoodsProduced gives a per-day estimate for display. NewDay does the actual crafting
 * into the island's first storage tile, and there a Baker skill roll can add extra bread.
 */
using System.IO;
using UnityEngine;

[Save_SI(StructureStoruageClass = "BuildingCollection", StructureStorageArray = "mapTileSet",
    MakeReadonly = true)]
public class OvenTileStruct : ProductionTileStruct
{
    public new const string buildingType = OVEN_IDENTIFICATOR;
    /// <summary>
    /// Brick switch, left out of the attribute-driven save but written and read by hand in Save and
    /// Load.
    /// </summary>
    [Save_SI(Ignore = true)] public bool brickProductionOn = true;

    [Save_SI(Ignore = true)] public bool breadProductionOn = true;

    public OvenTileStruct()
    {
    }

    public OvenTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType,
        _buildingLevel, _islandId, 2)
    {
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        // Reads must follow the order Save writes: base data, then the brick switch, then the
        // bread switch.
        brickProductionOn = reader.ReadBoolean();
        breadProductionOn = reader.ReadBoolean();
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(brickProductionOn);
        writer.Write(breadProductionOn);
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        // Each product reports zero when fewer than peopleToOperate are assigned or its switch is
        // off. Otherwise it reports the recipe output times buildingLevel + 1, so level 2 gives
        // three times the recipe output. The Baker bonus is not included.
        return new[]
        {
            new ResourceCostHint.ResourceCostRecord(
                peopleAssigned >= peopleToOperate && brickProductionOn
                    ? GetRecipeOutput("res_brick", "") * (buildingLevel + 1)
                    : 0, ResourceCostHint.ResourceCostRecord.resType.item, "res_brick"),
            new ResourceCostHint.ResourceCostRecord(
                peopleAssigned >= peopleToOperate && breadProductionOn
                    ? GetRecipeOutput("res_bread", "") * (buildingLevel + 1)
                    : 0, ResourceCostHint.ResourceCostRecord.resType.item, "res_bread")
        };
    }

    public override void NewDay(int dayNum)
    {
        if (canOperate())
        {
            var mapIsland = Profile.getInstance().activeSession.currentMap.islands[islandId];

            // Crafting needs the island's storage, so on an island with no storage tile the day
            // passes with nothing made.
            var storageOfIsland = mapIsland.GetFirstTileWithType(STORAGE_IDENTIFICATOR) as StorageTileStruct;

            if (storageOfIsland != null)
            {
                if (brickProductionOn)
                {
                    CraftResource("res_brick", buildingLevel + 1, storageOfIsland.inventory);
                }

                if (breadProductionOn)
                {
                    var extra = 0;
                    // The roll only happens once the Baker skill has a level above zero; a uniform
                    // value below the skill's percentage succeeds.
                    if (Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.BAKER_SKILL_ID]
                        .level > 0 && Random.Range(0f, 1f) < Profile.getInstance().activeSession.captain.gameSkills
                            .availableSkills[GameSkills.BAKER_SKILL_ID].getPercentageBasedOnLevelEffects())
                    {
                        // Bonus bread scales with level: at level 1 the extra is (1 + 1) * 2 = 4.
                        extra = (buildingLevel + 1) * 2;
                    }

                    CraftResource("res_bread", buildingLevel + 1, storageOfIsland.inventory, extra);
                }
            }
        }
    }
}
