/*
 * Builds the ship workshop menu. It always offers a module upgrade and also offers the Yvo Ora
 * quest while a campaign hasn't completed it. Clicks close the menu before opening the upgrade
 * screen or quest window. The descriptor prefab is loaded once by the first constructor and
 * shared.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipWorkshopProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    public static GameObject shipWorkshopDescPrefab = null;
    private static DuplicateQuestTracker questTracker = new DuplicateQuestTracker();

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList result = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate("ixnenex_ship_workshop"), this.tile);

        // Offered while the campaign lacks flag "9", has no "yv1" quest yet and has a free quest
        // slot.
        if (ShipWorkshopProcessor.YvaOraQuestAvailable())
        {
            result.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("quest_8_name_menu"), new BuildingProcessor.BuildingOption.Callback(this.YvoOraQuestOffer), new BuildingProcessor.BuildingOption.HoverCallback(this.ExplainYvoOra)));
        }
        IslandMapStruct island = Profile.getInstance().activeSession.currentMap.islands[tile.islandId];

        // The upgrade option is added regardless of the quest state.
        result.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.ADD_MODULE, TranslationHandler.Translate("start_ship_upgrade"), new BuildingProcessor.BuildingOption.Callback(this.StartPurchase)));


        return result;
    }

    public static bool YvaOraQuestAvailable()
    {
        GameSession activeSession = Profile.getInstance().activeSession;
        return activeSession.isCampaign() && !activeSession.hasFlag("9") && activeSession.GetQuest("yv1") == null && activeSession.CanAddQuest();
    }

    private void StartPurchase()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() =>
        {
            // The upgrade screen lists exactly these ten add-on types for this tile, with shovels
            // among them.
            LocalMapScene.instance.OpenShipUpgrade(tile.tileId, new List<ShipData.SHIP_ADDON>() { ShipData.SHIP_ADDON.BOILER, ShipData.SHIP_ADDON.SAILS, ShipData.SHIP_ADDON.THRUSTERS, ShipData.SHIP_ADDON.FUEL, ShipData.SHIP_ADDON.LANTERNS, ShipData.SHIP_ADDON.SHOVELS, ShipData.SHIP_ADDON.SHARP_BLADES, ShipData.SHIP_ADDON.WINGS, ShipData.SHIP_ADDON.SUB_REPAIR_A, ShipData.SHIP_ADDON.SUB_REPAIR_B });
        }));
    }

    public GameObject getDescriptor()
    {
        GameObject descriptor = IxnenexPoolManager.Create(shipWorkshopDescPrefab, Vector3.zero, Quaternion.identity);
        descriptor.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = TranslationHandler.Translate("ixnenex_ship_workshop");
        return descriptor;
    }

    public ShipWorkshopProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        if (ShipWorkshopProcessor.shipWorkshopDescPrefab == null)
        {
            ShipWorkshopProcessor.shipWorkshopDescPrefab = Resources.Load("buildinginfo/shipWorkshop", typeof(GameObject)) as GameObject;
        }
    }

    private void YvoOraQuestOffer()
    {
        // A new quest is generated from the active session on each click; nothing is cached
        // between clicks.
        BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => { LocalMapScene.instance.questWindow.Show(QuestGenerator.GenerateYvoOraQuest(tile.islandId, tile.tileId, Profile.getInstance().activeSession)); }));
    }

    public void ExplainYvoOra()
    {
        // Hover text uses the "yvo" character rather than the uncle used by other buildings.
        BuildingInteractionMenu.activeMenu.ShowCharacter("yvo", TranslationHandler.Translate("quest_8_intro_menu"));
    }
}
