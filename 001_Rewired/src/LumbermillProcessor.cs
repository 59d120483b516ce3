/*
 * Runs a lumber mill tile whose lumber production can be switched on or off from its menu. The
 * menu shows the on/off state as a toggle row with an explanation tooltip, followed by a lumber
 * resource slider. Toggling flips the flag on the tile, rebuilds the menu, and shows the
 * explanation again so it describes the new state.
 */
using UnityEngine;
using UnityEngine.UI;

public class LumbermillProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public static GameObject lumbermillDescPrefab;
    /// <summary>
    /// Set by an as-cast in the constructor, so the tile must be a LumberMillTileStruct.
    /// </summary>
    private LumberMillTileStruct lumberTile;

	public BuildingOptionList getBuildingOptions()
	{
        BuildingOptionList optionList = new BuildingOptionList(FormatTitle(tile), tile);
        optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.CHOP,
            string.Format(TranslationHandler.Translate("lumber_production_status"), ((tile as LumberMillTileStruct).lumberProductionTurnedOn) ? TranslationHandler.Translate("on") : TranslationHandler.Translate("off")), ToggleLumber,ExplainLumber));
        optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.RESOURCE_SLIDER, "res_lumber",null,null,false,true));


        return optionList;
    }

	public void ToggleLumber()
	{
        lumberTile.lumberProductionTurnedOn = !lumberTile.lumberProductionTurnedOn;
		BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
		// Runs after the flip, so the tip now offers the opposite of the action just taken.
		ExplainLumber();
    }

	public void ExplainLumber()
	{
	    // The description receives buildingLevel + 1 and twice that: at level 2 it gets 3 and 6.
	    ExplainAction(string.Format(lumberTile.lumberProductionTurnedOn ? TranslationHandler.Translate("turn_item_production_off") : TranslationHandler.Translate("turn_item_production_on"), TranslationHandler.Translate("res_lumber")), 
            string.Format(TranslationHandler.Translate("lumber_production_description"), (tile.buildingLevel + 1), ((tile.buildingLevel + 1) * 2)));
    }

	public GameObject getDescriptor()
	{
	    GameObject desc = IxnenexPoolManager.Create(lumbermillDescPrefab, Vector3.zero, Quaternion.identity);
        desc.GetComponentInChildren<ProductionBuildingDisplay>().Init(BuildingProcessor.FormatTitle(tile), lumberTile.getGoodsProduced());

        return desc;
	}

	public LumbermillProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
	{
	    lumberTile = relatedStruct as LumberMillTileStruct;
	    if(lumbermillDescPrefab == null)
                lumbermillDescPrefab = (GameObject) Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject));
    }
}
