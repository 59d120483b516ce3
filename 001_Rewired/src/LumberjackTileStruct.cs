/*
 * Produces res_wood on a two-worker tile whenever canOperate passes, at buildingLevel+1 units a
 * day, bounded by any production limit set for that resource. The hint preview returns the same
 * amount, or 0 when fewer than peopleToOperate people are assigned.
 */
using UnityEngine;

/// <summary>
/// Lumberjack, but with the new class just in case.
/// </summary>
public class LumberjackTileStruct : ProductionTileStruct {
    public new const string buildingType = LUMBERJACK_IDENTIFICATOR;
    public const string RES_PRODUCED = "res_wood";

    public LumberjackTileStruct() : base() {

    }

    public LumberjackTileStruct (string _buildingType, int _buildingLevel, int _islandId) : 
        base(_buildingType, _buildingLevel, _islandId, 2) {
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced() {
        return new ResourceCostHint.ResourceCostRecord[]{
            new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate? 0 : buildingLevel+1,
                ResourceCostHint.ResourceCostRecord.resType.item, RES_PRODUCED)
        };
    }

    public override void NewDay(int dayNum) {
        if (canOperate()) {
            ProduceResource(RES_PRODUCED, buildingLevel+1, getProductionLimit(RES_PRODUCED), true);
        }
    }
}
