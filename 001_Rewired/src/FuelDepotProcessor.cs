/*
 * Sells fuel for the first ship in the session at the tile's costPerFuel. getBuildingOptions
 * prices a full refill as costPerFuel times fuel needed, then offers bankruptcy, spend-all, a full
 * and half refuel, or a full-tank notice, depending on gold. Each purchase method records an
 * achievement and rechecks the price against gold. It then charges, fills the ship, plays the
 * shared recharge effect and closes the menu without a callback. Bankruptcy closes the menu, then
 * sends a defeat message on the game-state channel.
 */
using System;
using UnityEngine;
using TMPro;

public class FuelDepotProcessor : BuildingProcessor,
		BuildingProcessor.BuildingInteractor {
	public static GameObject fuelDepotDesc;
	private const int FUEL_PARTICLE_AMOUNT = 6;

		public BuildingProcessor.BuildingOptionList getBuildingOptions() {
			var campfireOptions = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate("fuel_depot_welcome_header"), tile);
			// ships[0] is used as the player ship here and in every purchase method.
			ShipData playerShip = Profile.getInstance().activeSession.ships[0];

			int cost = (tile as FuelDepotTileStruct).costPerFuel * playerShip.getFuelNeeded();

			if (playerShip.needsFuel()) {
				// Bankruptcy is offered only when the tank is empty and gold cannot buy even one
				// unit, for example 4 gold at costPerFuel 5. Its label shows half the full cost.
				if (!playerShip.hasFuel() && Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) < (tile as FuelDepotTileStruct).costPerFuel) {
					campfireOptions.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.POWER, String.Format(TranslationHandler.Translate("action_declare_bankrupcy"), (int)Mathf.Round(cost / 2.0f)), this.DeclareBankrupcy));
				} else if (Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) <= (int)Mathf.Round(cost / 2.0f)) {
					campfireOptions.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.POWER, String.Format(TranslationHandler.Translate("action_refuel_all_you_can")), this.RefuelAllYouCan));	
				} else {
					campfireOptions.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.POWER, String.Format(TranslationHandler.Translate("action_refuel"), cost), this.Refuel));
					// Mathf.Round rounds halves to even, so a cost of 1 gives Round(0.5) = 0 and
					// no half option is shown.
					if (((int)Mathf.Round(cost / 2.0f)) > 0) {
						campfireOptions.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.POWER, String.Format(TranslationHandler.Translate("action_refuel_half"), (int)Mathf.Round(cost / 2.0f)), this.RefuelHalf));
					}
				}
			} else {
				campfireOptions.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.POWER, TranslationHandler.Translate("already_full_fuel")));
			}

			return campfireOptions;
		}

        public GameObject getDescriptor() {
			var obj = IxnenexPoolManager.Create(fuelDepotDesc);
			obj.GetComponentInChildren<RefuelStationInfoDisplay>().Init(TranslationHandler.Translate("ixnenex_fueldepot"), (tile as FuelDepotTileStruct).costPerFuel);
			return obj;
		}
        public FuelDepotProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
			if (fuelDepotDesc == null) {
                fuelDepotDesc = (GameObject)Resources.Load("buildinginfo/fuelDepot", typeof(GameObject));
			}
        }

        public void Refuel() {
			AchievementWrapper.Complete(AchievementWrapper.AType.FUELED_A_SHIP);
			ShipData playerShip = Profile.getInstance().activeSession.ships[0];
			var cost = (tile as FuelDepotTileStruct).costPerFuel * playerShip.getFuelNeeded();

			// The price is checked again at purchase time. When gold is short nothing is charged,
			// but the menu still closes.
			if (cost <= Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD)) {
				Profile.getInstance().activeSession.resources.ChangeMoneyBy(-cost);
				playerShip.TotalRefill();
                PlayRechargeAnim(FuelDepotProcessor.FUEL_PARTICLE_AMOUNT);
			}
			
			BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
        }
        public void RefuelAllYouCan() {
			AchievementWrapper.Complete(AchievementWrapper.AType.FUELED_A_SHIP);
			ShipData playerShip = Profile.getInstance().activeSession.ships[0];

			// Proceeds only when half the cost is at or above current gold, which is the case in
			// which the menu offered this action.
			if((int)Mathf.Round((tile as FuelDepotTileStruct).costPerFuel * playerShip.getFuelNeeded() / 2.0f) >= Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD)) {
				// Gold is divided as an integer before the float conversion: 7 gold at 3 per unit
				// gives 2.
				float amountOfFuelWeCanSpendOn = Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) / (tile as FuelDepotTileStruct).costPerFuel;
				// The whole balance is charged, whatever unit count the division produced.
				Profile.getInstance().activeSession.resources.ChangeMoneyBy(-Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));

				playerShip.AddFuel(amountOfFuelWeCanSpendOn);
				PlayRechargeAnim(FuelDepotProcessor.FUEL_PARTICLE_AMOUNT / 2);
			}
			BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
        }
        public void RefuelHalf() {
			AchievementWrapper.Complete(AchievementWrapper.AType.FUELED_A_SHIP);
			ShipData playerShip = Profile.getInstance().activeSession.ships[0];
			// Uses the same rounded half price as the menu. The ship then gets half its needed
			// fuel as a float: 5 needed adds 2.5.
			int cost = (int)Mathf.Round((tile as FuelDepotTileStruct).costPerFuel * playerShip.getFuelNeeded() / 2.0f);

			if (cost <= Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD)) {
				Profile.getInstance().activeSession.resources.ChangeMoneyBy(-cost);
				playerShip.AddFuel(playerShip.getFuelNeeded() / 2.0f);
				// Partial refuels pass 6 / 2 = 3 particles, and full refuels pass 6.
				PlayRechargeAnim(FuelDepotProcessor.FUEL_PARTICLE_AMOUNT / 2);
			}

			BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
		}
		public void DeclareBankrupcy() {
			BuildingInteractionMenu.activeMenu.CloseMenu(() => {
				// Sent only after the menu finishes closing.
				SingletonTemplate<ObserverEngine>.instance.SendGameMessage("GAME_STATE", new ObserverEngine.ObserverMessage("GAME_DEFEAT"));
			});
		}
		/// <summary>
		/// Moves the tutorial from FUEL_THE_SHIP to GET_GUILD_TASK_WAIT and plays the charge-up
		/// sound. It then flies particleAmount fuel objects from the fuel depot tile's object
		/// toward the UI fuel panel.
		/// </summary>
		public static void PlayRechargeAnim(int particleAmount) {
			// Every paid refuel ends here, which is the tutorial's first task.
			Profile.getInstance().activeSession.AdvanceStep(GameSession.TUTORIAL_STEP.FUEL_THE_SHIP, GameSession.TUTORIAL_STEP.GET_GUILD_TASK_WAIT);
			MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.chargeUpSound, 0.95f, 1.05f, 0.25f, true);
			GameObject fuelDepotButton = LocalMapScene.instance.islandRenderer.getTileWithType("ixnenex_fueldepot");
			EffectDirector.activeDirector.FlyUpObject(EffectDirector.activeDirector.flyingFuelPrefab, MusicHolder.instance.chargeUpParticleCollisionSound, 1.0f, fuelDepotButton, EffectDirector.activeDirector.uiFuelPanel, particleAmount);
		}
    }
