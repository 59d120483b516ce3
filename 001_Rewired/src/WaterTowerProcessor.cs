/*
 * Shows a water tower tile in the building menu and moves water between it and the player's ship.
 * getBuildingOptions always adds a status row. It offers store and take actions only when the ship
 * carries the water barrel addon. TakeWater and GiveWater clamp the amount, start the transfer
 * effect and adjust the tower's waterLeft inside the callback handed to CloseMenu. The descriptor
 * prefab is loaded once into a static field that every instance shares.
 */
using UnityEngine;

using TMPro;

using UnityEngine.UI;

public class WaterTowerProcessor: BuildingProcessor, BuildingProcessor.BuildingInteractor {
    /// <summary>
    /// Same object as tile, cast with as, so it is null when the struct passed in is not a
    /// WaterTowerTileStruct.
    /// </summary>
    WaterTowerTileStruct waterTower;

    public static GameObject waterTowerDescPrefab;
    
    public new BuildingOptionList getBuildingOptions() {
        BuildingOptionList bol = new BuildingOptionList(FormatTitle(tile), tile);
        bol.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.WATER, string.Format(TranslationHandler.Translate("water_storage"), waterTower.waterLeft, waterTower.getMaxWater()) + string.Format(TranslationHandler.Translate("water_per_day"), waterTower.getWaterPerDay()), null, null, true, false));
        if(Profile.getInstance().activeSession.getPlayerShip().hasAddon(ShipData.SHIP_ADDON.WATER_BARREL, true)) {
            // Storing needs free room in the tower and some water on the ship, so a full tower or
            // a dry ship hides the option.
            if(waterTower.waterLeft < waterTower.getMaxWater() && Profile.getInstance().activeSession.getPlayerShip().waterStored > 0) {
                bol.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.WATER, TranslationHandler.Translate("store_water"), GiveWater));
            }
            if(waterTower.waterLeft > 0) {
                bol.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.WATER, TranslationHandler.Translate("take_water"), TakeWater));
            }
        } else {
            bol.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.WATER, TranslationHandler.Translate("need_barrel_module_installed"), null, null, true, false));
        }
        return bol;
    }

    public void TakeWater() {
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate () {
            ShipData playerShip = Profile.getInstance().activeSession.getPlayerShip();
            // The amount is the ship's need capped by the tower's stock: a need of 30 with 20 left
            // gives 20, leaving the tower at 0.
            int amount = playerShip.getWaterNeeded();
            if(amount > waterTower.waterLeft) {
                amount = waterTower.waterLeft;
            }
            EffectDirector.activeDirector.TakeWater(amount, LocalMapScene.instance.islandRenderer.islandList[waterTower.tileId].transform.position, LocalMapScene.instance.dockingShip.gameObject.transform.position, playerShip);
            waterTower.waterLeft -= amount;
        });
    }

    public void GiveWater() {
        BuildingInteractionMenu.activeMenu.CloseMenu(delegate () {
            ShipData playerShip = Profile.getInstance().activeSession.getPlayerShip();
            // The amount is the tower's free room capped by what the ship holds: max 100, 70 left
            // and 50 stored gives 30, which fills the tower.
            int amount = waterTower.getMaxWater() - waterTower.waterLeft;
            if(amount > playerShip.waterStored) {
                amount = playerShip.waterStored;
            }
            // Reuses TakeWater with a negated amount and the two positions swapped, so the effect
            // runs from the ship to the island.
            EffectDirector.activeDirector.TakeWater(-amount, LocalMapScene.instance.dockingShip.gameObject.transform.position, LocalMapScene.instance.islandRenderer.islandList[waterTower.tileId].transform.position, playerShip);
            waterTower.waterLeft += amount;
        });
    }

    public new GameObject getDescriptor() {
        GameObject descriptor = IxnenexPoolManager.Create(WaterTowerProcessor.waterTowerDescPrefab);
        descriptor.GetComponentInChildren<WaterTowerInfoDisplay>().Init(FormatTitle(tile), tile as WaterTowerTileStruct);
        return descriptor;
    }

    public WaterTowerProcessor(IslandTileStruct relatedStruct): base(relatedStruct) {
        waterTower = relatedStruct as WaterTowerTileStruct;
        if(WaterTowerProcessor.waterTowerDescPrefab == null) {
            WaterTowerProcessor.waterTowerDescPrefab = (GameObject)Resources.Load("buildinginfo/waterTower", typeof(GameObject));
        }
    }
}
