/*
 * Shows a sand mine as a production building. Its menu holds only a sand resource slider with no
 * callbacks. Its descriptor is a pooled generic production display, initialised with the tile's
 * formatted title and produced goods. The prefab is loaded once and shared.
 */
using UnityEngine;

public class SandMineProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public static GameObject sandGathererPrefab;

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList result = new BuildingProcessor.BuildingOptionList(BuildingProcessor.FormatTitle(this.tile), this.tile);

        result.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.RESOURCE_SLIDER, "res_sand", null, null, false, true));
        return result;
    }

    public GameObject getDescriptor()
    {
        GameObject descriptor = IxnenexPoolManager.Create(sandGathererPrefab, Vector3.zero, Quaternion.identity);
        descriptor.GetComponentInChildren<ProductionBuildingDisplay>().Init(BuildingProcessor.FormatTitle(this.tile), this.tile.getGoodsProduced());
        return descriptor;
    }

    public SandMineProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        if (SandMineProcessor.sandGathererPrefab == null)
        {
            SandMineProcessor.sandGathererPrefab = Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject)) as GameObject;
        }
    }
}
