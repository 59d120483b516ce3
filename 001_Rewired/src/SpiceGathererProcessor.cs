/*
 * Presents a spice gathering building as a production building: the menu holds a single res_spices
 * resource slider, and the descriptor is the generic production display filled with the tile's
 * title and produced goods.
 */
using TMPro;
using UnityEngine;

public class SpiceGathererProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public static GameObject spiceGathererDescPrefab;
    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList rval = new BuildingProcessor.BuildingOptionList(FormatTitle(tile), tile);

        // Enabled, with overridesProductionIconPosition set; the text argument carries the
        // resource id rather than a translated label.
        rval.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.RESOURCE_SLIDER, "res_spices", null, null, false, true));

        return rval;
    }

    public GameObject getDescriptor()
    {
        //create the description box
        GameObject rval = IxnenexPoolManager.Create(spiceGathererDescPrefab, Vector3.zero, Quaternion.identity);

        //make the descriptor initiate its own list of goods
        rval.GetComponentInChildren<ProductionBuildingDisplay>().Init(FormatTitle(tile), tile.getGoodsProduced());

        return rval;
    }

    public SpiceGathererProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {


        //load the description prefab for future use
        if (spiceGathererDescPrefab == null)
        {
            // Same generic prefab path as the stone quarry, but cached in this class's own static
            // field.
            spiceGathererDescPrefab = (GameObject)Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject));
        }
    }

}
