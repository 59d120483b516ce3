/*
 * Offers wood gathering on a forest tile in one of two modes. When canScout() holds, the
 * constructor rolls a wood amount, and the menu offers to gather that container once
 * scoutingValidityPassed accepts it. Otherwise craftingValidityPassed checks res_wood with the
 * axes module before chopping is offered. Chopping runs after the menu closes and only while the
 * session's daily action is untaken. It wears the axes by a skill-reduced amount and hands the
 * gather to the scene.
 */
using System;
using UnityEngine;
using TMPro;

public class ForestProcessor : BuildingProcessor,
		BuildingProcessor.BuildingInteractor {
    public static GameObject forestDescriptionPrefab;
	const ShipData.SHIP_ADDON necessaryModule = ShipData.SHIP_ADDON.AXES;
    const float CHOP_DURABILITY_AMOUNT_TAKEN = 0.34f;
	private ResourceContainer scoutedItemContainer;

		public BuildingProcessor.BuildingOptionList getBuildingOptions() {
			var forestOptions = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate("ixnenex_forest"), tile);
			
			// Scouting takes precedence, so when canScout() is true chopping is never offered,
			// even if scouting fails its check.
			if (canScout()) {
				if (scoutingValidityPassed(forestOptions, scoutedItemContainer)) {
					forestOptions.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("scout_gather_resources"), ()=>{StartExplorationGathering(scoutedItemContainer);}));
				}
			} else if (craftingValidityPassed(forestOptions, "res_wood", ForestProcessor.necessaryModule)) {
				forestOptions.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_lumberjacking"), StartChopping));
			}

			return forestOptions;
		}

        public GameObject getDescriptor() {
			var obj = IxnenexPoolManager.Create(forestDescriptionPrefab);
			obj.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("ixnenex_forest");
			return obj;
		}

		public void StartChopping() {
			BuildingInteractionMenu.activeMenu.CloseMenu(() => {
                if (!Profile.getInstance().activeSession.dailyActionTaken) {
                    // The tool durability skill shrinks the wear: a percentage of 0.25 gives a
                    // factor of 0.75, so the axes lose 0.34 × 0.75 = 0.255.
                    float durabilityReduction = 1f - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects();
                    ShipData.ModuleUseResponse response = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.AXES, ForestProcessor.CHOP_DURABILITY_AMOUNT_TAKEN * durabilityReduction);
                    // Gathering starts only if the ship has the axes module; otherwise the menu
                    // has closed and nothing more happens.
                    if (response.modulefound) {
                        LocalMapScene.instance.GatherResources(this.tile.tileId, 0, "res_wood", 4, 1, 2, response);
                    }
                }
			});
		}

		public void GenerateScoutedItems() {
			this.scoutedItemContainer = new ResourceContainer(1);
			// Int Range(2, 6) returns 2 to 5, plus the gatherer skill level. A roll of 3 at level
			// 1 stores 4 wood, with the res_wood max stack size passed along.
			this.scoutedItemContainer.Add("res_wood", UnityEngine.Random.Range(2, 6) + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GATHERER_SKILL_ID].level, ResourceLoader.GetMaxStackSize("res_wood"));
		}

		public ForestProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
			// The amount is rolled once here, so it stays fixed for this processor's lifetime.
			if (canScout()) {
				this.GenerateScoutedItems();
			}
			if (forestDescriptionPrefab == null) {
                forestDescriptionPrefab = (GameObject)Resources.Load("buildinginfo/forest", typeof(GameObject));
			}
		}
    }
