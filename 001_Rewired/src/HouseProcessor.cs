/*
 * Builds the house menu: hiring crew for gold, the quest tied to the "ian" character, and a travel
 * quest shared by all houses. The hire price is the tile's costToHire reduced by the captain's
 * recruiter skill percentage and cast to a byte. The menu, Hire and HireAllYouCan each compute it
 * the same way. Hiring spends gold, adds crew and sends one walking figure per hire from the house
 * tile to the docked ship. The travel quest is generated in the constructor into a static field,
 * and a static tracker passed to canHaveQuest governs when a new one is made.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class HouseProcessor :  BuildingProcessor, BuildingProcessor.BuildingInteractor
{

    /// <summary>
    /// Shared by every house; the constructor records the island id and session of the last
    /// generated quest here for canHaveQuest.
    /// </summary>
    private static DuplicateQuestTracker questTracker = new DuplicateQuestTracker();

    /// <summary>
    /// A single proposed travel quest for all houses, replaced only when the constructor's
    /// canHaveQuest check passes.
    /// </summary>
    public static QuestGenerator.Quest proposedQuest = null;
    /// <summary>
    /// Holds the house descriptor prefab, loaded once by the constructor.
    /// </summary>
    public static GameObject giantDescPrefab = null;

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        bool isAbandoned = ((HouseTileStruct)tile).abandoned;
        string buildingDescription = isAbandoned ? TranslationHandler.Translate("abandoned_house") : TranslationHandler.Translate("house_welcome_header");  
        BuildingProcessor.BuildingOptionList menu = new BuildingProcessor.BuildingOptionList(buildingDescription, this.tile);

        // An abandoned house gets only a notice option and returns early, so it never offers
        // hiring or quests.
        if (isAbandoned)
        {
            menu.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.CANCEL, TranslationHandler.Translate("building_abandoned"), null, null, true, false));
            return menu;
        }

        ShipData playerShip = Profile.getInstance().activeSession.getPlayerShip();

        // Example: costToHire 40 with a skill percentage of 0.25 gives 40 * 0.75 = 30. Any
        // fraction is dropped by the byte cast.
        byte finalCost = (byte)((((HouseTileStruct)tile).costToHire * (1.0f - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.RECRUITER_SKILL_ID].getPercentageBasedOnLevelEffects())));

        // Free crew slots; zero or fewer means no hiring options are offered.
        int spaces = playerShip.maxCrew - playerShip.crew;

        int playerFunds = Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);

        if (IanQuestAvailable(tile))
        {
            menu.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.RECRUIT, TranslationHandler.Translate("quest_11_name"), delegate ()
            {
                MenuManager.OnActionCallback action = delegate ()
                {
                    LocalMapScene.instance.questWindow.Show(QuestGenerator.GenerateIanQuest(tile.islandId, tile.tileId, Profile.getInstance().activeSession));
                };
                BuildingInteractionMenu.activeMenu.CloseMenu(action);
            }, new BuildingProcessor.BuildingOption.HoverCallback(IanQuestIntro), false, false));
        }

        // Hiring options need at least one free slot and enough gold for a single hire.
        if (spaces > 0 && finalCost <= playerFunds)
        {

            // The hire-all label shows every free slot when all can be paid, otherwise as many as
            // the gold covers. Example: cost 30, 4 slots and 100 gold gives 120 > 100, so perhire
            // = 100 / 30 = 3 at 90 gold.
            if (finalCost * spaces <= playerFunds)
            {
                menu.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.RECRUIT, string.Format(TranslationHandler.Translate("action_hire_all"), spaces, finalCost * spaces), delegate ()
                {
                    HireAllYouCan();
                }, new BuildingProcessor.BuildingOption.HoverCallback(ExplainHumans), false, false));
            }
            else
            {
                int perhire = playerFunds / finalCost;
                menu.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.RECRUIT, string.Format(TranslationHandler.Translate("action_hire_all"), perhire, finalCost * perhire), delegate ()
                {
                    HireAllYouCan();
                }, new BuildingProcessor.BuildingOption.HoverCallback(ExplainHumans), false, false));
            }

            menu.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.RECRUIT, string.Format(TranslationHandler.Translate("action_hire_one"), finalCost), delegate ()
            {
                Hire();
            }, new BuildingProcessor.BuildingOption.HoverCallback(ExplainHumans), false, false));
        }
        else
        {
            // Reports the failed condition with gold checked first, so a player with neither gold
            // nor free slots sees the gold notice.
            if (finalCost > Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD))
            {
                menu.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.RECRUIT, TranslationHandler.Translate("no_gold"), null, null, true, false));
            }
            else
            {
                menu.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.RECRUIT, TranslationHandler.Translate("no_place_for_crew"), null, null, true, false));
            }
        }

        // The travel quest appears only when the ian quest does not. It is enabled only if this
        // tile has no active quest and the session can take another.
        if (!IanQuestAvailable(tile) && proposedQuest != null)
        {
            if(!Profile.getInstance().activeSession.HasQuest(tile.islandId, tile.tileId) && Profile.getInstance().activeSession.CanAddQuest())
            {
                menu.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("take_tourist_onboard"), new BuildingProcessor.BuildingOption.Callback(OfferQuest), null, false, false));
            }
            else
            {
                menu.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("complete_quest_first"), null, null, true, false));
            }
        }

        return menu;
    }

    public void Hire()
    {
        // Recomputes the price exactly as the menu does, so the charge matches the label the
        // player clicked.
        byte finalCost = (byte)((((HouseTileStruct)tile).costToHire * (1.0f - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.RECRUITER_SKILL_ID].getPercentageBasedOnLevelEffects())));
        ShipData playerShip = Profile.getInstance().activeSession.getPlayerShip();
        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound, 1f, 1f, 0.15f, true, false, false, false, 0.1f);
        Profile.getInstance().activeSession.resources.ChangeMoneyBy(-finalCost);
        playerShip.AddCrew(1);
        // Walks from the house tile to the docked ship. The figure starts at the path's first
        // waypoint, and its completion callback returns it to the pool.
        GameObject buildingTile = LocalMapScene.instance.islandRenderer.getTileWithType("ixnenex_house");
        List<Waypoint> path = LocalMapScene.instance.islandRenderer.waypointConnector.GetPathTo(buildingTile, LocalMapScene.instance.dockingShip.gameObject, false, "");
        LocalMapScene.instance.crewRenderer.CreateCustomer(path, path[0].transform.position, (GameObject obj) =>
        {
            IxnenexPoolManager.Return(obj);
        });
        // Rebuilds the options from the new gold and crew values so the menu stays open for
        // further hires.
        BuildingInteractionMenu.activeMenu.Refresh(getBuildingOptions(), true);
    }

    public void HireAllYouCan()
    {

        byte finalCost = (byte)((((HouseTileStruct)tile).costToHire * (1.0f - Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.RECRUITER_SKILL_ID].getPercentageBasedOnLevelEffects())));

        ShipData playerShip = Profile.getInstance().activeSession.getPlayerShip();
        int spaces = playerShip.maxCrew - playerShip.crew;

        int playerFunds = Profile.getInstance().activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
        int howManyShouldWeBring = 0;
        // Same split as the menu label: fill every free slot if affordable, otherwise hire as many
        // as the gold covers.
        if (finalCost * spaces <= playerFunds)
        {
            Profile.getInstance().activeSession.resources.ChangeMoneyBy(-finalCost * spaces);
            playerShip.AddCrew(spaces);
            howManyShouldWeBring = spaces;
        }
        else
        {
            int perhire = playerFunds / finalCost;
            Profile.getInstance().activeSession.resources.ChangeMoneyBy(-finalCost * perhire);
            playerShip.AddCrew(perhire);
            howManyShouldWeBring = perhire;
        }


        // Gold and crew are already updated above; the sequence only staggers the walking figures,
        // starting one every 0.2 seconds.
        Sequence s = DOTween.Sequence();

        for (int i = 0; i < howManyShouldWeBring; i++)
        {
            GameObject buildingTile = LocalMapScene.instance.islandRenderer.getTileWithType("ixnenex_house");
            List<Waypoint> path = LocalMapScene.instance.islandRenderer.waypointConnector.GetPathTo(buildingTile, LocalMapScene.instance.dockingShip.gameObject, false, "");
            s.AppendInterval(0.2f).AppendCallback(delegate ()
            {
                LocalMapScene.instance.crewRenderer.CreateCustomer(path, path[0].transform.position, (GameObject obj) =>
                {
                    IxnenexPoolManager.Return(obj);
                });
            });
        }

        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound, 1f, 1f, 0.15f, true, false, false, false, 0.1f);

        // Unlike Hire, this closes the menu without a callback instead of refreshing it.
        BuildingInteractionMenu.activeMenu.CloseMenuNoCallback();

    }

    public GameObject getDescriptor()
    {
        GameObject hs = IxnenexPoolManager.Create(giantDescPrefab, Vector3.zero, Quaternion.identity);
        // The label uses the same abandoned check as the menu header.
        hs.GetComponentInChildren<TextMeshProUGUI>().text = ((HouseTileStruct)tile).abandoned ? TranslationHandler.Translate("abandoned_house") : TranslationHandler.Translate("ixnenex_house");
        return hs;
    }

    public HouseProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        if (giantDescPrefab == null)
        {
            giantDescPrefab = (GameObject)Resources.Load("buildinginfo/house", typeof(GameObject));
        }
        // A new travel quest is generated only when canHaveQuest allows it for the current
        // proposal and tracker; the tracker is updated before generation.
        if (canHaveQuest(proposedQuest, questTracker))
        {
            GameMap thisMap = Profile.getInstance().activeSession.currentMap;
            questTracker.lastProposedIslandId = Profile.getInstance().activeSession.islandId;
            questTracker.lastSession = Profile.getInstance().activeSession;
            proposedQuest = QuestGenerator.GenerateTravelQuest(relatedStruct.islandId, relatedStruct.tileId, Profile.getInstance().activeSession);
        }
    }

    public void ExplainHumans()
    {
        ExplainAction(TranslationHandler.Translate("crew_hint_header"), TranslationHandler.Translate("crew_hint_desc"));
    }

    public void IanQuestIntro()
    {
        BuildingInteractionMenu.activeMenu.ShowCharacter("ian", TranslationHandler.Translate("quest_11_intro_menu"));
    }

    public void OfferQuest()
    {
        MenuManager.OnActionCallback action = delegate ()
        {
            LocalMapScene.instance.questWindow.Show(proposedQuest);
        };
        BuildingInteractionMenu.activeMenu.CloseMenu(action);
    }

    /// <summary>
    /// Requires a campaign session, a non-zero biome, a ship other than the starter, no "13" flag
    /// and room for another quest. getBuildingOptions calls it twice, and the second call also
    /// hides the travel quest.
    /// </summary>
    public static bool IanQuestAvailable(IslandTileStruct tile)
    {
        GameSession activeSession = Profile.getInstance().activeSession;
        return activeSession.isCampaign() && tile.biome != 0 && activeSession.getPlayerShip().shipType != ShipData.SHIP_TYPE.STARTER && !activeSession.hasFlag("13") && activeSession.CanAddQuest();
    }

}
