/*
 * Shows a production building as a single apple resource slider in its menu. Its info panel uses a
 * generic production display fed with the tile's title and produced goods. The display prefab is
 * cached in a static field on the first construction.
 */
using UnityEngine;

public class AppleGathererProcessor: BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public static GameObject appleGathererDescPrefab;
    
    public BuildingProcessor.BuildingOptionList getBuildingOptions() {
        var buildingOptionList = new BuildingProcessor.BuildingOptionList(BuildingProcessor.FormatTitle(tile), tile);
        buildingOptionList.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.RESOURCE_SLIDER, "res_apple", null, null, false, true));
        return buildingOptionList;
    }
    public GameObject getDescriptor() {
        var newGameObject = IxnenexPoolManager.Create(appleGathererDescPrefab, Vector3.zero, Quaternion.identity);
        // The title comes from FormatTitle(tile), matching the menu header, and the goods list
        // comes from the tile itself.
        newGameObject.GetComponentInChildren<ProductionBuildingDisplay>().Init(BuildingProcessor.FormatTitle(tile), tile.getGoodsProduced());
        return newGameObject;
    }
    public AppleGathererProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
        // Shared static cache, loaded only once across all instances.
        if (appleGathererDescPrefab == null)
            appleGathererDescPrefab = Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject)) as GameObject;
    }
}
