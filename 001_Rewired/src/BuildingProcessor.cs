/*
 * Supplies the common base for building processors: each instance wraps one IslandTileStruct, and
 * its helpers fill a BuildingOptionList of icon-and-text options with optional click and hover
 * callbacks. The validity checks look at the player ship's addons, the session's dailyActionTaken
 * flag and the free room in the ship's main container. On a failure they add an explanatory option
 * to the list and return false, so callers add real actions only after a true result.
 * StartExplorationGathering closes the active menu and starts island gathering from its close
 * callback. FormatTitle and canHaveQuest are independent helpers for titles and quest proposals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingProcessor
{
    public interface BuildingInteractor
    {
        BuildingOptionList getBuildingOptions();
        GameObject getDescriptor();
    }

    /// <summary>
    /// options is a List, so copies of this struct share it: the validity checks receive the struct
    /// by value, yet the options they add appear in the caller's list.
    /// </summary>
    public struct BuildingOptionList
    {
        public string welcomeMessage;

        public List<BuildingOption> options;

        public IslandTileStruct tile;

        public BuildingOptionList(string _welcomeMsg, IslandTileStruct _tile)
        {
            tile = _tile;
            welcomeMessage = _welcomeMsg;
            options = new List<BuildingOption>();
        }
    }

    public struct BuildingOption
    {
        public enum ICON_TYPE
        {
            QUEST,
            TRADE,
            REFUEL,
            CHOP,
            CUT,
            STORE,
            CANCEL,
            POWER,
            RECRUIT,
            MINE,
            BUILD,
            ADD_MODULE,
            INVEST,
            CHECK_MAIL,
            REDUCE_TAX,
            TALK,
            TOURIST_VISIT,
            WATER,
            LIQUIDS,
            CARAVAN,
            RESOURCE_SLIDER
        }

        public delegate void Callback();

        public delegate void HoverCallback();

        public bool blankText;
        public bool resourceSlider;

        public ICON_TYPE icon;

        public string name;

        public Callback clickCallback;

        public HoverCallback hoverCallback;

        /// <summary>
        /// optionDisabled is stored in blankText and overridesProductionIconPosition in
        /// resourceSlider; both default to false.
        /// </summary>
        public BuildingOption(ICON_TYPE _icon, string _name, Callback _clickCallback = null, HoverCallback _hoverCallback = null,
            bool optionDisabled = false, bool overridesProductionIconPosition = false)
        {
            name = _name;
            icon = _icon;
            clickCallback = _clickCallback;
            hoverCallback = _hoverCallback;
            blankText = optionDisabled;
            resourceSlider = overridesProductionIconPosition;
        }
    }

    public const int QUEST_ICON = 0;
    public const int EXIT_ICON = 0;
    protected IslandTileStruct tile;

    public BuildingProcessor(IslandTileStruct _buildingTile)
    {
        tile = _buildingTile;
    }


    public bool craftingValidityPassed(BuildingOptionList options, string resourceName,
        ShipData.SHIP_ADDON addon)
    {
        // Runs the same tests as gatheringValiditypassed with a one-element addon array, so this
        // single addon must be fitted.
        return gatheringValiditypassed(options, resourceName, new[] {addon});
    }

    /// <summary>
    /// Tests run in order and stop at the first failure: one of addons fitted, daily action not yet
    /// taken, then room for one unit of resourceName within its max stack size. Each failure adds
    /// one disabled TRADE option with a translated message, so a call adds at most one option.
    /// </summary>
    public bool gatheringValiditypassed(BuildingOptionList options, string resourceName, params ShipData.SHIP_ADDON[] addons)
    {
        var hasAnyAddon = false;
        // Results are OR-ed, so with addons {A, B} and only B fitted, hasAnyAddon ends true.
        for (int i = 0; i < addons.Length; i++)
        {
            hasAnyAddon |= Profile.getInstance().activeSession.getPlayerShip().hasAddon(addons[i], false);
        }

        if (!hasAnyAddon)
        {
            // The message names only addons[0], whichever addons were accepted.
            options.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE,
                string.Format(TranslationHandler.Translate("module_missing"),
                    TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[addons[0]].name)), null, null, true));
            return false;
        }
        
        if (Profile.getInstance().activeSession.dailyActionTaken)
        {
            options.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE,
                TranslationHandler.Translate("come_back_tomorrow"), null, null, true));
            return false;
        }

        if (!Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.CanAddItem(resourceName, 1,
                ResourceLoader.GetMaxStackSize(resourceName)))
        {
            options.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE,
                TranslationHandler.Translate("storage_full"), null, null, true));
            return false;
        }

        return true;
    }

    /// <summary>
    /// A random item key is drawn before any test, so the storage test checks room for that one
    /// drawn item only. Tiles whose buildingFlags contain 111 fail without adding any option, the
    /// same condition canScout reports.
    /// </summary>
    public bool scoutingValidityPassed(BuildingOptionList options, ResourceContainer scoutedItemContainer)
    {
        var resourceName =
            scoutedItemContainer.GetItemAt(scoutedItemContainer.GetRandomItemIndex()).key;

        if (tile.buildingFlags.Contains(111))
        {
            return false;
        }

        if (Profile.getInstance().activeSession.dailyActionTaken)
        {
            options.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.QUEST,
                TranslationHandler.Translate("come_back_tomorrow"), null, null));
            return false;
        }

        if (!Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.CanAddItem(resourceName, 1,
                ResourceLoader.GetMaxStackSize(resourceName)))
        {
            options.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.QUEST,
                TranslationHandler.Translate("storage_full"), null, null, true));
            return false;
        }

        return true;
    }

    public bool canScout()
    {
        return !tile.buildingFlags.Contains(111);
    }


    public void StartExplorationGathering(ResourceContainer scoutedItemContainer)
    {
        // dailyActionTaken is read inside the close callback, at the time it runs, so no gathering
        // starts if the daily action was taken by then.
        BuildingInteractionMenu.activeMenu.CloseMenu(() =>
        {
            if (!Profile.getInstance().activeSession.dailyActionTaken)
            {
                LocalMapScene.instance.GatherResourcesExploreIsland(tile.tileId, QUEST_ICON, scoutedItemContainer);
            }
        });
    }

    public void ExplainAction(string title, string text)
    {
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab,
            BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform,
            BuildingInteractionMenu.activeMenu.menuContainer.transform.position, title,
            text, true, new Vector2(0, 0.5f), BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform,
            new Vector2(0.5f, 0), false);
    }

    /// <summary>
    /// Levels are zero-based, and the counter appears only for types in POSSIBLE_BUILDINGS with
    /// maxLevel above 1. Storage (maxLevel 6) at buildingLevel 2 gives the translated name plus "
    /// (3/7)", while watertower (maxLevel 1) or an unlisted type gives the name alone.
    /// </summary>
    public static string FormatTitle(IslandTileStruct island)
    {
        if (BuildingRequirements.POSSIBLE_BUILDINGS.ContainsKey(island.buildingType) && BuildingRequirements
                .POSSIBLE_BUILDINGS[island.buildingType].maxLevel > (1))
        {
            return TranslationHandler.Translate(island.buildingType) + " (" + (island.buildingLevel + 1) + "/" +
                   (BuildingRequirements.POSSIBLE_BUILDINGS[island.buildingType].maxLevel + 1) + ")";
        }
        return TranslationHandler.Translate(island.buildingType);
    }

    /// <summary>
    /// Returns false only when an uncompleted quest exists and the tracker's last proposal matches
    /// both the current island id and the current session; any change of island or session allows a
    /// new quest.
    /// </summary>
    protected bool canHaveQuest(QuestGenerator.Quest proposedQuest, DuplicateQuestTracker questTracker)
    {
        return (proposedQuest == null || proposedQuest.wasCompleted() ||
                (questTracker.lastProposedIslandId != Profile.getInstance().activeSession.islandId ||
                 questTracker.lastSession != Profile.getInstance().activeSession));
    }
}
