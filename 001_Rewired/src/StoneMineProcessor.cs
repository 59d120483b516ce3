/*
 * Runs a stone mine tile in one of two modes. When canScout holds, the constructor rolls a one-off
 * container of stone, and the menu offers to gather it through StartExplorationGathering.
 * Otherwise gatheringValiditypassed must accept one of three pickaxe addons before the mining
 * entry appears. StartMining then tries the iron, steel and sturdy pickaxes in that order,
 * gathering with the first whose durability call reports the module found; each stronger tier
 * costs less durability.
 */
using TMPro;
using UnityEngine;

public class StoneMineProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public static GameObject stoneMineDescriptionPrefab;
    private ResourceContainer scoutedItemContainer;
    private const ShipData.SHIP_ADDON necessaryModule = ShipData.SHIP_ADDON.IRON_PICKAXES;
    /// <summary>
    /// Base durability fraction per mining trip for iron pickaxes; steel pays half of it and sturdy
    /// a quarter.
    /// </summary>
    private const float DURABILITY_TAKEN = 0.17f;

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList rval = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate("stone_mine_welcome_header"), tile);
        
        if (canScout())
        {
            if (scoutingValidityPassed(rval, scoutedItemContainer))
            {
                rval.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("scout_gather_resources"), () =>{ StartExplorationGathering(scoutedItemContainer); return;}, null, false, false));
            }
        }
        else
        {
            //any other pickaxe works too
            if (gatheringValiditypassed(rval, "res_stone", new ShipData.SHIP_ADDON[] { ShipData.SHIP_ADDON.IRON_PICKAXES, ShipData.SHIP_ADDON.STEEL_PICKAXES, ShipData.SHIP_ADDON.STURDY_PICKAXES }))
            {
                rval.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_mining_stone"), StartMining, null, false, false));
            }
        }
        return rval;
    }

    public GameObject getDescriptor()
    {
        //create the description box
        GameObject rval = IxnenexPoolManager.Create(stoneMineDescriptionPrefab, Vector3.zero, Quaternion.identity);

        //add the district name
        rval.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("ixnenex_stone");

        return rval;
    }

    public void StartMining()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(() =>
        {
            // Nothing happens after the menu closes if today's action was already taken or no
            // pickaxe call reports its module found.
            if (!Profile.getInstance().activeSession.dailyActionTaken)
            {
                // Each attempt scales its cost by 1 minus the tool durability skill percentage;
                // with 0.2 the iron cost is 0.17 * 0.8 = 0.136.
                ShipData.ModuleUseResponse takeCopperPickaxeDurability = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.IRON_PICKAXES, DURABILITY_TAKEN * (1F - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));
                if (takeCopperPickaxeDurability.modulefound)
                {
                    LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_stone", 5, 1, 1, takeCopperPickaxeDurability);
                    return;
                }
                // Reached only when the iron call finds no module; the base cost halves to 0.085.
                ShipData.ModuleUseResponse takeSteelPickaxeDurability = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.STEEL_PICKAXES, (DURABILITY_TAKEN / 2) * (1F - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));
                if (takeSteelPickaxeDurability.modulefound)
                {
                    LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_stone", 5, 1, 1, takeSteelPickaxeDurability);
                    return;
                }
                // Last fallback, at a quarter of the base: 0.0425 before the skill reduction.
                ShipData.ModuleUseResponse takeSturdyPickaxeDurability = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.STURDY_PICKAXES, (DURABILITY_TAKEN / 4) * (1F - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));
                if (takeSturdyPickaxeDurability.modulefound)
                {
                    // All three tiers pass the same gathering arguments; only the durability cost
                    // differs.
                    LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_stone", 5, 1, 1, takeSturdyPickaxeDurability);
                    return;
                }
            }
        });
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so the base roll is 1 to 4 stone before the
    /// gatherer skill level is added; at level 2 it becomes 3 to 6.
    /// </summary>
    public void GenerateScoutedItems()
    {
        scoutedItemContainer = new ResourceContainer(1);
        scoutedItemContainer.Add("res_stone", UnityEngine.Random.Range(1, 5) + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GATHERER_SKILL_ID].level, ResourceLoader.GetMaxStackSize("res_stone"));
    }

    public StoneMineProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        // Rolled only at construction, so the scouted amount stays fixed for this processor.
        if (canScout())
        {
            GenerateScoutedItems();
        }
        //load the description prefab for future use
        if (stoneMineDescriptionPrefab == null)
        {
            stoneMineDescriptionPrefab = (GameObject)Resources.Load("buildinginfo/stoneMine", typeof(GameObject));
        }
    }
}
