/*
 * Builds the menu and the info panel for a shipping company office tile. When every ship slot is
 * free, the menu shows only two notices with no action. Otherwise it offers navigation, which
 * opens the scene's caravan list for this tile. The descriptor reports stored ships against the
 * maximum, plus unused ships. Its prefab is cached in a static field.
 */
using System;
using UnityEngine;
using TMPro;

public class CompanyOfficeProcessor : BuildingProcessor,
		BuildingProcessor.BuildingInteractor {
    public static GameObject companyOfficePrefab;

		public BuildingProcessor.BuildingOptionList getBuildingOptions() {
			var companyOptions = new BuildingProcessor.BuildingOptionList(BuildingProcessor.FormatTitle(tile), tile);
			var myStruct = (tile as ShippingOfficeTileStruct);

			// Free slots equal to the maximum means no ship holds a slot, for example 2 free of 2.
			if (myStruct.GetFreeShipSlots() == myStruct.GetMaxShips()) {
				var island = Profile.getInstance().activeSession.currentMap.islands[tile.islandId];
				companyOptions.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.CARAVAN, TranslationHandler.Translate("no_ships_assigned")));
				companyOptions.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.STORE, TranslationHandler.Translate("buy_ships_at_shipwright")));
			} else {
				var island = Profile.getInstance().activeSession.currentMap.islands[tile.islandId];
				companyOptions.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.STORE, TranslationHandler.Translate("navigate_caravans"), this.StartNavigation));
			}

			return companyOptions;
		}

		private void StartNavigation() {
			LocalMapScene.instance.OpenCaravanList((tile as ShippingOfficeTileStruct));
		}

        public GameObject getDescriptor() {
			var myStruct = (this.tile as ShippingOfficeTileStruct);
			var obj = IxnenexPoolManager.Create(companyOfficePrefab);
			// "ships_stored" gets availableShipList.Count and GetMaxShips, for example 1 and 3.
			// "ships_unused" gets GetUnusedShips.
			obj.GetComponentInChildren<CompanyOfficeDisplay>().Init(BuildingProcessor.FormatTitle(this.tile), String.Format(TranslationHandler.Translate("ships_stored"), myStruct.availableShipList.Count, myStruct.GetMaxShips()), String.Format(TranslationHandler.Translate("ships_unused"), myStruct.GetUnusedShips()));

			return obj;
		}

		public CompanyOfficeProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
			// Loaded only on the first construction, then shared.
			if (companyOfficePrefab == null) {
                companyOfficePrefab = (GameObject)Resources.Load("buildinginfo/companyOffice", typeof(GameObject));
			}
		}
    }
