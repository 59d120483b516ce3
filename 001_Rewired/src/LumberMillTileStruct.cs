/*
 * Runs a two-worker lumber mill that crafts res_lumber each day from materials in the island's
 * first storage tile, as long as lumberProductionTurnedOn is set. The toggle is the only state
 * saved beyond the base data. getGoodsProduced previews recipe output times buildingLevel+1, or 0
 * when the toggle is off or the tile is short of workers.
 */
using UnityEngine;

/// <summary>
/// Lumber Mill, but with the new class just in case.
/// </summary>
public class LumberMillTileStruct : ProductionTileStruct {
    public new const string buildingType = LUMBERMILL_IDENTIFICATOR;
    public bool lumberProductionTurnedOn = true;

    public LumberMillTileStruct() : base() {

    }

    public LumberMillTileStruct (string _buildingType, int _buildingLevel, int _islandId) : 
        base(_buildingType, _buildingLevel, _islandId, 2) {
    }

    public override void Load (System.IO.BinaryReader reader, int saveVer) {
        base.Load(reader, saveVer);
        lumberProductionTurnedOn = reader.ReadBoolean();
    }

    public override void Save (System.IO.BinaryWriter writer) {
        base.Save(writer);
        writer.Write(lumberProductionTurnedOn);
    }

    public override void NewDay(int dayNum) {
        if (canOperate()) {
            if (!lumberProductionTurnedOn) {
                return;
            }

            StorageTileStruct storage = Profile.getInstance().activeSession.currentMap.
                islands[islandId].GetFirstTileWithType(STORAGE_IDENTIFICATOR, false) as StorageTileStruct;
            if (storage != null) {
                // Crafting runs buildingLevel+1 times into the same inventory the materials come
                // from. With no storage tile, nothing happens.
                CraftResource("res_lumber", buildingLevel+1, storage.inventory);
            }
        }
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced() {
        return new ResourceCostHint.ResourceCostRecord[]{
            new ResourceCostHint.ResourceCostRecord(lumberProductionTurnedOn && peopleAssigned >= peopleToOperate ? GetRecipeOutput("res_lumber", "") * (buildingLevel+1) : 0,
                ResourceCostHint.ResourceCostRecord.resType.item, "res_lumber")
            };
    }
}
