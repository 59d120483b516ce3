/*
 * Spice gatherer whose daily output is added through ProduceResource and capped by
 * getProductionLimit. The output is 2 per level step, scaled by getWaterBonus and rounded.
 * getGoodsProduced reports the same figure for display.
 */
using UnityEngine;

[Save_SI(StructureStoruageClass = "BuildingCollection", StructureStorageArray = "mapTileSet",
    MakeReadonly = true)]
public class SpiceGathererTileStruct : ProductionTileStruct
{
    public new const string buildingType = SPICE_GATHERER_IDENTIFICATOR;
    public const string RES_PRODUCED = "res_spices";

    public SpiceGathererTileStruct()
    {
    }

    public SpiceGathererTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType,
        _buildingLevel, _islandId, 6)
    {
    }


    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        return new[]
        {
            new ResourceCostHint.ResourceCostRecord(
                peopleAssigned < peopleToOperate
                    ? 0
                    : Mathf.RoundToInt(2 * (buildingLevel + 1) * getWaterBonus()),
                ResourceCostHint.ResourceCostRecord.resType.item, RES_PRODUCED)
        };
    }

    public override void NewDay(int dayNum)
    {
        if (canOperate())
        {
            ProduceResource(RES_PRODUCED, Mathf.RoundToInt(2 * (buildingLevel + 1) * getWaterBonus()),
                getProductionLimit(RES_PRODUCED));
        }
    }
}
