/*
 * Wheat farm that produces (level + 1) × 4 wheat a day, scaled by getWaterBonus and rounded. For
 * example, level 1 with a bonus of 1.5 yields 12.
 */
using UnityEngine;

public class WheatFarmTileStruct : ProductionTileStruct
{
	public new const string buildingType = WHEAT_FARM_IDENTIFICATOR;
	public const string RES_PRODUCED = "res_wheat";
	public WheatFarmTileStruct() : base()
	{
	}

	public WheatFarmTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 5)
	{
	}

	public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
	{
		return new ResourceCostHint.ResourceCostRecord[] { new ResourceCostHint.ResourceCostRecord(
				peopleAssigned < peopleToOperate ? 0 : Mathf.RoundToInt(((buildingLevel + 1) * 4) * getWaterBonus()),
				ResourceCostHint.ResourceCostRecord.resType.item,
				RES_PRODUCED
			)
		};
	}
	public override void NewDay(int dayNum)
	{
		if (canOperate())
		{
			ProduceResource(RES_PRODUCED, Mathf.RoundToInt(((buildingLevel + 1) * 4) * getWaterBonus()), getProductionLimit(RES_PRODUCED), true);
		}
	}
}
