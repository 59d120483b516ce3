/*
 * Runs an iron mine tile and supplies its info panel. Its menu offers either to collect a
 * pre-rolled scouted iron stack or to mine with pickaxes. When canScout holds, the constructor
 * rolls the scouted stack, and getBuildingOptions later offers it once the base-class validity
 * check passes. Mining is a once-per-day action. It tries iron, then steel, then sturdy pickaxes,
 * spends durability from the first module found, and starts gathering with that module's response.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class IronMineProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{

    public static GameObject ironMineDescriptionPrefab;
    private ResourceContainer scoutedItemContainer;
    /// <summary>
    /// Base durability cost for iron pickaxes; steel and sturdy use 0.1 and 0.05 written inline.
    /// </summary>
    private const float DURABILITY_TAKEN = 0.20f;
    private const ShipData.SHIP_ADDON necessaryModule = ShipData.SHIP_ADDON.IRON_PICKAXES;

    public BuildingOptionList getBuildingOptions()
	{
        BuildingOptionList optionList = new BuildingOptionList(TranslationHandler.Translate("iron_mine_welcome_header"), tile);

	    if (canScout())
	    {
	        // The validity check is given the option list, so it can add its own rows.
	        if (scoutingValidityPassed(optionList, scoutedItemContainer))
	        {
	            optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("scout_gather_resources"), delegate
	            {
	                StartExplorationGathering(scoutedItemContainer);
	            },null ));
	        }
	    }
	    else
	    {
	        // Mining is listed only if the check passes for the required iron pickaxes or one of
	        // the two other pickaxe tiers.
	        if (gatheringValiditypassed(optionList,"res_iron",necessaryModule, ShipData.SHIP_ADDON.STEEL_PICKAXES, ShipData.SHIP_ADDON.STURDY_PICKAXES))
	        {
	            optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_mining_iron"), StartMining));
	        }
        }

		return optionList;
    }

	public GameObject getDescriptor()
	{
	    GameObject desc = IxnenexPoolManager.Create(ironMineDescriptionPrefab, Vector3.zero, Quaternion.identity);
	    desc.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("ixnenex_iron");
        return desc;
	}

	public void StartMining()
	{
		BuildingInteractionMenu.activeMenu.CloseMenu(delegate
		{
            // Nothing happens once the session's daily action has been taken.
            if (!Profile.getInstance().activeSession.dailyActionTaken)
            {
                // The tool durability skill reduces the cost: with a 0.25 effect, 0.20 × 0.75 =
                // 0.15.
                ShipData.ModuleUseResponse response =
                    Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.IRON_PICKAXES, DURABILITY_TAKEN * (1 - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));

                if (response.modulefound)
                {
                    LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_iron", 3, 1, 1, response);
                    return;
                }

                // Reached only when no iron pickaxe module was found; the next tier is tried with
                // its smaller base cost.
                response = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.STEEL_PICKAXES, 0.1f * (1 - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));

                if (response.modulefound)
                {
                    LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_iron", 3, 1, 1, response);
                    return;
                }

                response = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.STURDY_PICKAXES, 0.05f * (1 - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));

                if (response.modulefound)
                {
                    LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_iron", 3, 1, 1, response);
                    return;
                }
            }
        });
    }
	public void GenerateScoutedItems()
	{
	    scoutedItemContainer = new ResourceContainer(1);
	    // Random.Range with int bounds excludes the upper bound, so the roll is 1 to 3. A gatherer
	    // skill level of 2 makes the stack 3 to 5 iron.
	    scoutedItemContainer.Add("res_iron", UnityEngine.Random.Range(1, 4) + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GATHERER_SKILL_ID].level, ResourceLoader.GetMaxStackSize("res_iron"));
	}

	public IronMineProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
	{

        // Must run before getBuildingOptions, which passes scoutedItemContainer on to the validity
        // check and the gathering call.
        if(canScout())
                GenerateScoutedItems();
	   
        if (ironMineDescriptionPrefab == null)
	        ironMineDescriptionPrefab = (GameObject) Resources.Load("buildinginfo/ironMine", typeof(GameObject));
    }
}
