/*
 * Handles the sand pit tile. On a scoutable tile, the constructor pre-rolls a one-slot container
 * of sand, and the menu offers to gather that container. Otherwise the menu offers digging,
 * provided the base crafting check for sand with shovels passes. Digging spends shovel durability
 * once per day and passes the result to the local map's resource gathering.
 */
using UnityEngine;

public class SandIslandProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public static GameObject sandIslandDescriptionPrefab;
    private ResourceContainer scoutedItemContainer;
    private const ShipData.SHIP_ADDON necessaryModule = ShipData.SHIP_ADDON.SHOVELS;
    /// <summary>
    /// Base fraction of shovel durability that one dig spends, before the tool durability skill
    /// reduces it.
    /// </summary>
    private const float DURABILITY_TAKEN = 0.17f;

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList result = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate("ixnenex_sandpit"), this.tile);
        // Scouting and digging are exclusive: a scoutable tile never shows the digging option.
        if (this.canScout())
        {
            if (this.scoutingValidityPassed(result, this.scoutedItemContainer))
            {
                result.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("scout_gather_resources"), new BuildingProcessor.BuildingOption.Callback(() =>
                {
                    this.StartExplorationGathering(this.scoutedItemContainer);
                }), null, false, false));
            }
        }
        else if (this.craftingValidityPassed(result, "res_sand", ShipData.SHIP_ADDON.SHOVELS))
        {
            result.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_digging"), new BuildingProcessor.BuildingOption.Callback(this.StartDigging), null, false, false));

        }
        return result;
    }

    public GameObject getDescriptor()
    {
        GameObject descriptor = IxnenexPoolManager.Create(sandIslandDescriptionPrefab, Vector3.zero, Quaternion.identity);
        descriptor.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = TranslationHandler.Translate("ixnenex_sandpit");
        return descriptor;
    }

    public void StartDigging()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() =>
        {
            if (!Profile.getInstance().activeSession.dailyActionTaken)
            {
                // Durability cost is 0.17 × (1 − skill percentage); for example, a 25% skill gives
                // 0.17 × 0.75 = 0.1275. Nothing happens if the daily action is already taken or no
                // shovel module is found.
                ShipData.ModuleUseResponse response = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.SHOVELS, DURABILITY_TAKEN * (1f - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));
                if (response.modulefound)
                {
                    LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_sand", 3, 2, 3, response);
                }
            }
        }));
    }

    public void GenerateScoutedItems()
    {
        this.scoutedItemContainer = new ResourceContainer(1);
        // Integer Random.Range(2, 6) gives 2 to 5, and the gatherer skill level is added to it; at
        // level 1 the amount is 3 to 6.
        this.scoutedItemContainer.Add("res_sand", UnityEngine.Random.Range(2, 6) + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GATHERER_SKILL_ID].level,
            ResourceLoader.GetMaxStackSize("res_sand"));
    }

    public SandIslandProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        // Scouted items are rolled once here, so reopening the menu offers the same amount.
        if(this.canScout())
        {
            this.GenerateScoutedItems();
        }
        if (SandIslandProcessor.sandIslandDescriptionPrefab == null)
        {
            SandIslandProcessor.sandIslandDescriptionPrefab = Resources.Load("buildinginfo/sandPit", typeof(GameObject)) as GameObject;
        }
    }
}
