/*
 * Builds the interaction menu and info panel for an alchemist building and lets the player switch
 * its apple juice and medicine production on and off. Each toggle flips a flag on the shared
 * AlchemistTileStruct, rebuilds the open menu from getBuildingOptions so the on/off labels update,
 * then shows the matching explanation. The descriptor prefab is loaded once into a static field
 * shared by all instances, and getDescriptor takes pooled copies of it.
 */
using TMPro;
using UnityEngine;

public class AlchemistProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    //alchemist description prefab
    public static GameObject alchemistDescPrefab = null;
    AlchemistTileStruct alchemistTile;
    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        // Options come in pairs: a status row whose click toggles production and whose second
        // handler explains it, then a resource slider row for the produced item.
        BuildingProcessor.BuildingOptionList list = new BuildingProcessor.BuildingOptionList(FormatTitle(tile), tile);

        list.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.LIQUIDS, string.Format(TranslationHandler.Translate("juice_production_status"),
            alchemistTile.appleJuiceProductionOn ? TranslationHandler.Translate("on") : TranslationHandler.Translate("off")), ToggleJuice, ExplainJuice, false, false));
        list.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.RESOURCE_SLIDER, "res_apple_juice", null, null, false, true));

        list.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.LIQUIDS, string.Format(TranslationHandler.Translate("medicine_production_status"),
            alchemistTile.medicineProductionOn ? TranslationHandler.Translate("on") : TranslationHandler.Translate("off")), ToggleMedicine, ExplainMedicine, false, false));
        list.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.RESOURCE_SLIDER, "res_medicine", null, null, false, true));
        return list;
    }
    public GameObject getDescriptor()
    {
        GameObject clone = IxnenexPoolManager.Create(alchemistDescPrefab, Vector3.zero, Quaternion.identity);
        clone.GetComponentInChildren<ProductionBuildingDisplay>().Init(FormatTitle(tile),tile.getGoodsProduced());

        return clone;
    }
    public void ToggleJuice()
    {
        alchemistTile.appleJuiceProductionOn = !alchemistTile.appleJuiceProductionOn;
        // Refresh runs before the explanation, so the menu already shows the new status when
        // ExplainJuice reads the flipped flag.
        BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
        ExplainJuice();
    }
    public void ToggleMedicine()
    {
        alchemistTile.medicineProductionOn = !alchemistTile.medicineProductionOn;
        BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
        ExplainMedicine();
    }
    public AlchemistProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        // relatedStruct must be an AlchemistTileStruct; otherwise the as-cast yields null and
        // every toggle, option list or explanation throws.
        alchemistTile = relatedStruct as AlchemistTileStruct;
        // Only the first instance loads the prefab; later instances reuse the static reference.
        if (alchemistDescPrefab == null)
        {
            alchemistDescPrefab = (GameObject)Resources.Load("buildinginfo/genericProductionBuildingDisplay", typeof(GameObject));
        }
    }

    public void ExplainMedicine()
    {
        // The title names the action a click would take next, so when production is on it offers
        // turning it off. Amounts grow with level: buildingLevel 2 fills the description with 6,
        // 3, 3, 3.
        ExplainAction(string.Format((alchemistTile.medicineProductionOn ? TranslationHandler.Translate("turn_item_production_off") : TranslationHandler.Translate("turn_item_production_on")), TranslationHandler.Translate("res_medicine")),
        string.Format(TranslationHandler.Translate("medicine_production_description"), (tile.buildingLevel+1)*2, tile.buildingLevel+1, tile.buildingLevel+1, tile.buildingLevel+1));
    }
    public void ExplainJuice()
    {
        // At buildingLevel 0 the juice description gets 3, 1, 1; at level 1 it gets 6, 2, 2.
        ExplainAction(string.Format((alchemistTile.appleJuiceProductionOn ? TranslationHandler.Translate("turn_item_production_off") : TranslationHandler.Translate("turn_item_production_on")), TranslationHandler.Translate("res_apple_juice")),
        string.Format(TranslationHandler.Translate("juice_production_description"), (tile.buildingLevel + 1)*3, tile.buildingLevel + 1, tile.buildingLevel + 1));
    }

}
