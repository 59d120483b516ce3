/*
 * Shows a lumberjack tile as a production building. Its menu holds only a non-interactive wood
 * resource slider row. Its info panel lists the tile's produced goods under the formatted title.
 * The shared generic production display prefab is loaded into a static field on first
 * construction.
 */
using UnityEngine.UI;

public class LumberjackProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
	public static UnityEngine.GameObject lumberjackDescPrefab;

	public BuildingOptionList getBuildingOptions()
	{
        BuildingOptionList optionList = new BuildingOptionList(FormatTitle(tile), tile);
	    optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.RESOURCE_SLIDER, "res_wood",null,null,false,true));


        return optionList;
    }

	public UnityEngine.GameObject getDescriptor()
	{
	    UnityEngine.GameObject desc = IxnenexPoolManager.Create(lumberjackDescPrefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
        desc.GetComponentInChildren<ProductionBuildingDisplay>().Init(BuildingProcessor.FormatTitle(tile), tile.getGoodsProduced());

        return desc;

    }

	public LumberjackProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
	{
	    if(lumberjackDescPrefab==null)
	        lumberjackDescPrefab = (UnityEngine.GameObject) UnityEngine.Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(UnityEngine.GameObject));
    }
}
