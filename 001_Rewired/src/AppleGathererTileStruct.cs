/*
 * Produces apples every day on a two-worker tile, scaled by building level and a water bonus, with
 * a chance from the captain's farmer skill to double the day's yield.
 */
using UnityEngine;

/// <summary>
/// Apple gatherer, but with the new class just in case.
/// </summary>
public class AppleGathererTileStruct : ProductionTileStruct {
    public new const string buildingType = APPLE_GATHERER_IDENTIFICATOR;
    public AppleGathererTileStruct() : base() {
    }

    public AppleGathererTileStruct (string _buildingType, int _buildingLevel, int _islandId) : 
        base(_buildingType, _buildingLevel, _islandId, 2) {
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced() {
        // The preview uses the base rate only, so level 0 with a water bonus of 1 shows round(1 *
        // 2 * 1) = 2. The farmer-skill doubling is not included.
        return new ResourceCostHint.ResourceCostRecord[]{
            new ResourceCostHint.ResourceCostRecord(peopleAssigned < peopleToOperate? 0 : 
				Mathf.RoundToInt((buildingLevel+1) * 2 * getWaterBonus()), 
                ResourceCostHint.ResourceCostRecord.resType.item, "res_apple")
        };
    }

    public override void NewDay(int dayNum) {
        if (peopleAssigned >= peopleToOperate) {
            int chanceToProduceApple = 0;
            float appleBonus = 2f;

            if (Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.FARMER_SKILL_ID].level > 0) {
                chanceToProduceApple = (int)(100f * Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.FARMER_SKILL_ID].getPercentageBasedOnLevelEffects());
            }

            // Range(1, 101) rolls 1 to 100, so a skill percentage of 0.3 gives a chance of 30, and
            // rolls 1 to 29 double the base 2 to 4.
            if (UnityEngine.Random.Range(1, 101) < chanceToProduceApple) {
                // Double the amount made.
                appleBonus *= 2f;
            }
			appleBonus *= getWaterBonus();

			// Level 1 with a doubled bonus and a water bonus of 1.5 makes round(2 * 4 * 1.5) = 12
			// apples. The count is passed along with the limit from getProductionLimit, which is
			// -1 when no limit was set for res_apple.
			ProduceResource("res_apple", Mathf.RoundToInt((buildingLevel+1) * appleBonus), getProductionLimit("res_apple"), true);
        }
    }
}
