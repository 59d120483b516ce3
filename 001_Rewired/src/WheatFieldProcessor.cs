/*
 * Offers either scouted gathering or scythe harvesting for a wheat field tile, chosen by canScout.
 * In scouting mode the constructor rolls a wheat container once, and the menu option gathers it.
 * Otherwise the harvest option, once craftingValidityPassed accepts it, spends scythe durability
 * and starts a resource gathering on the local map.
 */
using UnityEngine;

using TMPro;

using UnityEngine.UI;

public class WheatFieldProcessor: BuildingProcessor, BuildingProcessor.BuildingInteractor {

    public static GameObject wheatFieldDescriptionPrefab;

    ResourceContainer scoutedItemContainer;

    private const ShipData.SHIP_ADDON necessaryModule = ShipData.SHIP_ADDON.SCYTHES;
    /// <summary>
    /// Base durability cost per harvest, before the tool durability skill reduces it.
    /// </summary>
    private const float DURABILITY_TAKEN = 0.17f;

    public new BuildingOptionList getBuildingOptions() {
        BuildingOptionList bol = new BuildingOptionList(TranslationHandler.Translate("ixnenex_wheat_field"), tile);
        if(canScout()) {
            if(scoutingValidityPassed(bol, scoutedItemContainer)) {
                bol.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("scout_gather_resources"), delegate () {
                    StartExplorationGathering(scoutedItemContainer);
                }));
            }
        } else {
            if(craftingValidityPassed(bol, "res_wheat", necessaryModule)) {
                bol.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_harvesting"), StartDigging));
            }
        }
        return bol;
    }

    public new GameObject getDescriptor() {
        GameObject descriptor = IxnenexPoolManager.Create(WheatFieldProcessor.wheatFieldDescriptionPrefab);
        descriptor.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("ixnenex_wheat_field");
        return descriptor;
    }

    public void StartDigging() {

        BuildingInteractionMenu.activeMenu.CloseMenu(delegate () {

            // Nothing happens if the session's daily action is already taken, though the menu
            // still closes.
            if(!Profile.getInstance().activeSession.dailyActionTaken) {

                // The cost is 0.17 × (1 − skill percentage), so a percentage of 0.3 gives 0.17 ×
                // 0.7 = 0.119.
                ShipData.ModuleUseResponse response = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(necessaryModule, DURABILITY_TAKEN * (1 - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));

                if(response.modulefound) {

                    // Gathering starts only when the ship reported the scythe module as found.
                    LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_wheat", 3, 3, 4, response);

                }

            }

        });

    }

    public void GenerateScoutedItems() {
        scoutedItemContainer = new ResourceContainer(1);
        // Random.Range with ints excludes the top value, so the roll is 4 to 9, plus the gatherer
        // skill level: a roll of 6 at level 2 stores 8.
        scoutedItemContainer.Add("res_wheat", Random.Range(4, 10) + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GATHERER_SKILL_ID].level, ResourceLoader.GetMaxStackSize("res_wheat"));
    }

    public WheatFieldProcessor(IslandTileStruct relatedStruct): base(relatedStruct) {
        // The container is rolled here only once, so reopening the menu shows the same amount.
        if(canScout()) {
            GenerateScoutedItems();
        }
        if(WheatFieldProcessor.wheatFieldDescriptionPrefab == null) {
            WheatFieldProcessor.wheatFieldDescriptionPrefab = (GameObject)Resources.Load("buildinginfo/wheatField", typeof(GameObject));
        }
    }

}
