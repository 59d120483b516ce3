/*
 * Builds the interaction menu, descriptor panel and tooltips for the mansion tile, reading the
 * tile struct given to the constructor as a MansionTileStruct. getBuildingOptions picks which
 * actions appear from the island's ownership and the first ship's fuel state. Build, expand and
 * storage actions close the active BuildingInteractionMenu and do their work in its close
 * callback, while Refuel applies its effects first and then closes without a callback. The
 * expansion price comes from getStepCosts keyed by mansionTile.partsBought, so the tooltip and the
 * purchase use the same figure.
 */
using UnityEngine;

public class MansionProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor {

	/// <summary>
	/// Static, so every instance shares it; only the first constructor that finds it null loads it.
	/// </summary>
	public static GameObject mansionDescPrefab;
	public MansionTileStruct mansionTile;

	public MansionProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
		// The tile must be a MansionTileStruct: the as-cast leaves mansionTile null otherwise, and
		// the members below that read it would then throw.
		mansionTile = relatedStruct as MansionTileStruct;
		if(mansionDescPrefab == null){
			mansionDescPrefab = (GameObject) Resources.Load("buildinginfo/mansion", typeof(GameObject));
		}
	}

	/// <summary>
	/// A player-owned island gets build, expand and item-exchange options, plus refuel only when
	/// ship 0 needs fuel; any other ownership gets a single purchase option instead.
	/// </summary>
	public BuildingOptionList getBuildingOptions() {
		//Cold Wildcards [XRef mansion]
		BuildingOptionList mansionOptions = new BuildingOptionList(TranslationHandler.Translate("ixnenex_mansion"), tile);
		//Open build menu

		if(Profile.getInstance().activeSession.currentMap.islands[mansionTile.islandId].ownership == IslandMapStruct.Ownership.ByPlayer){
			// Each option takes an icon, a label, the action to run and, where given, a tooltip
			// callback.
			mansionOptions.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.BUILD, TranslationHandler.Translate("build_mansion"), BuildMansion, ShowBuildMansionTooltip));
			//Open upgrade menu
			mansionOptions.options.Add(
				new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("expand_mansion"), UpgradeMansion, ShowMansionUpgradeCostTooltip)
			);
			//Open storage
			mansionOptions.options.Add(
				new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_item_exchange"), StartExchange)
			);

			//Init refuel, if shit low ;_;
			if(Profile.getInstance().activeSession.ships[0].needsFuel()){
				// The refuel label's placeholder is filled with 0.
				mansionOptions.options.Add(
					new BuildingOption(BuildingOption.ICON_TYPE.POWER, string.Format(TranslationHandler.Translate("action_refuel"), 0), Refuel)
				);
			}
		} else {
			// This option needs no mansion state and only opens island management.
			mansionOptions.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("purchase_island"), ()=>{
				LocalMapScene.instance.sceneControls.OpenIslandManagement();
			}));
		}

		return mansionOptions;
	}

	/// <summary>
	/// Refills ship 0 at once, then plays the sound and fuel effect from the rendered mansion tile
	/// to the UI fuel panel.
	/// </summary>
	public void Refuel(){
		
		//Complete refill of ship
		Profile.getInstance().activeSession.ships[0].TotalRefill();
		//Play a nice sound once
		MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.chargeUpSound, 0.95f, 1.05f, 0.25f, true);
		
		//Fly it to the boat
		GameObject mansionBuilding = LocalMapScene.instance.islandRenderer.getTileWithType("ixnenex_mansion");
		EffectDirector.activeDirector.FlyUpObject(EffectDirector.activeDirector.flyingFuelPrefab, MusicHolder.instance.chargeUpParticleCollisionSound, 1f, mansionBuilding, EffectDirector.activeDirector.uiFuelPanel, 8, 1f);
		
		// Closes without a callback because the refill has already been applied above.
		BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();
	}

	public GameObject getDescriptor() {
		GameObject descObj = IxnenexPoolManager.Create(mansionDescPrefab, Vector3.zero, Quaternion.identity);
		// The panel shows the mansion's inventory under the translated mansion name.
		descObj.GetComponentInChildren<StorageInfoDisplay>().Init(mansionTile.inventory, TranslationHandler.Translate("ixnenex_mansion"));
		return descObj;
	}

	public void Upgrade(){
		BuildingInteractionMenu.activeMenu.CloseMenu(delegate(){

		});
	}

	/// <summary>
	/// The price calculation method for mansionGrounds.
	/// </summary>
	public static ResourceCostHint.ResourceCostRecord[] getStepCosts(int step){
		// One gold record of 5000 per step, e.g. step 3 costs 15000 gold and step 0 costs 0.
		return new ResourceCostHint.ResourceCostRecord[]{
			new ResourceCostHint.ResourceCostRecord(5000*step, ResourceCostHint.ResourceCostRecord.resType.resource, "gold")
		};
	}

	public void UpgradeMansion(){
		//Close menu
		BuildingInteractionMenu.activeMenu.CloseMenu(delegate{
		
			Profile p = Profile.getInstance();
			// Costs are fixed here, before LevelUp runs, so the charge is the price of the step
			// the tooltip showed.
			ResourceCostHint.ResourceCostRecord[] costs = getStepCosts(mansionTile.partsBought);
			//if player can afford it...
			
			if(ResourceCostHint.CanAfford(costs, p.activeSession.resources, p.activeSession.getPlayerShip().mainShipContainer)){
				//Increase size, show new size
				mansionTile.LevelUp();
				//Scale the main boat collision and island platform
				LocalMapScene.instance.islandRenderer.rightBorder += 32;
				//Subtract resources
				ResourceCostHint.Purchase(costs, p.activeSession.resources, p.activeSession.getPlayerShip().mainShipContainer);

				//Now what if we send a message to update these mansion things? Maybe there are tiles we shouldn't be able to build unless a specific tile is present
				ObserverEngine.ObserverMessage msg = new ObserverEngine.ObserverMessage("mansion_expanded");
				// Sent only after a successful purchase, on the "mansion_updates" channel, so
				// listeners see the expanded state.
				ObserverEngine.instance.SendGameMessage("mansion_updates", msg);
			} else {
				// When the player can't afford it nothing changes; only the toast is shown.
				ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_mansion_expansion"), false);
			}
		});
	}

	public void BuildMansion(){
		// The planner starts only after the menu has finished closing.
		BuildingInteractionMenu.activeMenu.CloseMenu(delegate{
			//Go to Mansion planner
			LocalMapScene.instance.StartMansionPlanning();
		});
	}

	public void ShowBuildMansionTooltip(){
		ExplainAction(TranslationHandler.Translate("build_mansion"), TranslationHandler.Translate("build_mansion_desc"));
	}

	public void ShowMansionUpgradeCostTooltip(){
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
		// Uses the same step cost as UpgradeMansion and the same two stores it checks and charges:
		// session resources and the player ship's main container.
		costHint.Init(TranslationHandler.Translate(tile.buildingType), TranslationHandler.Translate("expand_mansion_grounds"), getStepCosts(mansionTile.partsBought), Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
	}

	private void StartExchange(){
		BuildingInteractionMenu.activeMenu.CloseMenu(delegate{
			// Opens storage on the mansion's own inventory, the one the descriptor also shows.
			LocalMapScene.instance.OpenStorage(mansionTile.inventory, 0);
		});
	}
}
