/*
 * Drives the lighthouse rebuild goal: it shows progress, offers the next rebuild step, prices that
 * step and lets the player pay for it. Each method looks up the session's BUILD_A_LIGHTHOUSE major
 * goal and uses its progress as the step index into getStepCosts. Paying spends from the session's
 * resources and the ship's main container. It then announces the new step through the observer
 * engine instead of changing the goal itself. The menu action, tooltip and descriptor all use
 * getStepCosts, so they agree on what the next step costs.
 */
using static ObserverEngine;
using TMPro;
using UnityEngine;

public class LighthouseProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
	public static GameObject lighthouseDescPrefab;

	public BuildingOptionList getBuildingOptions()
	{
        BuildingOptionList optionList = new BuildingOptionList(TranslationHandler.Translate("ixnenex_lighthouse"),  tile);

	    // Null when the session has no lighthouse goal; the menu then carries only its title.
	    BuildLighthouseWincondition condition = Profile.getInstance().activeSession.GetMajorGoal(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE) as BuildLighthouseWincondition;

	    if (condition != null)
	    {
	        // A disabled row whose text is the goal's own progress string.
	        optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.CANCEL, condition.getProgress(Profile.getInstance().activeSession), null, null, true));

	        // The rebuild option disappears once no progress remains.
	        if (condition.getRemainingProgress() > 0)
	            optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.BUILD, TranslationHandler.Translate("rebuild_lighthouse"), UpgradeLighthouse, ShowLighthouseCostTooltip));
	    }

	    return optionList;
    }

	public GameObject getDescriptor()
	{
		GameObject desc = IxnenexPoolManager.Create(lighthouseDescPrefab, Vector3.zero, Quaternion.identity);

	    // Stays null when there is no goal or the goal is complete, so the display receives no
	    // cost list.
	    ResourceCostHint.ResourceCostRecord[] costs = null;

        BuildLighthouseWincondition condition =  Profile.getInstance().activeSession.GetMajorGoal(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE) as BuildLighthouseWincondition;

	    if (condition != null)
	    {
            if (condition.getRemainingProgress() > 0)
                costs = getStepCosts(condition.progress);
        }
		
        desc.GetComponentInChildren<LighthouseInfoDisplay>().Init(TranslationHandler.Translate("ixnenex_lighthouse"), costs);

        return desc;
	}

    public void Upgrade()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate
        {

        });

    }

    public LighthouseProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
	{
	    if(lighthouseDescPrefab == null)
                lighthouseDescPrefab = (GameObject) Resources.Load("buildinginfo/lighthouse", typeof(GameObject));
	}

    /// <summary>
    /// Maps a rebuild step to its resource costs. Steps 0 to 4 each have a fixed list; any other
    /// step returns null.
    /// </summary>
    public static ResourceCostHint.ResourceCostRecord[] getStepCosts(int step)
	{
        switch (step)
	    {
            case 0:
                return new ResourceCostHint.ResourceCostRecord[] { new ResourceCostHint.ResourceCostRecord(15, ResourceCostHint.ResourceCostRecord.resType.item, "res_wood"), new ResourceCostHint.ResourceCostRecord(30, ResourceCostHint.ResourceCostRecord.resType.item, "res_sand") };
            case 1:
                return new ResourceCostHint.ResourceCostRecord[] { new ResourceCostHint.ResourceCostRecord(20, ResourceCostHint.ResourceCostRecord.resType.item, "res_stone") };
            case 2:
                return new ResourceCostHint.ResourceCostRecord[] { new ResourceCostHint.ResourceCostRecord(10, ResourceCostHint.ResourceCostRecord.resType.item, "res_brick"), new ResourceCostHint.ResourceCostRecord(30, ResourceCostHint.ResourceCostRecord.resType.item, "res_lumber") };
            case 3:
                return new ResourceCostHint.ResourceCostRecord[] { new ResourceCostHint.ResourceCostRecord(25, ResourceCostHint.ResourceCostRecord.resType.item, "res_brick"), new ResourceCostHint.ResourceCostRecord(25, ResourceCostHint.ResourceCostRecord.resType.item, "res_glass") };
            case 4:
                return new ResourceCostHint.ResourceCostRecord[] { new ResourceCostHint.ResourceCostRecord(10, ResourceCostHint.ResourceCostRecord.resType.item, "res_dyes"), new ResourceCostHint.ResourceCostRecord(20, ResourceCostHint.ResourceCostRecord.resType.item, "res_gear"), new ResourceCostHint.ResourceCostRecord(10, ResourceCostHint.ResourceCostRecord.resType.item, "res_gem") };
        }

	    return null;

    }

    public void UpgradeLighthouse()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate
        {
            BuildLighthouseWincondition condition = Profile.getInstance().activeSession.GetMajorGoal(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE) as BuildLighthouseWincondition;
            if (condition != null)
            {
                Profile profile = Profile.getInstance();
                // The costs come from the current progress: at progress 2 the step costs 10 brick
                // and 30 lumber.
                ResourceCostHint.ResourceCostRecord[] costs = getStepCosts(condition.progress);

                // Affordability counts both the session's resources and the ship's main container.
                if (ResourceCostHint.CanAfford(costs, profile.activeSession.resources, profile.activeSession.getPlayerShip().mainShipContainer))
                {

                    ResourceCostHint.Purchase(costs, profile.activeSession.resources, profile.activeSession.getPlayerShip().mainShipContainer);
                    // The message carries the new step number, progress + 1. This method does not
                    // change condition.progress itself.
                    ObserverMessage m = new ObserverMessage("buildprogress");
                    m.data[0] = (condition.progress + 1);

                    SingletonTemplate<ObserverEngine>.instance.SendGameMessage("lighthouse", m);

                }
                else
                {
                    // When the player is short, a toast is shown and nothing is spent.
                    ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_lighthouse_rebuilding"), false, false);
                }
            }
        });
    }

    /// <summary>
    /// Anchors a resource cost hint to the menu container and fills it with the next step's costs,
    /// checked against current holdings.
    /// </summary>
    public void ShowLighthouseCostTooltip()
    {
        GameObject go = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.resourceCostHintPrefab,
            BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform,
            BuildingInteractionMenu.activeMenu.menuContainer.transform.position,
            TranslationHandler.Translate(tile.buildingType), "",
            true, new Vector2(0, .5f), (BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform),
            new Vector2(.5f, 0f), false);

        BuildLighthouseWincondition condition = Profile.getInstance().activeSession.GetMajorGoal(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE) as BuildLighthouseWincondition;

        // The title shows the next level, progress + 1, while the costs use the current progress
        // as the step index.
        go.GetComponent<ResourceCostHint>().Init(TranslationHandler.Translate(tile.buildingType), string.Format(TranslationHandler.Translate("upgrade_to_level"),TranslationHandler.Translate(tile.buildingType), (condition.progress+1)),
            getStepCosts(condition.progress), Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);

    }

}
