/*
 * Builds the interaction menu for a carrot tile and carries out its choices. getBuildingOptions
 * may add a one-time friendship reward, then adds either a song action or a countdown notice,
 * depending on the tile's daysLeft. StartSinging sets daysLeft to 3 and passes the tile id to the
 * scene. ReceiveSeed adds session flag "S4", which stops the reward from being offered again. The
 * descriptor prefab is loaded once into a static field that all instances share.
 */
using System;
using UnityEngine;
using TMPro;

public class CarrotProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor {
    public static GameObject carrotDescPrefab;

		public BuildingProcessor.BuildingOptionList getBuildingOptions() {
			var carrotOptions = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate("ixnenex_carrot"), tile);
			var playerSession = Profile.getInstance().activeSession;

			// The reward needs a campaign session that does not yet carry "S4".
			if(!playerSession.hasFlag("S4") && playerSession.isCampaign()) {
				var factionName = "ixnenex_carrot";
				var carrot = playerSession.currentMap.factions.availableFactions[factionName];
				// relationshipLevel at or above the tier count means every tier is reached: with 3
				// tiers, level 3 qualifies and level 2 does not.
				if(carrot.relationshipLevel >= carrot.relationshipTiers.Count) {
					carrotOptions.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("friendship_award"), ReceiveSeed, ShowSomethingForYou));
				}
			}

			if ((this.tile as CarrotTileStruct).daysLeft == 0) {
				carrotOptions.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_carrot_song"), StartSinging, ShowTip));
			} else {
				// This entry has no callback. With daysLeft 2, "come_back_in_x_days" is formatted
				// with 2.
				carrotOptions.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, string.Format(TranslationHandler.Translate("come_back_in_x_days"), (this.tile as CarrotTileStruct).daysLeft)));
			}

			return carrotOptions;
		}

		public void ShowTip() {
			BuildingInteractionMenu.activeMenu.ShowCharacter("carrot", TranslationHandler.Translate("carrot_let_me_sing"));
		}

        public void ShowSomethingForYou() {
			BuildingInteractionMenu.activeMenu.ShowCharacter("carrot", TranslationHandler.Translate("carrot_something_for_you"));
		}

        public void ReceiveSeed() {
			// The two CloseMenu calls are nested, so the flag is added and the award dialog shown
			// only after both closes finish. The item menu opens from the dialog's button
			// callback.
			BuildingInteractionMenu.activeMenu.CloseMenu(() => {
				BuildingInteractionMenu.activeMenu.CloseMenu(() => {
					Profile.getInstance().activeSession.flagList.Add("S4");
					LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("carrot", TranslationHandler.Translate("ixnenex_carrot"), TranslationHandler.Translate("carrot_seed_award"), TranslationHandler.Translate("button_thank_you_generic"), () => {
						LocalMapScene.instance.itemMenu.Show(LocalMapScene.instance.itemMenu.seed4Sprite);
					});
				});
			});
		}

        public GameObject getDescriptor() {
			var obj = IxnenexPoolManager.Create(carrotDescPrefab);
			obj.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("ixnenex_carrot");
			return obj;
		}

		public void StartSinging() {
			BuildingInteractionMenu.activeMenu.CloseMenu(() => {
				(this.tile as CarrotTileStruct).daysLeft = 3;
				// daysLeft is already 3 when the song starts, so reopening the menu shows the
				// countdown instead of the song action.
				LocalMapScene.instance.StartCarrotSong(this.tile.tileId);
			});
		}

		public CarrotProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
			// The first instance loads the prefab from Resources, and later instances reuse the
			// cached reference.
			if (carrotDescPrefab == null) {
                carrotDescPrefab = (GameObject)Resources.Load("buildinginfo/carrot", typeof(GameObject));
			}
		}
    }
