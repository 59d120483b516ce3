/*
 * Tea field building of an island. The constructor rolls the scouted tea once per processor and
 * loads the descriptor prefab on first use. getBuildingOptions then offers either gathering that
 * scouted tea or harvesting with scythes. Harvesting waits for the interaction menu to close
 * before it spends scythe durability and starts gathering.
 */
using TMPro;
using UnityEngine;

public class TeaFieldProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    /// <summary>
    /// Loaded by the first constructor that finds it null, then shared by every tea field.
    /// </summary>
    public static GameObject teaFieldDescriptorPrefab;
    /// <summary>
    /// Stays null when canScout() was false at construction; only the scouting branch reads it.
    /// </summary>
    private ResourceContainer scoutedItemContainer;
    /// <summary>
    /// A harvest costs this much scythe durability, reduced by the tool durability skill.
    /// </summary>
    private const float DURABILITY_TAKEN = 0.17f;

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList rval = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate("ixnenex_tea_isle"), tile);
        // Scoutable tiles offer the pre-rolled scouted goods instead of harvesting.
        if (canScout())
        {
            // The option is added only when the validity check passes for the scouted container.
            if (scoutingValidityPassed(rval, scoutedItemContainer))
            {
                rval.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("scout_gather_resources"), () => { StartExplorationGathering(scoutedItemContainer); }, null, false, false));
            }
        }
        else if (craftingValidityPassed(rval, "res_tea", ShipData.SHIP_ADDON.SCYTHES))
        {
            rval.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_harvesting"), StartHarvesting, null, false, false));
        }
        return rval;
    }

    public GameObject getDescriptor()
    {
        GameObject rval = IxnenexPoolManager.Create(teaFieldDescriptorPrefab, Vector3.zero, Quaternion.identity);
        rval.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("ixnenex_tea_isle");
        return rval;
    }

    public void StartHarvesting()
    {
        // Runs after the menu has closed, so the gathering starts with no interaction menu open.
        BuildingInteractionMenu.activeMenu.CloseMenu(() =>
        {
            // Nothing happens once the day's action is taken, and nothing happens without scythes.
            if (!Profile.getInstance().activeSession.dailyActionTaken)
            {
                // Example: a skill percentage of 0.4 gives 0.17 × (1 − 0.4) = 0.102 durability
                // taken.
                ShipData.ModuleUseResponse response = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.SCYTHES, DURABILITY_TAKEN * (1F - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));
                // The response goes on to GatherResources along with the tile id.
                if (response.modulefound)
                {
                    LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_tea", 2, 2, 3, response);
                }
            }
        });
    }

    public TeaFieldProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        // The scouted goods are rolled once per processor, so reopening the menu does not reroll
        // them: 2 to 5 tea plus the gatherer level.
        if (canScout())
        {
            scoutedItemContainer = new ResourceContainer(1);
            // Random.Range excludes its int maximum. With gatherer level 3, the container gets 5
            // to 8 tea.
            scoutedItemContainer.Add("res_tea", UnityEngine.Random.Range(2, 6) + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GATHERER_SKILL_ID].level, ResourceLoader.GetMaxStackSize("res_tea"));
        }
        if (teaFieldDescriptorPrefab == null)
        {
            teaFieldDescriptorPrefab = (GameObject)Resources.Load("buildinginfo/teaField", typeof(GameObject));
        }
    }
}
