/*
 * Offers gem gathering on a gem mine tile, either from a container rolled in the constructor when
 * canScout() holds, or by mining. Mining runs after the menu closes and only while the daily
 * action is untaken. It first tries to wear steel pickaxes by the full durability cost. Only if
 * that module is not found does it wear sturdy pickaxes at half the cost. Either way, the same
 * gather goes to the scene. Both costs shrink with the captain's tool durability skill.
 */
using System;
using UnityEngine;
using TMPro;

public class GemMineProcessor : BuildingProcessor,
		BuildingProcessor.BuildingInteractor {
    public static GameObject gemMineDescriptionPrefab;
	private ResourceContainer scoutedItemContainer;
	public const float DURABILITY_TAKEN = 0.17f;
	public const ShipData.SHIP_ADDON necessaryModule = ShipData.SHIP_ADDON.STEEL_PICKAXES;
	
		public BuildingProcessor.BuildingOptionList getBuildingOptions() {
			var gemMineOptions = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate("gem_mine_welcome_header"), tile);
			
			// Scouting takes precedence, so mining is not offered while canScout() is true.
			if (canScout()) {
				if (scoutingValidityPassed(gemMineOptions, scoutedItemContainer)) {
					gemMineOptions.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("scout_gather_resources"), ()=>{StartExplorationGathering(scoutedItemContainer);}));
				}
			} else if (gatheringValiditypassed(gemMineOptions, "res_gem", new[]{ ShipData.SHIP_ADDON.STEEL_PICKAXES, ShipData.SHIP_ADDON.STURDY_PICKAXES})) {
				gemMineOptions.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_mining_gems"), StartChopping));
			}

			return gemMineOptions;
		}

        public GameObject getDescriptor() {
			var obj = IxnenexPoolManager.Create(gemMineDescriptionPrefab);
			obj.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("ixnenex_gems");
			
			return obj;
		}

		public void StartChopping() {
			BuildingInteractionMenu.activeMenu.CloseMenu(() => {
                if (!Profile.getInstance().activeSession.dailyActionTaken) {
                    // With a skill percentage of 0.2, steel pickaxes lose 0.17 × 0.8 = 0.136.
                    ShipData.ModuleUseResponse response = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.STEEL_PICKAXES, GemMineProcessor.DURABILITY_TAKEN * (1f - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));
                    if (response.modulefound) {
                        LocalMapScene.instance.GatherResources(this.tile.tileId, 0, "res_gem", 3, 1, 1, response);
                    } else {
                        // Sturdy pickaxes are tried only when steel ones are missing, and lose
                        // half as much: 0.085 × 0.8 = 0.068.
                        response = Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(ShipData.SHIP_ADDON.STURDY_PICKAXES, GemMineProcessor.DURABILITY_TAKEN / 2f * (1f - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.TOOL_DURABILITY_SKILL_ID].getPercentageBasedOnLevelEffects()));
                        if (response.modulefound) {
                            // The gather arguments match the steel branch, so the gem yield does
                            // not depend on which pickaxe was used.
                            LocalMapScene.instance.GatherResources(this.tile.tileId, 0, "res_gem", 3, 1, 1, response);
                        }
                    }
                }
			});
		}

		public void GenerateScoutedItems() {
			this.scoutedItemContainer = new ResourceContainer(1);
			// Int Range(1, 3) returns 1 or 2, plus the gatherer level, so level 2 yields 3 or 4
			// gems.
			this.scoutedItemContainer.Add("res_gem", UnityEngine.Random.Range(1, 3) + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.GATHERER_SKILL_ID].level, ResourceLoader.GetMaxStackSize("res_gem"));
		}

		public GemMineProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
			// The scouted amount is rolled once per processor, here in the constructor.
			if (canScout()) {
				this.GenerateScoutedItems();
			}
			if (gemMineDescriptionPrefab == null) {
                gemMineDescriptionPrefab = (GameObject)Resources.Load("buildinginfo/gemMine", typeof(GameObject));
			}
		}
    }
