/*
 * Produces gems daily on a tile that needs four workers: buildingLevel+1 gems, plus one more when
 * a roll passes the captain's mine supervisor skill percentage. getGoodsProduced shows only the
 * base amount.
 */
using UnityEngine;


/// <summary>
/// Gem quarry, but with the new class just in case.
/// </summary>
public class GemQuarryTileStruct : ProductionTileStruct {
    public new const string buildingType = GEM_QUARRY_IDENTIFICATOR;
    public GemQuarryTileStruct() : base() {

    }

    public GemQuarryTileStruct (string _buildingType, int _buildingLevel, int _islandId) : 
        base(_buildingType, _buildingLevel, _islandId, 4) {
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced() {
        return new ResourceCostHint.ResourceCostRecord[]{
            new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate? 0 : buildingLevel + 1,
                ResourceCostHint.ResourceCostRecord.resType.item, "res_gem")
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
            // At level 1 this gives 2 gems, or 3 with the bonus, subject to any limit set for
            // res_gem. getProductionLimit returns -1 when no limit is set.
            ProduceResource("res_gem", buildingLevel + 1 + bonus, getProductionLimit("res_gem"), true);
        }
    }
}
