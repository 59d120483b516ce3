/*
 * Shows a gem quarry's production. The menu holds a single res_gem resource slider with no
 * actions. The descriptor fills the generic production display with the tile's formatted title and
 * produced goods. The display prefab is loaded once into this class's static field and reused by
 * later instances.
 */
using UnityEngine;
using TMPro;

public class GemQuarryProcessor : BuildingProcessor,
		BuildingProcessor.BuildingInteractor {
    public static GameObject gemQuarryDescPrefab;

		public BuildingProcessor.BuildingOptionList getBuildingOptions() {
            var quarryOptions = new BuildingProcessor.BuildingOptionList(BuildingProcessor.FormatTitle(tile), tile);

			quarryOptions.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.RESOURCE_SLIDER, "res_gem", null, null, false, true));

			return quarryOptions;
		}

        public GameObject getDescriptor() {
			var obj = IxnenexPoolManager.Create(gemQuarryDescPrefab);
			obj.GetComponentInChildren<ProductionBuildingDisplay>().Init(BuildingProcessor.FormatTitle(this.tile), this.tile.getGoodsProduced());
			return obj;
		}
		public GemQuarryProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
			if (gemQuarryDescPrefab == null) {
                gemQuarryDescPrefab = (GameObject)Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject));
			}
		}
    }
