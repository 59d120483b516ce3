/*
 * Runs a one-worker alchemist building that crafts medicine and apple juice each day, taking
 * materials from the island's storage and putting the results back into it, and reports the
 * expected daily output for hints. NewDay finds the first storage tile on the tile's island and
 * calls CraftResource once for each enabled product, with buildingLevel+1 as the craft count. If
 * the island has no storage tile, nothing happens. The two production toggles are saved after the
 * base data, juice first, and Load must read them back in that same order.
 */
using UnityEngine;


/// <summary>
/// Alchemist, but with the new class just in case.
/// </summary>
public class AlchemistTileStruct : ProductionTileStruct {
    public new const string buildingType = ALCHEMIST_IDENTIFICATOR;
    public bool appleJuiceProductionOn = true;
    public bool medicineProductionOn = true;

    public AlchemistTileStruct() : base() {

    }

    public AlchemistTileStruct (string _buildingType, int _buildingLevel, int _islandId) : 
        base(_buildingType, _buildingLevel, _islandId, 1) {
    }

    public override void Load (System.IO.BinaryReader reader, int saveVer) {
        base.Load(reader, saveVer);
        appleJuiceProductionOn = reader.ReadBoolean();
        medicineProductionOn = reader.ReadBoolean();
    }

    public override void Save (System.IO.BinaryWriter writer) {
        base.Save(writer);
        writer.Write(appleJuiceProductionOn);
        writer.Write(medicineProductionOn);
    }

    /// <summary>
    /// Each entry is the recipe output times buildingLevel+1. It is 0 when that product's toggle is
    /// off or fewer than peopleToOperate people are assigned, so at level 1 a recipe yielding 1
    /// shows 2.
    /// </summary>
    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced() {
        return new ResourceCostHint.ResourceCostRecord[]{
            new ResourceCostHint.ResourceCostRecord(medicineProductionOn && peopleAssigned >= peopleToOperate ? GetRecipeOutput("res_medicine", "") * (buildingLevel+1) : 0, 
                ResourceCostHint.ResourceCostRecord.resType.item, "res_medicine"),
            new ResourceCostHint.ResourceCostRecord(appleJuiceProductionOn && peopleAssigned >= peopleToOperate ? GetRecipeOutput("res_apple_juice", "") * (buildingLevel+1) : 0, 
                ResourceCostHint.ResourceCostRecord.resType.item, "res_apple_juice")
            };
    }

    public override void NewDay(int dayNum) {
        if (canOperate()) {
            StorageTileStruct storage = Profile.getInstance().activeSession.currentMap.
                islands[islandId].GetFirstTileWithType(STORAGE_IDENTIFICATOR, false) as StorageTileStruct;
            if (storage != null) {
                if (medicineProductionOn) {
                    CraftResource("res_medicine", buildingLevel+1, storage.inventory);
                }
                if (appleJuiceProductionOn) {
                    CraftResource("res_apple_juice", buildingLevel+1, storage.inventory);
                }
            }
        }
    }
}
