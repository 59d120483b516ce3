/*
 * Supplies the menu and info panel for a tea gatherer tile. The menu holds a single resource
 * slider keyed by TeaGathererTileStruct.RES_PRODUCED, with no callback or explanation. The panel
 * lists the tile's produced goods under its title.
 */
using UnityEngine;

public class TeaGathererProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public static GameObject teaGathererDescPrefab;
    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList rval = new BuildingProcessor.BuildingOptionList(FormatTitle(tile), tile);

        rval.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.RESOURCE_SLIDER, TeaGathererTileStruct.RES_PRODUCED, null, null, false, true));

        return rval;
    }

    public GameObject getDescriptor()
    {
        GameObject rval = IxnenexPoolManager.Create(teaGathererDescPrefab, Vector3.zero, Quaternion.identity);
        rval.GetComponentInChildren<ProductionBuildingDisplay>().Init(FormatTitle(tile), tile.getGoodsProduced());
        return rval;
    }

    public TeaGathererProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        if (teaGathererDescPrefab == null)
        {
            // This is the same generic production display the tool workshop loads, but it is kept
            // in its own static field and loaded on first construction.
            teaGathererDescPrefab = (GameObject)Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject));
        }
    }
}
