/*
 * Stone quarry that adds one unit per level step on each operating day through ProduceResource,
 * capped by getProductionLimit. A Mine Supervisor roll can add one extra unit. getGoodsProduced
 * shows the base amount without the bonus.
 */
using UnityEngine;

[Save_SI(StructureStoruageClass = "BuildingCollection", StructureStorageArray = "mapTileSet",
    MakeReadonly = true)]
public class StoneQuarryTileStruct : ProductionTileStruct
{
    public new const string buildingType = STONE_QUARRY_IDENTIFICATOR;
    public const string RES_PRODUCED = "res_stone";

    public StoneQuarryTileStruct()
    {
    }

    public StoneQuarryTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType,
        _buildingLevel, _islandId, 2)
    {
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        return new[]
        {
            new ResourceCostHint.ResourceCostRecord(
                peopleAssigned < peopleToOperate ? 0 : buildingLevel + 1,
                ResourceCostHint.ResourceCostRecord.resType.item, RES_PRODUCED)
        };
    }

    public override void NewDay(int dayNum)
    {
        if (canOperate())
        {
            var extra = 0;
            // Succeeds only when the skill has a level above zero and a uniform roll falls below
            // its percentage; at level 1 that gives 2 + 1 = 3 stone.
            if (Profile.getInstance().activeSession.captain.gameSkills.availableSkills[
                    GameSkills.MINE_SUPERVISOR_SKILL_ID].level > 0 && Random.Range(0f, 1f) <
                Profile.getInstance().activeSession.captain.gameSkills.availableSkills[
                    GameSkills.MINE_SUPERVISOR_SKILL_ID].getPercentageBasedOnLevelEffects())
            {
                extra = 1;
            }

            ProduceResource(RES_PRODUCED, (buildingLevel + 1) + extra, getProductionLimit(RES_PRODUCED));
        }
    }
}
