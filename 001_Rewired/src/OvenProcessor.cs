/*
 * Builds the oven's menu of brick and bread production toggles, each followed by a resource slider
 * row, and a descriptor listing the goods produced. Each toggle flips its flag on the
 * OvenTileStruct, rebuilds the menu with fresh options so the on/off label matches, then shows the
 * explanation for the new state. The numbers in the explanations are derived from buildingLevel.
 */
using UnityEngine;

public class OvenProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor {

	/// <summary>
	/// Set with an as-cast, so the tile must be an OvenTileStruct or every toggle and explanation
	/// would throw.
	/// </summary>
	private OvenTileStruct ovenTile;
	public static GameObject ovenDescPrefab;
	
	public OvenProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
		ovenTile = relatedStruct as OvenTileStruct;
		if(ovenDescPrefab == null){
			ovenDescPrefab = (GameObject) Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject));
		}
	}

	public BuildingOptionList getBuildingOptions() {
		// The RESOURCE_SLIDER entries pass a resource id where the other options pass a label,
		// with no action or tooltip.
		BuildingOptionList ovenOptions = new BuildingOptionList(FormatTitle(tile), tile);
		
		//Add a button to toggle bricks.
		ovenOptions.options.Add(
			new BuildingOption(BuildingOption.ICON_TYPE.MINE, string.Format(TranslationHandler.Translate("brick_production_status"), ovenTile.brickProductionOn ? TranslationHandler.Translate("on") : TranslationHandler.Translate("off")), ToggleBricks, ExplainBricks)
		);
		//And the progress bar... hmm...
		ovenOptions.options.Add(
			new BuildingOption(BuildingOption.ICON_TYPE.RESOURCE_SLIDER, "res_brick", null, null, false, true)
		);
		//Add a button to toggle bread. Or whichever goods this building find has interest in producing.
		ovenOptions.options.Add(
			new BuildingOption(BuildingOption.ICON_TYPE.STORE, string.Format(TranslationHandler.Translate("bread_production_status"), ovenTile.breadProductionOn ? TranslationHandler.Translate("on") : TranslationHandler.Translate("off")), ToggleBread, ExplainBread)
		);
		//And the progress bar... hmm...
		ovenOptions.options.Add(
			new BuildingOption(BuildingOption.ICON_TYPE.RESOURCE_SLIDER, "res_bread", null, null, false, true)
		);
		
		
		return ovenOptions;
	}

	public GameObject getDescriptor() {
		GameObject descObj = IxnenexPoolManager.Create(ovenDescPrefab, Vector3.zero, Quaternion.identity);
		descObj.GetComponentInChildren<ProductionBuildingDisplay>().Init(FormatTitle(tile), tile.getGoodsProduced());
		return descObj;
	}

	public void ToggleBricks(){
		ovenTile.brickProductionOn = !ovenTile.brickProductionOn;
		// The flag is flipped before Refresh so the rebuilt label shows the new state, and
		// ExplainBricks runs after it so it offers the opposite action.
		BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
		ExplainBricks();
	}

	public void ToggleBread(){
		ovenTile.breadProductionOn = !ovenTile.breadProductionOn;
		BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
		ExplainBread();
	}

	public void ExplainBread(){
		// The description gets level+1 and (level+1)*4: level 0 gives 1 and 4, level 2 gives 3 and
		// 12.
		ExplainAction( string.Format((ovenTile.breadProductionOn?TranslationHandler.Translate("turn_item_production_off"):TranslationHandler.Translate("turn_item_production_on")), TranslationHandler.Translate("res_bread")), string.Format((TranslationHandler.Translate("bread_production_description")), tile.buildingLevel+1, (tile.buildingLevel+1)*4) );
	}

	public void ExplainBricks(){
		// The description gets (level+1)*2, then level+1 twice: level 0 gives 2, 1, 1 and level 2
		// gives 6, 3, 3.
		ExplainAction( string.Format((ovenTile.brickProductionOn?TranslationHandler.Translate("turn_item_production_off"):TranslationHandler.Translate("turn_item_production_on")), TranslationHandler.Translate("res_brick")), string.Format((TranslationHandler.Translate("brick_production_description")), (tile.buildingLevel+1)*2, tile.buildingLevel+1, tile.buildingLevel+1) );
	}

}
