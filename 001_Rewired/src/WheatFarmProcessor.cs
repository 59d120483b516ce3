/*
 * Shows a wheat farm tile as a title plus a res_wheat resource slider row. Its descriptor is built
 * from the generic production display prefab, filled with the tile's produced goods.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class WheatFarmProcessor: BuildingProcessor, BuildingProcessor.BuildingInteractor {

	public static GameObject wheatGathererPrefab;

	public new BuildingOptionList getBuildingOptions() {
        BuildingOptionList bol = new BuildingOptionList(FormatTitle(tile), tile);
		bol.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.RESOURCE_SLIDER, "res_wheat", null, null, false, true));
        return bol;
	}

	public new GameObject getDescriptor() {
		GameObject descriptor = IxnenexPoolManager.Create(WheatFarmProcessor.wheatGathererPrefab);
		descriptor.GetComponentInChildren<ProductionBuildingDisplay>().Init(FormatTitle(tile), tile.getGoodsProduced());
        return descriptor;
	}

    public WheatFarmProcessor(IslandTileStruct relatedStruct): base(relatedStruct) {
        // The prefab is loaded once and kept in a static field; the windmill loads the same prefab
        // path into its own field.
        if(WheatFarmProcessor.wheatGathererPrefab == null) {
			WheatFarmProcessor.wheatGathererPrefab = (GameObject)Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject));
		}
    }

}
