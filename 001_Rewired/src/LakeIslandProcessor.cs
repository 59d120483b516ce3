/*
 * Lets the player refill the ship's water barrel at a lake tile, and shows the lake's info panel.
 * The take-water option appears only when a water barrel module is installed and stored water is
 * below the maximum. Otherwise a disabled row explains why not. Choosing it closes the menu and
 * hands the needed amount to the effect director, which moves water from the first rendered island
 * to the docking ship.
 */
using TMPro;
using UnityEngine;

public class LakeIslandProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
	public static GameObject lakeDescPrefab;

	public BuildingOptionList getBuildingOptions()
	{
        BuildingOptionList optionList = new BuildingOptionList(TranslationHandler.Translate("lake_welcome_header"), tile);
		ShipData shipData = Profile.getInstance().activeSession.getPlayerShip();
		if(shipData.hasAddon(ShipData.SHIP_ADDON.WATER_BARREL, true))
		{
			if(shipData.waterStored < shipData.getMaxWaterStored())
				optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.WATER, TranslationHandler.Translate("take_water"), TakeWater));
			else
				optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.WATER, TranslationHandler.Translate("water_barrel_full"), null, null, true));
		}
		else
		{
			optionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.WATER, TranslationHandler.Translate("need_barrel_module_installed"), null, null, true));
		}
        return optionList;
    }

	public GameObject getDescriptor()
	{
        GameObject desc = IxnenexPoolManager.Create(lakeDescPrefab, Vector3.zero, Quaternion.identity);
	    desc.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("ixnenex_lake_island");
	    return desc;
    }

	public LakeIslandProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
	{
	    if(lakeDescPrefab == null)
                lakeDescPrefab = (GameObject) Resources.Load("buildinginfo/lake", typeof(GameObject));
    }

    public void TakeWater()
	{
		BuildingInteractionMenu.activeMenu.CloseMenu(delegate
		{
			ShipData shipData = Profile.getInstance().activeSession.getPlayerShip();
            // The amount comes from getWaterNeeded, and the ship data itself is passed along with
            // the two positions.
            EffectDirector.activeDirector.TakeWater(shipData.getWaterNeeded(),LocalMapScene.instance.islandRenderer.islandList[0].transform.position, LocalMapScene.instance.dockingShip.gameObject.transform.position, shipData);
		});

	}
}
