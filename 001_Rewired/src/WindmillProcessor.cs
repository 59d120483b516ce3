/*
 * Lets the player switch a windmill's flour and dye production on or off and see what each
 * produces. Each toggle flips its flag on the shared WindmillTileStruct. It then rebuilds the
 * option list through Refresh so the on/off labels update, and shows the matching explanation. The
 * explanation figures scale with building level, and the descriptor reuses the generic production
 * display prefab.
 */
using UnityEngine;

using TMPro;

using UnityEngine.UI;

public class WindmillProcessor: BuildingProcessor, BuildingProcessor.BuildingInteractor {

    public static GameObject windmillDescPrefab;

    /// <summary>
    /// Same object as tile, cast once in the constructor; getBuildingOptions casts tile again
    /// instead of reading this field.
    /// </summary>
    WindmillTileStruct windmillTile;

    public new BuildingOptionList getBuildingOptions() {
        BuildingOptionList bol = new BuildingOptionList(FormatTitle(tile), tile);
        bol.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, string.Format(TranslationHandler.Translate("flour_production_status"), (tile as WindmillTileStruct).flourProductionTurnedOn ? TranslationHandler.Translate("on") : TranslationHandler.Translate("off")), ToggleFlour, ExplainFlour));
        bol.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.RESOURCE_SLIDER, "res_flour", null, null, false, true));
        bol.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, string.Format(TranslationHandler.Translate("dye_production_status"), (tile as WindmillTileStruct).dyeProductionTurnedOn ? TranslationHandler.Translate("on") : TranslationHandler.Translate("off")), ToggleDyes, ExplainDyes));
        bol.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.RESOURCE_SLIDER, "res_dyes", null, null, false, true));
        return bol;
    }

    public void ToggleFlour() {
        windmillTile.flourProductionTurnedOn = !windmillTile.flourProductionTurnedOn;
        // The refresh runs before the explanation, so the list and the message both reflect the
        // new state.
        BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
        ExplainFlour();
    }

    public void ToggleDyes() {
        windmillTile.dyeProductionTurnedOn = !windmillTile.dyeProductionTurnedOn;
        BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
        ExplainDyes();
    }

    public void ExplainFlour() {
        // The title names the next action, so a production that is running reads as turn off. Both
        // figures grow linearly with level: level 0 gives 7 and 2, and level 2 gives 21 and 6.
        ExplainAction(string.Format(windmillTile.flourProductionTurnedOn ? TranslationHandler.Translate("turn_item_production_off") : TranslationHandler.Translate("turn_item_production_on"), TranslationHandler.Translate("res_flour")), string.Format(TranslationHandler.Translate("flour_production_description"), 7 * (tile.buildingLevel + 1), (tile.buildingLevel + 1) * 2));
    }

    public void ExplainDyes() {
        // Works like the flour text but with 3 per level step: level 1 gives 6 and 4.
        ExplainAction(string.Format(windmillTile.dyeProductionTurnedOn ? TranslationHandler.Translate("turn_item_production_off") : TranslationHandler.Translate("turn_item_production_on"), TranslationHandler.Translate("res_dyes")), string.Format(TranslationHandler.Translate("dye_production_description"), 3 * (tile.buildingLevel + 1), (tile.buildingLevel + 1) * 2));
    }

    public new GameObject getDescriptor() {
        GameObject descriptor = IxnenexPoolManager.Create(WindmillProcessor.windmillDescPrefab);
        descriptor.GetComponentInChildren<ProductionBuildingDisplay>().Init(FormatTitle(tile), tile.getGoodsProduced());
        return descriptor;
    }

    public WindmillProcessor(IslandTileStruct relatedStruct): base(relatedStruct) {
        // A struct of another type leaves this null, and the toggles and explanations read it.
        windmillTile = relatedStruct as WindmillTileStruct;
        if(WindmillProcessor.windmillDescPrefab == null) {
            WindmillProcessor.windmillDescPrefab = (GameObject)Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject));
        }
    }

}
