/*
 * Builds the menu and descriptor for the workshop tile. Once the tile's isBuilt is true it offers
 * ship upgrades. Before that it offers a build action only when quest "yv1" exists and is past
 * step 0. Building checks the quest's fixed completion costs against session resources and the
 * ship's main container, sets isBuilt, swaps the rendered sprite through OraWorkshop, completes
 * the quest step and closes the menu. The descriptor prefab is static and loaded only by the first
 * constructor that finds it null.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class OraWorkshopProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor {

	public static GameObject shipWorkshopDescPrefab = null;
	private static DuplicateQuestTracker questTracker = new DuplicateQuestTracker();

	public OraWorkshopProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
		if(shipWorkshopDescPrefab == null){
			shipWorkshopDescPrefab = (GameObject) Resources.Load("buildinginfo/shipWorkshop", typeof(GameObject));
		}
	}

	public BuildingOptionList getBuildingOptions() {
		BuildingOptionList workshopOptions = new BuildingOptionList(TranslationHandler.Translate("ixnenex_ora_workshop"), tile);

		//Mark as built if is skipped
		if(Profile.getInstance().activeSession.hasFlag("SA")){
			((OrasWorkshopTileStruct)tile).isBuilt = true;
		}

		// Once isBuilt is true, whether from the session flag above or the build action below,
		// only the upgrade option is shown.
		if(((OrasWorkshopTileStruct)tile).isBuilt){
			workshopOptions.options.Add(
				new BuildingOption(BuildingOption.ICON_TYPE.ADD_MODULE, TranslationHandler.Translate("start_ship_upgrade"), StartPurchase)
			);
		} else {
			//Or else it would be shipping production. Ship enhancements. But all of that waits until the ship has been built.
			QuestGenerator.MultiLayerQuest mlq = Profile.getInstance().activeSession.GetQuest("yv1");
			//Have we gotten the blueprints?
			if(mlq != null && mlq.currentStep > 0){
				// The first delegate is the build action and the second is its cost tooltip.
				workshopOptions.options.Add(
					new BuildingOption(BuildingOption.ICON_TYPE.BUILD, string.Format(TranslationHandler.Translate("build_building"), TranslationHandler.Translate(tile.buildingType)), delegate(){
							GameSession activeSession = Profile.getInstance().activeSession;

							if(ResourceCostHint.CanAfford(QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_ORA_WORKSHOP.COMPLETION_COSTS, activeSession.resources, activeSession.getPlayerShip().mainShipContainer)){
								((OrasWorkshopTileStruct)tile).isBuilt = true;
								// The rendered object is looked up in islandList by this tile's
								// tileId.
								var workshopComponent = LocalMapScene.instance.islandRenderer.islandList[tile.tileId].GetComponent<OraWorkshop>();
								//Change the whole building image.
								if(workshopComponent != null){
									// If the component is missing, the error is logged but the
									// tile still counts as built and the quest step still
									// completes.
									workshopComponent.MarkAsBuilt();
								} else {
									Debug.LogError("OraWorkshop component not found in "+LocalMapScene.instance.islandRenderer.islandList[tile.tileId].gameObject.name);
								}
								// The step is completed on the profile first, then the menu is
								// told about the quest, then it closes without a callback.
								mlq.CompleteStep(Profile.getInstance());

								//I want to use this to signal the caller.
								BuildingInteractionMenu.activeMenu.CompleteQuest(mlq);
								BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();

							} else {
								// When the player can't afford it nothing changes and the menu
								// stays open.
								ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_building"), false);
							}
					}, delegate(){
						ResourceCostHint costHint = EffectDirector.activeDirector.ShowHint(
							EffectDirector.activeDirector.resourceCostHintPrefab, 
							BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, 
							BuildingInteractionMenu.activeMenu.menuContainer.transform.position, 
							TranslationHandler.Translate(tile.buildingType), 
							"", 
							true, 
							new Vector2(0, 0.5f), 
							BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform, 
							new Vector2(0.5f, 0f),
							false
						).GetComponent<ResourceCostHint>();
						// The hint lists the same COMPLETION_COSTS the build action checks,
						// compared against the same two stores.
						costHint.Init(TranslationHandler.Translate(tile.buildingType), string.Format(TranslationHandler.Translate("build_building"), TranslationHandler.Translate(tile.buildingType), 1), QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_ORA_WORKSHOP.COMPLETION_COSTS, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
					}
				));
			}
		}
		return workshopOptions;
	}

	private void StartPurchase(){
		BuildingInteractionMenu.activeMenu.CloseMenu(delegate{
			//Specify which types this should allow to be bought.
			List<ShipData.SHIP_ADDON> originalList = new List<ShipData.SHIP_ADDON>();
			originalList.Add(ShipData.SHIP_ADDON.CARGO_EXPANDERS);
			originalList.Add(ShipData.SHIP_ADDON.ENGINE_MK_2);
			originalList.Add(ShipData.SHIP_ADDON.FUEL);
			originalList.Add(ShipData.SHIP_ADDON.FUELTANK_MK_2);
			originalList.Add(ShipData.SHIP_ADDON.FUELTANK_MK_3);
			originalList.Add(ShipData.SHIP_ADDON.HULL_SOLAR_WINGS_MK_1);
			originalList.Add(ShipData.SHIP_ADDON.HULL_SOLAR_WINGS_MK_2);
			originalList.Add(ShipData.SHIP_ADDON.STEALTH);
			originalList.Add(ShipData.SHIP_ADDON.MINICOMPUTER);

			// Only the nine addon types listed above are offered on the upgrade screen for this
			// tile.
			LocalMapScene.instance.OpenShipUpgrade(tile.tileId, originalList);
		});
	}

	public GameObject getDescriptor() {
		GameObject descObj = IxnenexPoolManager.Create(shipWorkshopDescPrefab, Vector3.zero, Quaternion.identity);
		// Sets the first text component found under the pooled object to the translated workshop
		// name.
		descObj.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("ixnenex_ora_workshop");
		return descObj;
	}
}
