/*
 * Lets the player turn a forge's iron ingot and glass production on or off. getBuildingOptions
 * reads both flags from the tile. For each product it shows a toggle entry with its on/off status
 * and a resource slider. Each toggle flips its flag, rebuilds the menu so the status text updates,
 * then shows the explanation for the new state. The explanation figures scale with buildingLevel.
 */
using System;
using UnityEngine;
using TMPro;

public class ForgeProcessor : BuildingProcessor,
		BuildingProcessor.BuildingInteractor {
    public static GameObject forgeDescPrefab;
	/// <summary>
	/// Cast once in the constructor from the tile struct, so the toggles write the tile's
	/// production flags directly.
	/// </summary>
	ForgeTileStruct forgeTile;

		public BuildingProcessor.BuildingOptionList getBuildingOptions() {
            var forgeOptions = new BuildingProcessor.BuildingOptionList(BuildingProcessor.FormatTitle(tile), tile);

			// The status label is read from the flag when the list is built, so it changes only
			// after a Refresh.
			forgeOptions.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.MINE, String.Format(TranslationHandler.Translate("iron_ingot_production_status"), this.forgeTile.ingotProductionOn ? TranslationHandler.Translate("on") : TranslationHandler.Translate("off")), this.ToggleIron, this.ExplainIron));
			forgeOptions.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.RESOURCE_SLIDER, "res_iron_ingot", null, null, false, true));

			forgeOptions.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.REFUEL, String.Format(TranslationHandler.Translate("glass_production_status"), this.forgeTile.glassProductionOn ? TranslationHandler.Translate("on") : TranslationHandler.Translate("off")), this.ToggleGlass, this.ExplainGlass));
			forgeOptions.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.RESOURCE_SLIDER, "res_glass", null, null, false, true));

			return forgeOptions;
		}

        public GameObject getDescriptor() {
			var obj = IxnenexPoolManager.Create(forgeDescPrefab);
			obj.GetComponentInChildren<ProductionBuildingDisplay>().Init(BuildingProcessor.FormatTitle(this.tile), this.tile.getGoodsProduced());
			return obj;
		}

		public void ToggleGlass() {
			this.forgeTile.glassProductionOn = !this.forgeTile.glassProductionOn;
			// Refresh must come after the flip; refreshing first would rebuild the list with the
			// old status.
			BuildingInteractionMenu.activeMenu.Refresh(this.getBuildingOptions());
			this.ExplainGlass();
		}

		public void ToggleIron() {
			this.forgeTile.ingotProductionOn = !this.forgeTile.ingotProductionOn;
			BuildingInteractionMenu.activeMenu.Refresh(this.getBuildingOptions());
			// ExplainIron reads the flag after the flip, so it offers the reverse of the new
			// state: just turned on, it prompts to turn off.
			this.ExplainIron();
		}
		public ForgeProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
			forgeTile = (relatedStruct as ForgeTileStruct);
			if (forgeDescPrefab == null) {
				// Shares the generic production display prefab path, cached in this class's own
				// static field.
				forgeDescPrefab = (GameObject)Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject));
			}
		}
		/// <summary>
		/// The description gets (level + 1) × 2 and (level + 1): level 0 gives 2 and 1, level 2
		/// gives 6 and 3.
		/// </summary>
		public void ExplainIron() {
			this.ExplainAction(
				String.Format(this.forgeTile.ingotProductionOn ? TranslationHandler.Translate("turn_item_production_off") : TranslationHandler.Translate("turn_item_production_on"), TranslationHandler.Translate("res_iron_ingot")),
				String.Format(TranslationHandler.Translate("iron_ingot_production_description"), (this.tile.buildingLevel + 1) * 2, (this.tile.buildingLevel + 1))
			);
		}
		/// <summary>
		/// Glass uses factors 5 and 2 instead: level 1 gives 10 and 4.
		/// </summary>
		public void ExplainGlass() {
			this.ExplainAction(
				String.Format(this.forgeTile.glassProductionOn ? TranslationHandler.Translate("turn_item_production_off") : TranslationHandler.Translate("turn_item_production_on"), TranslationHandler.Translate("res_glass")),
				String.Format(TranslationHandler.Translate("glass_production_description"),  (this.tile.buildingLevel + 1) * 5, (this.tile.buildingLevel + 1) * 2)
			);
		}
    }
