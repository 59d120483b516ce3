/*
 * Runs the spice isle in one of two modes. When canScout holds, the constructor rolls a one-off
 * container of spices, and the menu offers to gather that container through
 * StartExplorationGathering. Otherwise the harvesting entry appears once craftingValidityPassed
 * accepts the SCYTHES requirement. StartDigging then spends scythe durability before asking the
 * map scene to gather spices.
 */
using TMPro;
using UnityEngine;

public class SpiceFieldProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public static GameObject spiceFieldDescriptorPrefab;
    private ResourceContainer scoutedItemContainer;
    private const ShipData.SHIP_ADDON necessaryModule = ShipData.SHIP_ADDON.SCYTHES;
    /// <summary>
    /// Fraction of scythe durability taken per harvest, before the tool durability skill reduction.
    /// </summary>
    private const float DURABILITY_TAKEN = 0.17f;

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList rval = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate("ixnenex_spice_isle"), tile);
        if (canScout())
        {
            if (scoutingValidityPassed(rval, scoutedItemContainer))
            {
                rval.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("scout_gather_resources"), () => { StartExplorationGathering(scoutedItemContainer); return; }, null, false, false));
            }
        }
        else
        {
            if (craftingValidityPassed(rval, "res_spices", ShipData.SHIP_ADDON.SCYTHES))
            {
                rval.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_harvesting_spices"), StartDigging, null, false, false));
            }
        }
        return rval;
    }

    public GameObject getDescriptor()
    {
        //create the description box
        GameObject rval = IxnenexPoolManager.Create(spiceFieldDescriptorPrefab, Vector3.zero, Quaternion.identity);

        //add the district name
        rval.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("ixnenex_spice_isle");

        return rval;
    }

    public void StartDigging()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(() =>
        {
            if (!Profile.getInstance().activeSession.dailyActionTaken)
            {
                // The cost shrinks by the skill percentage: with 0.2 it is 0.17 * 0.8 = 0.136. If
                // the daily action was already taken, or the durability call does not report the
                // scythes found, the menu just closes without gathering.
                ShipData.ModuleUseResponse takeCopperPickaxeDurability = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.SCYTHES, DURABILITY_TAKEN * (1F - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));
                if (takeCopperPickaxeDurability.modulefound)
                {
                    LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_spices", 2, 2, 3, takeCopperPickaxeDurability);
                    return;
                }
            }
        });
    }
    /// <summary>
    /// Random.Range with ints excludes the upper bound, so the base roll is 2 to 5, and the
    /// gatherer skill level is added on top: level 1 gives 3 to 6 spices. A new container replaces
    /// any earlier one.
    /// </summary>
    public void GenerateScoutedItems()
    {
        scoutedItemContainer = new ResourceContainer(1);
        scoutedItemContainer.Add("res_spices", UnityEngine.Random.Range(2, 6) + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GATHERER_SKILL_ID].level, ResourceLoader.GetMaxStackSize("res_spices"));
    }
    public SpiceFieldProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        // Scouted items are rolled once per processor, so the offered amount stays the same for
        // this instance.
        if (canScout())
        {
            GenerateScoutedItems();
        }
        //load the description prefab for future use
        if (spiceFieldDescriptorPrefab == null)
        {
            spiceFieldDescriptorPrefab = (GameObject)Resources.Load("buildinginfo/spiceField", typeof(GameObject));
        }
    }
}
