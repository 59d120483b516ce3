/*
 * Drives the menu and info panel for a tool workshop tile whose bottle and gear production can
 * each be switched on or off. For each good, the menu shows a toggle whose label states the
 * current on/off flag, followed by a resource slider. A toggle flips the flag on the tile struct
 * and rebuilds the option list through getBuildingOptions so the label follows. It then shows the
 * explanation for the new state; the panel lists produced goods like other production buildings.
 */
using UnityEngine;

public class ToolWorkshopProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
	private ToolWorkshopTileStruct workshopTile;
	public static GameObject toolWorkshopDescPrefab;

	public ToolWorkshopProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
	{
		// relatedStruct must be a ToolWorkshopTileStruct, otherwise workshopTile is null and every
		// label and toggle fails on it.
		workshopTile = relatedStruct as ToolWorkshopTileStruct;
		if (toolWorkshopDescPrefab == null)
		{
			toolWorkshopDescPrefab = (GameObject)Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject));
		}
	}

	public BuildingOptionList getBuildingOptions()
	{
		BuildingOptionList workshopOptions = new BuildingOptionList(FormatTitle(tile), tile);
		workshopOptions.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.LIQUIDS, string.Format(TranslationHandler.Translate("bottle_production_status"), workshopTile.bottleProductionOn ? TranslationHandler.Translate("on") : TranslationHandler.Translate("off")), ToggleBottles, ExplainBottles));
		workshopOptions.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.RESOURCE_SLIDER, "res_bottle", null, null, false, true));
		workshopOptions.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.MINE, string.Format(TranslationHandler.Translate("gear_production_status"), workshopTile.gearProductionOn ? TranslationHandler.Translate("on") : TranslationHandler.Translate("off")), ToggleGears, ExplainGears));
		workshopOptions.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.RESOURCE_SLIDER, "res_gear", null, null, false, true));
		return workshopOptions;
	}

	public GameObject getDescriptor()
	{
		GameObject descObj = IxnenexPoolManager.Create(toolWorkshopDescPrefab, Vector3.zero, Quaternion.identity);
		descObj.GetComponentInChildren<ProductionBuildingDisplay>().Init(FormatTitle(tile), tile.getGoodsProduced());
		return descObj;
	}

	public void ToggleBottles()
	{
		workshopTile.bottleProductionOn = !workshopTile.bottleProductionOn;
		// The list must be rebuilt after the flip, or the refreshed label would still read the old
		// state.
		BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
		ExplainBottles();
	}

	public void ToggleGears()
	{
		workshopTile.gearProductionOn = !workshopTile.gearProductionOn;
		BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
		ExplainGears();
	}

	public void ExplainBottles()
	{
		// The text offers the opposite of the current state: with bottles on it uses
		// turn_item_production_off. The description gets the level plus one, so a level 0 workshop
		// shows 1.
		ExplainAction(string.Format(workshopTile.bottleProductionOn ? TranslationHandler.Translate("turn_item_production_off") : TranslationHandler.Translate("turn_item_production_on"), TranslationHandler.Translate("res_bottle")), string.Format(TranslationHandler.Translate("bottle_production_description"), tile.buildingLevel + 1));
	}

	public void ExplainGears()
	{
		ExplainAction(string.Format(workshopTile.gearProductionOn ? TranslationHandler.Translate("turn_item_production_off") : TranslationHandler.Translate("turn_item_production_on"), TranslationHandler.Translate("res_gear")), string.Format(TranslationHandler.Translate("gear_production_description"), tile.buildingLevel + 1));
	}
}
