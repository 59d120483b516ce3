/*
 * Presents a stone quarry as a production building, the same way as the spice gatherer: one
 * enabled res_stone resource slider in the menu, and a generic production display showing the
 * title and tile.getGoodsProduced().
 */
using TMPro;
using UnityEngine;

public class StoneQuarryProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public static GameObject stoneQuarryDescPrefab;
    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList rval = new BuildingProcessor.BuildingOptionList(FormatTitle(tile), tile);

        rval.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.RESOURCE_SLIDER, "res_stone", null, null, false, true));

        return rval;
    }

    public GameObject getDescriptor()
    {
        //create the description box
        GameObject rval = IxnenexPoolManager.Create(stoneQuarryDescPrefab, Vector3.zero, Quaternion.identity);

        //make the descriptor initiate its own list of goods
        rval.GetComponentInChildren<ProductionBuildingDisplay>().Init(FormatTitle(tile), tile.getGoodsProduced());

        return rval;
    }

    public StoneQuarryProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {


        //load the description prefab for future use
        if (stoneQuarryDescPrefab == null)
        {
            // Loaded once and shared by all quarries; the path is the same generic display that
            // the spice gatherer loads.
            stoneQuarryDescPrefab = (GameObject)Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject));
        }
    }
}
