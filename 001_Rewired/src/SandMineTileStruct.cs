/*
 * Sand mine that adds a fixed daily amount of sand through ProduceResource, capped by
 * getProductionLimit. A Mine Supervisor skill roll can add one more unit. getGoodsProduced reports
 * the same base formula for display, without the chance bonus.
 */
using UnityEngine;

[Save_SI(StructureStoruageClass = "BuildingCollection", StructureStorageArray = "mapTileSet",
    MakeReadonly = true)]
public class SandMineTileStruct : ProductionTileStruct
{
    public new const string buildingType = SAND_MINE_IDENTIFICATOR;
    public const string RES_PRODUCED = "res_sand";

    public SandMineTileStruct()
    {
    }

    public SandMineTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType,
        _buildingLevel, _islandId, 2)
    {
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
    {
        return new[]
        {
            new ResourceCostHint.ResourceCostRecord(
                peopleAssigned < peopleToOperate ? 0 : (buildingLevel + 1) * 3,
                ResourceCostHint.ResourceCostRecord.resType.item, RES_PRODUCED)
        };
    }

    public override void NewDay(int dayNum)
    {
        if (canOperate())
        {
            var extra = 0;
            // A Mine Supervisor skill above level zero grants one extra unit when a uniform roll
            // falls below its percentage, so level 2 yields 9 + 1 = 10 on success.
            if (Profile.getInstance().activeSession.captain.gameSkills.availableSkills[
                    GameSkills.MINE_SUPERVISOR_SKILL_ID].level > 0 && Random.Range(0f, 1f) <
                Profile.getInstance().activeSession.captain.gameSkills.availableSkills[
                    GameSkills.MINE_SUPERVISOR_SKILL_ID].getPercentageBasedOnLevelEffects())
            {
                extra = 1;
            }

            ProduceResource(RES_PRODUCED, (buildingLevel + 1) * 3 + extra, getProductionLimit(RES_PRODUCED));
        }
    }
}
