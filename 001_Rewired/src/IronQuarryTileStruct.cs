/*
 * Produces res_iron daily on a three-worker tile: buildingLevel+1 units, plus one when a roll
 * passes the captain's mine supervisor skill percentage. The hint preview shows only the base
 * amount, and only when enough people are assigned.
 */
using UnityEngine;

public class IronQuarryTileStruct : ProductionTileStruct {
	public new const string buildingType = IRON_QUARRY_IDENTIFICATOR;
	public const string RES_PRODUCED = "res_iron";

    public IronQuarryTileStruct() : base() {

    }

    public IronQuarryTileStruct (string _buildingType, int _buildingLevel, int _islandId) : 
    	base(_buildingType, _buildingLevel, _islandId, 3) {
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced() {
        return new ResourceCostHint.ResourceCostRecord[]{
            new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate? 0 : buildingLevel+1,
                ResourceCostHint.ResourceCostRecord.resType.item, RES_PRODUCED)
        };
    }

    public override void NewDay(int dayNum) {
        if (canOperate()) {
            int bonus = 0;
            if (Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.MINE_SUPERVISOR_SKILL_ID].level > 0) {
                if (UnityEngine.Random.Range(0.00f, 1.00f) < Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.MINE_SUPERVISOR_SKILL_ID].getPercentageBasedOnLevelEffects()) {
                    bonus = 1;
                }
            }
            // At level 0 this is 1 unit, or 2 with the bonus, bounded by any limit set for
            // RES_PRODUCED.
            ProduceResource(RES_PRODUCED, buildingLevel + 1 + bonus, getProductionLimit(RES_PRODUCED), true);
        }
    }
}
