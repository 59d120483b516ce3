/*
 * Builds the ship shop menu. Abandoned shops show only a disabled notice. Active shops offer ship
 * purchase and, when a quest is proposed, a delivery order. The proposed quest and duplicate
 * tracker are static, so all ship shops share one offer. A new offer is generated in the
 * constructor when canHaveQuest allows, and the faction's relationship level decides what to ask
 * for.
 */
using UnityEngine;

public class ShipShopProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    private static DuplicateQuestTracker questTracker = new DuplicateQuestTracker();
    /// <summary>
    /// Shared across all ship shop instances; each constructor call that passes canHaveQuest may
    /// replace or clear it.
    /// </summary>
    public static QuestGenerator.Quest proposedQuest = null;

    public static GameObject shipShopDescPrefab = null;

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        // tile is assumed to be a ShipVendorTileStruct; the abandoned flag picks both the title
        // and the options.
        bool abandoned = (tile as ShipVendorTileStruct).abandoned;
        BuildingProcessor.BuildingOptionList result = new BuildingProcessor.BuildingOptionList(abandoned ? TranslationHandler.Translate("abandoned_shipshop") : TranslationHandler.Translate("ixnenex_shipshop"), this.tile);
        if(abandoned)
        {
            result.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.CANCEL, TranslationHandler.Translate("building_abandoned"), null, null, true));
        }
        else
        {
            result.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.STORE, TranslationHandler.Translate("start_ship_purchase"), new BuildingProcessor.BuildingOption.Callback(this.StartPurchase)));
            if (proposedQuest != null)
            {
                // While a quest from this tile is active or the quest slots are full, a disabled
                // "complete quest first" entry stands in for the offer.
                if (!Profile.getInstance().activeSession.HasQuest(tile.islandId, tile.tileId) && Profile.getInstance().activeSession.CanAddQuest())
                {
                    result.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("resource_delivery_order"), new BuildingProcessor.BuildingOption.Callback(this.OfferQuest)));
                }
                else
                {
                    result.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("complete_quest_first"), null, null, true, false));
                }
            }
        }
        return result;
    }

    private void StartPurchase()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => { LocalMapScene.instance.OpenShipStore(this.tile.tileId); }));
    }

    public GameObject getDescriptor()
    {
        GameObject descriptor = IxnenexPoolManager.Create(shipShopDescPrefab, Vector3.zero, Quaternion.identity);
        bool abandoned = (tile as ShipVendorTileStruct).abandoned;
        descriptor.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = abandoned ? TranslationHandler.Translate("abandoned_shipshop") : TranslationHandler.Translate("ixnenex_shipshop");
        return descriptor;
    }

    public ShipShopProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        if(ShipShopProcessor.shipShopDescPrefab == null)
        {
            ShipShopProcessor.shipShopDescPrefab = Resources.Load("buildinginfo/shipShop", typeof(GameObject)) as GameObject;
        }

        if (canHaveQuest(ShipShopProcessor.proposedQuest, ShipShopProcessor.questTracker))
        {
            GameMap map = Profile.getInstance().activeSession.currentMap;

            // The tracker is updated before the faction check, so it records this island and
            // session even when no quest ends up proposed.
            questTracker.lastProposedIslandId = Profile.getInstance().activeSession.islandId;
            questTracker.lastSession = Profile.getInstance().activeSession;

            // If the tile's faction is missing from the map, proposedQuest keeps whatever value it
            // had before.
            if (map.factions.availableFactions.ContainsKey(this.tile.getFactionKey()))
            {
                FactionRelationship.Faction details = map.factions.availableFactions[this.tile.getFactionKey()];
                // Relationship level 0 asks for 30 wood and level 1 for 50 lumber, both delivered
                // back to this same tile. Any higher level clears the offer.
                if (details.relationshipLevel == 0)
                {
                    ShipShopProcessor.proposedQuest = QuestGenerator.GenerateFetchQuest(tile.islandId, tile.tileId, tile.islandId, tile.tileId, QuestGenerator.COMPLEXITY.BASIC, new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_wood", 30) });
                }
                else if (details.relationshipLevel == 1)
                {
                    ShipShopProcessor.proposedQuest = QuestGenerator.GenerateFetchQuest(tile.islandId, tile.tileId, tile.islandId, tile.tileId, QuestGenerator.COMPLEXITY.BASIC, new ResourceContainer.StoredItem[] { new ResourceContainer.StoredItem("res_lumber", 50) });
                }
                else
                {
                    ShipShopProcessor.proposedQuest = null;
                }
            }
        }
    }

    public void OfferQuest()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() =>
        {
            // Shows the shared static quest, which a later-constructed ship shop may have
            // replaced.
            LocalMapScene.instance.questWindow.Show(proposedQuest);
        }));
    }

}
