/*
 * Builds the menu and info panel for an apple garden tile. When canScout() is true it offers one
 * gather of a pre-rolled resource set; otherwise it offers a daily apple gathering that wears down
 * the ship's baskets module. The constructor rolls the scouted contents once, and the menu option
 * later hands that same container to StartExplorationGathering. The description prefab is loaded
 * into a static field on the first construction and reused by getDescriptor for every instance.
 */
using UnityEngine;

public class AppleGardenProcessor: BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public static GameObject appleDescriptionPrefab;
    /// <summary>
    /// Filled only by GenerateScoutedItems, so it stays null when canScout() was false at
    /// construction.
    /// </summary>
    ResourceContainer scoutedItemContainer;
    private const ShipData.SHIP_ADDON necessaryModule = ShipData.SHIP_ADDON.BASKETS;
    /// <summary>
    /// Base fraction of durability removed from the baskets module per gathering, before the
    /// tool-durability skill reduction is applied.
    /// </summary>
    const float DURABILITY_TAKEN = 0.17f;
    public BuildingProcessor.BuildingOptionList getBuildingOptions() {
        var buildingOptionList = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate("apple_garden_welcome_header"), tile);
        // canScout() chooses between two exclusive branches: while it is true, no apple-gathering
        // option is offered, even if the scouting validity check fails.
        if(canScout()) {
            if(scoutingValidityPassed(buildingOptionList, scoutedItemContainer)) {
                buildingOptionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("scout_gather_resources"), () => {
                    StartExplorationGathering(scoutedItemContainer);
                    }));
            }
        } else if(craftingValidityPassed(buildingOptionList, "res_apple", ShipData.SHIP_ADDON.BASKETS))
                buildingOptionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_gathering_apples"), StartGathering));
        return buildingOptionList;
    }
    public GameObject getDescriptor() {
        var newGameObject = IxnenexPoolManager.Create(appleDescriptionPrefab, Vector3.zero, Quaternion.identity);
        newGameObject.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = TranslationHandler.Translate("ixnenex_apples");
        return newGameObject;
    }

    public void StartGathering() {
        BuildingInteractionMenu.activeMenu.CloseMenu(
            () => {
                // Runs after the menu has closed; if the day's action is already taken, nothing
                // happens and no durability is spent.
                if (!Profile.getInstance().activeSession.dailyActionTaken) {
                    // Durability taken is 0.17 × (1 − skill percentage); for example, a skill
                    // effect of 0.25 gives 0.17 × 0.75 = 0.1275.
                    var r = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.BASKETS, DURABILITY_TAKEN * (1f - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));
                    // Gathering starts only when the ship has the module, and the same result r is
                    // passed on to GatherResources.
                    if(r.modulefound)
                        LocalMapScene.instance.GatherResources(tile.tileId, 0, "res_apple", 10, 1, 2, r);
                }});
    }
    public void GenerateScoutedItems() {
        scoutedItemContainer = new ResourceContainer(2);
        // One apple and one wood are always present before the random extra rolls.
        scoutedItemContainer.Add("res_apple", 1, ResourceLoader.GetMaxStackSize("res_apple"));
        scoutedItemContainer.Add("res_wood", 1, ResourceLoader.GetMaxStackSize("res_wood"));
        // The loop condition is evaluated on every pass, so a fresh Random.Range(2, 4) (2 or 3
        // with the int overload) plus the gatherer skill level is drawn each iteration.
        for (int i = 0; i < Random.Range(2, 4) + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GATHERER_SKILL_ID].level; i++)
        {
            // The int overload returns 0 or 1, so each extra roll is an even split between one
            // wood and two apples.
            if (Random.Range(0, 2) == 0)
            {
                scoutedItemContainer.Add("res_wood", 1, ResourceLoader.GetMaxStackSize("res_wood"));
            }
            else
            {
                scoutedItemContainer.Add("res_apple", 2, ResourceLoader.GetMaxStackSize("res_apple"));
            }
        }
    }

    public AppleGardenProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
        if (canScout())
            GenerateScoutedItems();
        // Static cache shared by all instances, loaded only when still null.
        if (appleDescriptionPrefab == null)
            appleDescriptionPrefab = Resources.Load("buildinginfo/appleGarden", typeof(GameObject)) as GameObject;
    }
}
