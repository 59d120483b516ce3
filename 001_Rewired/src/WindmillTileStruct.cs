/*
 * Windmill that turns storage goods into flour and dyes, each switched by its own flag. Each day,
 * if it can operate and at least one output is on, it crafts level + 1 of each enabled recipe from
 * the inventory of the island's storage building. Without a storage building nothing is made.
 */
using System.IO;
using UnityEngine;

public class WindmillTileStruct : ProductionTileStruct
{
	public new const string buildingType = WINDMILL_IDENTIFICATOR;
	public bool flourProductionTurnedOn = true;
	public bool dyeProductionTurnedOn = true;

	public WindmillTileStruct() : base()
	{
	}

	public WindmillTileStruct(string _buildingType, int _buildingLevel, int _islandId) : base(_buildingType, _buildingLevel, _islandId, 3)
	{
	}

	public override void Load(BinaryReader reader, int saveVer)
	{
		base.Load(reader, saveVer);
		flourProductionTurnedOn = reader.ReadBoolean();

		// Saves older than version 10 lack the dye flag, so dye production loads as on.
		if(saveVer < 10)
        {
			dyeProductionTurnedOn = true;
        }
        else
        {
			dyeProductionTurnedOn = reader.ReadBoolean();
		}
		
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(flourProductionTurnedOn);
		writer.Write(dyeProductionTurnedOn);
	}

	public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced()
	{
		return new ResourceCostHint.ResourceCostRecord[]
		{
			new ResourceCostHint.ResourceCostRecord(
				(peopleAssigned >= peopleToOperate && flourProductionTurnedOn) ? IslandTileStruct.GetRecipeOutput("res_flour") * (buildingLevel + 1) : 0,
				ResourceCostHint.ResourceCostRecord.resType.item,
				"res_flour"),
			new ResourceCostHint.ResourceCostRecord(
				(peopleAssigned >= peopleToOperate && dyeProductionTurnedOn) ? IslandTileStruct.GetRecipeOutput("res_dyes") * (buildingLevel + 1) : 0,
				ResourceCostHint.ResourceCostRecord.resType.item,
				"res_dyes")
		};        
	}

	public override void NewDay(int dayNum)
	{
		if (canOperate())
		{
			if (!flourProductionTurnedOn && !dyeProductionTurnedOn) return;

			StorageTileStruct storage = Profile.getInstance().activeSession.currentMap.islands[islandId].GetFirstTileWithType(STORAGE_IDENTIFICATOR, false) as StorageTileStruct;
			if (storage != null)
			{
				if(flourProductionTurnedOn)
					CraftResource("res_flour", buildingLevel + 1, storage.inventory);

				if(dyeProductionTurnedOn)
					CraftResource("res_dyes", buildingLevel + 1, storage.inventory);
			}
		}
	}
}
