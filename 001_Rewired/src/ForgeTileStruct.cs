/*
 * Runs a two-worker forge that crafts iron ingots and glass each day from the island's first
 * storage tile, each product behind its own toggle. Rolls against the captain's blacksmithy and
 * glassmaker skills can add extra output per craft: buildingLevel+1 for ingots and 1 for glass.
 * getGoodsProduced shows the hint preview without those skill bonuses. The toggles are saved ingot
 * first, then glass, and Load reads them in that order.
 */
using UnityEngine;


/// <summary>
/// Forge, but with the new class just in case.
/// </summary>
public class ForgeTileStruct : ProductionTileStruct {
    public new const string buildingType = FORGE_IDENTIFICATOR;
    public bool glassProductionOn = true;
    public bool ingotProductionOn = true;

    public ForgeTileStruct() : base() {

    }

    public ForgeTileStruct (string _buildingType, int _buildingLevel, int _islandId) : 
        base(_buildingType, _buildingLevel, _islandId, 2) {
    }

    public override void Load (System.IO.BinaryReader reader, int saveVer) {
        base.Load(reader, saveVer);
        ingotProductionOn = reader.ReadBoolean();
        glassProductionOn = reader.ReadBoolean();
    }

    public override void Save (System.IO.BinaryWriter writer) {
        base.Save(writer);
        writer.Write(ingotProductionOn);
        writer.Write(glassProductionOn);
    }

    public override ResourceCostHint.ResourceCostRecord[] getGoodsProduced() {
        return new ResourceCostHint.ResourceCostRecord[]{
            new ResourceCostHint.ResourceCostRecord(ingotProductionOn && peopleAssigned >= peopleToOperate ? GetRecipeOutput("res_iron_ingot", "") * (buildingLevel+1) : 0, 
                ResourceCostHint.ResourceCostRecord.resType.item, "res_iron_ingot"),
            new ResourceCostHint.ResourceCostRecord(glassProductionOn && peopleAssigned >= peopleToOperate ? GetRecipeOutput("res_glass", "") * (buildingLevel+1) : 0, 
                ResourceCostHint.ResourceCostRecord.resType.item, "res_glass")
            };
    }

    public override void NewDay(int dayNum) {
        if (canOperate()) {
            StorageTileStruct storage = Profile.getInstance().activeSession.currentMap.
                islands[islandId].GetFirstTileWithType(STORAGE_IDENTIFICATOR, false) as StorageTileStruct;

            // Without a storage tile on the island there is no source or destination for
            // materials, so nothing is crafted.
            if (storage != null) {
                if (ingotProductionOn) {
                    // The roll is a float from 0 to 1, so with a skill percentage of 0.25 about a
                    // quarter of days pass it. At level 2 the bonus is then 3.
                    int bonus = 0;
                    if (Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.BLACKSMITHY_SKILL_ID].level > 0) {
                        if (UnityEngine.Random.Range(0.00f, 1.00f) < Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.BLACKSMITHY_SKILL_ID].getPercentageBasedOnLevelEffects()) {
                            bonus = buildingLevel + 1;
                        }
                    }
                    // The bonus is passed as CraftResource's extraAmount, which it hands on to
                    // ItemCraft.CraftItem.
                    CraftResource("res_iron_ingot", buildingLevel+1, storage.inventory, bonus);
                }
                if (glassProductionOn) {
                    // Unlike the ingot bonus, the glass bonus stays at 1 whatever the building
                    // level.
                    int bonus = 0;
                    if (Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GLASSMAKER_SKILL_ID].level > 0) {
                        if (UnityEngine.Random.Range(0.00f, 1.00f) < Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GLASSMAKER_SKILL_ID].getPercentageBasedOnLevelEffects()) {
                            bonus = 1;
                        }
                    }
                    CraftResource("res_glass", buildingLevel+1, storage.inventory, bonus);
                }
            }
        }
    }
}
