/*
 * Tea gatherer that adds 3 per level step, times getWaterBonus and rounded, on each operating day
 * through ProduceResource, capped by getProductionLimit. getGoodsProduced reports the same amount.
 */
using UnityEngine;

[Save_SI(StructureStoruageClass = "BuildingCollection", StructureStorageArray = "mapTileSet",
    MakeReadonly = true)]
public class TeaGathererTileStruct : ProductionTileStruct
{
    public new const string buildingType = TEA_GATHERER_IDENTIFICATOR;
    public const string RES_PRODUCED = "res_tea";

    public TeaGathererTileStruct()
    {
    }

    public TeaGathererTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType,
        _buildingLevel, _islandId, 4)
    {
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        return new[]
        {
            new ResourceCostHint.ResourceCostRecord(
                peopleAssigned < peopleToOperate
                    ? 0
                    : Mathf.RoundToInt(3 * (buildingLevel + 1) * getWaterBonus()),
                ResourceCostHint.ResourceCostRecord.resType.item, RES_PRODUCED)
        };
    }

    public override void NewDay(int dayNum)
    {
        if (canOperate())
        {
            ProduceResource(RES_PRODUCED, Mathf.RoundToInt(3 * (buildingLevel + 1) * getWaterBonus()),
                getProductionLimit(RES_PRODUCED));
        }
    }
}
