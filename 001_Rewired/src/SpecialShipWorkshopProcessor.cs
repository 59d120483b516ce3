/*
 * Gives a special workshop tile a single menu entry that opens the ship upgrade screen.
 * StartPurchase closes the menu and, in the close callback, passes this tile's id and a fixed list
 * of eight ship addons to LocalMapScene.OpenShipUpgrade. getDescriptor shows a plain titled box
 * from a prefab that the constructor caches statically.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class SpecialShipWorkshopProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public static GameObject shipWorkshopDescPrefab = null;
    public BuildingOptionList getBuildingOptions()
    {
        BuildingOptionList rval = new BuildingOptionList(TranslationHandler.Translate("ixnenex_special_workshop"), tile);

        var tiles = Profile.getInstance().activeSession.currentMap.islands[tile.islandId];
        rval.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.STORE, TranslationHandler.Translate("start_ship_upgrade"), StartPurchase, null, false, false));

        return rval;
    }

    private void StartPurchase()
    {

        BuildingInteractionMenu.activeMenu.CloseMenu(() =>
        {
            LocalMapScene localMapScene = LocalMapScene.instance;
            int tileID = tile.tileId;
            // Rebuilt on every purchase start and passed in this order to OpenShipUpgrade.
            List<ShipData.SHIP_ADDON> allShipAddons = new List<ShipData.SHIP_ADDON>();
            allShipAddons.Add(ShipData.SHIP_ADDON.LANTERNS);
            allShipAddons.Add(ShipData.SHIP_ADDON.LEAF_LANTERNS);
            allShipAddons.Add(ShipData.SHIP_ADDON.SKULL_LANTERN);
            allShipAddons.Add(ShipData.SHIP_ADDON.WINGS);
            allShipAddons.Add(ShipData.SHIP_ADDON.DRAGONWING_ARMORING);
            allShipAddons.Add(ShipData.SHIP_ADDON.SAILS);
            allShipAddons.Add(ShipData.SHIP_ADDON.ICE_SAILS);
            allShipAddons.Add(ShipData.SHIP_ADDON.ECHO_SAILS);
            localMapScene.OpenShipUpgrade(tileID, allShipAddons);

        });
    }

    public GameObject getDescriptor()
    {
        // Relies on the constructor having loaded shipWorkshopDescPrefab.
        GameObject rval = IxnenexPoolManager.Create(shipWorkshopDescPrefab, Vector3.zero, Quaternion.identity);
        rval.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("ixnenex_special_workshop");
        return rval;
    }

    public SpecialShipWorkshopProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        //load the description prefab for future use
        if (shipWorkshopDescPrefab == null)
        {
            shipWorkshopDescPrefab = (GameObject)Resources.Load("buildinginfo/shipWorkshop", typeof(GameObject));
        }
    }

    private static DuplicateQuestTracker questTracker = new DuplicateQuestTracker();
}
