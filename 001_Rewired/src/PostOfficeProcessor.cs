/*
 * Builds the post office interaction menu. Each time the menu is built, getBuildingOptions reads
 * the active session's flags, tutorial step, mail and quest slots to decide which options appear.
 * Click callbacks close the menu first and then, in the close callback, open a quest window or
 * dialogue. Hover callbacks show the uncle character with a translated line. The letter quests are
 * generated lazily and cached on the instance, so reopening the menu offers the same quest. The
 * descriptor prefab is loaded once and shared by every instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class PostOfficeProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
    /// <summary>
    /// Loaded by the first constructor call and reused by every post office afterwards.
    /// </summary>
    public static GameObject tradeGuildDescriptorPrefab;

    /// <summary>
    /// Cached letter-delivery quest for the regular (post-tutorial) offer; filled on the first menu
    /// build that finds a trade guild island and then kept.
    /// </summary>
    public QuestGenerator.Quest letterQuest;

    /// <summary>
    /// Cached tutorial letter quest, built on the first OfferQuest click so later clicks show the
    /// same target.
    /// </summary>
    private QuestGenerator.Quest proposedQuest;

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
        BuildingProcessor.BuildingOptionList result = new BuildingProcessor.BuildingOptionList(TranslationHandler.Translate("ixnenex_postoffice"), this.tile);
        GameSession ses = Profile.getInstance().activeSession;

        // Same test as SeedAvailable: a campaign whose SUPPLY_INNS major goal has triggered and
        // that lacks the "S1" flag. ReceiveSeedOne sets "S1", so the option disappears on the next
        // menu build.
        if (ses.isCampaign() && ses.GetMajorGoal(Wincondition.ConditionType.SUPPLY_INNS).triggered && !ses.hasFlag("S1"))
        {
            result.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("seed1_delivery"), new BuildingProcessor.BuildingOption.Callback(this.ReceiveSeedOne), new BuildingOption.HoverCallback(SeedOneExplain), false, false));
        }
        // Mail is read when the menu is built, and the lambda below captures this instance, so a
        // click delivers the mail seen at build time.
        Mail m = ses.getNewMail();
        if (m != null)
        {
            result.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.CHECK_MAIL, TranslationHandler.Translate("check_mail"), new BuildingProcessor.BuildingOption.Callback(() => { MailChecker.ReceiveMail(m); })));
        }

        if (GrietteVisitQuestAvailable(Profile.getInstance()))
        {
            result.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("new_island_discovery_quest_name"), new BuildingProcessor.BuildingOption.Callback(this.GrietteVisitQuest), new BuildingProcessor.BuildingOption.HoverCallback(this.IslandQuestExplain)));
        }

        if (ses.tutorialStep == GameSession.TUTORIAL_STEP.GET_GUILD_TASK_WAIT)
        {
            result.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("letter_delivery_task"), new BuildingProcessor.BuildingOption.Callback(this.OfferQuest), new BuildingProcessor.BuildingOption.HoverCallback(this.ShowTutorialTip)));
        }

        // MailQuestAvailable requires flag "8" to be absent and NewspaperArticleQuestAvailable
        // requires it to be present, so at most one of the two can be true; the else only skips
        // the second test.
        if (MailQuestAvailable(Profile.getInstance()))
        {
            result.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("mailbox_install_quest"), new BuildingProcessor.BuildingOption.Callback(this.MailboxQuest), new BuildingProcessor.BuildingOption.HoverCallback(this.MailboxQuestExplain)));
        }
        else if (NewspaperArticleQuestAvailable(Profile.getInstance()))
        {
            result.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("quest_16_name_menu"), new BuildingProcessor.BuildingOption.Callback(this.ArticleQuest), new BuildingProcessor.BuildingOption.HoverCallback(this.ArticleQuestExplain)));
        }

        // Compares the tutorial step by its integer ordinal. The HasQuest check keeps this tile
        // from offering a new task while one of its quests is active, and CanAddQuest checks that
        // the session has room for another quest.
        if ((int)(ses.tutorialStep) >= 13 && !ses.HasQuest(this.tile.islandId, this.tile.tileId) && ses.CanAddQuest())
        {
            // Generated only once; if no same-biome trade guild island exists, letterQuest stays
            // null and this block runs again on the next build.
            if (this.letterQuest == null)
            {
                GameMap map = ses.currentMap;
                List<IslandMapStruct> islandsWithBuilding = map.getIslandsWithBuilding("ixnenex_tradeguild", this.tile.biome);
                if (islandsWithBuilding.Count > 0)
                {
                    // Integer Random.Range excludes its max, so any index from 0 to Count-1 can be
                    // picked.
                    IslandMapStruct islandMapStruct = islandsWithBuilding[Random.Range(0, islandsWithBuilding.Count)];
                    this.letterQuest = QuestGenerator.GenerateLetterQuest(this.tile.islandId, this.tile.tileId, islandMapStruct.islandId, islandMapStruct.GetFirstTileWithType("ixnenex_tradeguild").tileId);
                }
            }

            result.options.Add(new BuildingProcessor.BuildingOption(BuildingProcessor.BuildingOption.ICON_TYPE.CHECK_MAIL, TranslationHandler.Translate("letter_delivery_task"), new BuildingProcessor.BuildingOption.Callback(() =>
            {
                // The lambda reads letterQuest when clicked, not when the option is built.
                BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() => { LocalMapScene.instance.questWindow.Show(this.letterQuest); }));

            })));
        }

        return result;
    }

    /// <summary>
    /// Tutorial letter offer: closes the menu, picks a target trade guild island once, builds a
    /// letter quest from this tile to that island's first trade guild tile, and shows it.
    /// </summary>
    public void OfferQuest()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() =>
        {
            if (proposedQuest == null)
            {
                GameMap map = Profile.getInstance().activeSession.currentMap;

                int targetIslandId = this.tile.islandId;
                List<IslandMapStruct> candidateIslands = null;
                // Starts from unvisited trade guild islands found relative to the player ship's
                // map position.
                candidateIslands = map.getUnvisitedIslandsWithBuilding("ixnenex_tradeguild", Profile.getInstance().activeSession.getPlayerShip().mapPosition, 594);

                // Iterates backwards so that RemoveAt does not shift the entries still to be
                // checked.
                for(int i = candidateIslands.Count - 1; i >= 0; i--)
                {
                    if(candidateIslands[i].tiles[0].biome != this.tile.biome)
                    {
                        candidateIslands.RemoveAt(i);
                    }
                }
                // Widening fallbacks: fewer than two same-biome unvisited islands falls back to
                // every same-biome trade guild island, and if that is still under two, to every
                // trade guild island on the map.
                if(candidateIslands.Count < 2)
                {
                    candidateIslands = map.getIslandsWithBuilding("ixnenex_tradeguild", this.tile.biome);
                }

                if (candidateIslands.Count < 2)
                {
                    Debug.Log(" No relevant unvisited islands found ");
                    candidateIslands = map.getIslandsWithBuilding("ixnenex_tradeguild");
                }

                Profile profile = Profile.getInstance();
                // targetIslandId starts as this island, so the body runs at least once. The only
                // assignments are inside the tutorial-step branch.
                while (targetIslandId == this.tile.islandId)
                {
                    if (profile.activeSession.tutorialStep < GameSession.TUTORIAL_STEP.GET_LUMBER_DELIVERY)
                    {
                        bool islandFound = true;
                        // Looks for a candidate with a trade post that trades "res_wood" and is
                        // not this island. Every match overwrites targetIslandId, so the last
                        // match in list order wins. islandFound stays true only when nothing
                        // matched.
                        for (int i = 0; i < candidateIslands.Count; i++)
                        {
                            if (candidateIslands[i].HasTile("ixnenex_tradepost"))
                            {
                                TradePostTileStruct tps = candidateIslands[i].GetFirstTileWithType("ixnenex_tradepost") as TradePostTileStruct;
                                for(int j = 0; j < tps.tradeableItems.Length; j++)
                                {
                                    if (tps.tradeableItems[j].key == "res_wood" && candidateIslands[i].islandId != this.tile.islandId)
                                    {
                                        targetIslandId = candidateIslands[i].islandId;
                                        islandFound = false;
                                    }
                                }
                            }
                        }
                        if (islandFound)
                        {
                            Debug.LogWarning("ISLAND WITH NECESSARY CRITERIA NOT FOUND");
                            targetIslandId = this.tile.islandId;
                            // Draws random candidates until one is both another island and has a
                            // trade post. The draw looks the chosen id up in currentMap.islands.
                            while (targetIslandId == this.tile.islandId || !profile.activeSession.currentMap.islands[targetIslandId].HasTile("ixnenex_tradepost"))
                            {
                                int randomIslandIndex = Random.Range(0, candidateIslands.Count);
                                targetIslandId = candidateIslands[randomIslandIndex].islandId;
                            }
                            TradePostTileStruct tradepost = profile.activeSession.currentMap.islands[targetIslandId].GetFirstTileWithType("ixnenex_tradepost") as TradePostTileStruct;
                            // Makes the chosen trade post sell wood: the array grows by one, and
                            // the new last slot gets a "res_wood" record with priceIndex 2.
                            System.Array.Resize<TradePostTileStruct.ItemSaleRecord>(ref tradepost.tradeableItems, tradepost.tradeableItems.Length + 1);
                            tradepost.tradeableItems[tradepost.tradeableItems.Length - 1] = new TradePostTileStruct.ItemSaleRecord();
                            tradepost.tradeableItems[tradepost.tradeableItems.Length - 1].key = "res_wood";
                            tradepost.tradeableItems[tradepost.tradeableItems.Length - 1].priceIndex = 2;
                        }
                    }
                }
                // The quest targets the first trade guild tile on the chosen island.
                int targetTileId = map.GetIslandWithId(targetIslandId).GetFirstTileWithType("ixnenex_tradeguild").tileId;

                proposedQuest = QuestGenerator.GenerateLetterQuest(this.tile.islandId, this.tile.tileId, targetIslandId, targetTileId);
            }
            // Runs on every click, showing either the quest just built or the cached one.
            LocalMapScene.instance.questWindow.Show(proposedQuest);
        }));
    }

    /// <summary>
    /// Unlike the letter quests, each click generates a new mailbox quest for this tile.
    /// </summary>
    public void MailboxQuest()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() =>
        {
            LocalMapScene.instance.questWindow.Show(QuestGenerator.GenerateMailboxQuest(this.tile.islandId, this.tile.tileId));
        }));
    }

    /// <summary>
    /// Each click generates a new article quest for this tile.
    /// </summary>
    public void ArticleQuest()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() =>
        {
            LocalMapScene.instance.questWindow.Show(QuestGenerator.GenerateIraTalesQuest(this.tile.islandId, this.tile.tileId));
        }));
    }

    /// <summary>
    /// Each click generates a new visit quest for this tile.
    /// </summary>
    public void GrietteVisitQuest()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() =>
        {
            LocalMapScene.instance.questWindow.Show(QuestGenerator.GenerateLastGrietteQuest(this.tile.islandId, this.tile.tileId));
        }));
    }

    public void MailboxQuestExplain()
    {
        BuildingInteractionMenu.activeMenu.ShowCharacter("uncle", TranslationHandler.Translate("quest_13_intro_menu"));
    }

    public void ArticleQuestExplain()
    {
        BuildingInteractionMenu.activeMenu.ShowCharacter("uncle", TranslationHandler.Translate("quest_16_menu_intro"));
    }

    public void SeedOneExplain()
    {
        BuildingInteractionMenu.activeMenu.ShowCharacter("uncle", TranslationHandler.Translate("seed_1_explain"));
    }

    public void IslandQuestExplain()
    {
        BuildingInteractionMenu.activeMenu.ShowCharacter("uncle", TranslationHandler.Translate("new_island_quest_menu_intro"));
    }

    /// <summary>
    /// Takes a descriptor from the pool built on the shared prefab and sets its label to the
    /// translated building name.
    /// </summary>
    public GameObject getDescriptor()
    {
        GameObject descriptor = IxnenexPoolManager.Create(PostOfficeProcessor.tradeGuildDescriptorPrefab, Vector3.zero, Quaternion.identity);
        descriptor.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = TranslationHandler.Translate("ixnenex_postoffice");
        return descriptor;
    }

    public PostOfficeProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
    {
        if (PostOfficeProcessor.tradeGuildDescriptorPrefab == null)
        {
            PostOfficeProcessor.tradeGuildDescriptorPrefab = Resources.Load("buildinginfo/postOffice", typeof(GameObject)) as GameObject;
        }
    }

    public void ShowTutorialTip()
    {
        BuildingInteractionMenu.activeMenu.ShowCharacter("uncle", TranslationHandler.Translate("uncle_take_letter"));
    }

    /// <summary>
    /// Requires a campaign, a free quest slot, all three flags "G1", "G2" and "G3", at least one
    /// unvisited island with an "ixnenex_griette_musician" building, and no existing "gr4" quest.
    /// </summary>
    public static bool GrietteVisitQuestAvailable(Profile profile)
    {
        return profile.activeSession.isCampaign() && profile.activeSession.CanAddQuest() && profile.activeSession.hasFlag("G1") && profile.activeSession.hasFlag("G2") && profile.activeSession.hasFlag("G3") && profile.activeSession.currentMap.getUnvisitedIslandsWithBuilding("ixnenex_griette_musician", Vector2.zero, -1f, -1).Count > 0 && profile.activeSession.GetQuest("gr4") == null;
    }

    public static bool MailQuestAvailable(Profile profile)
    {
        // Also requires the tutorial to have reached GET_LETTER_DELIVERY, flag "6" set, no "mbx"
        // quest yet and flag "8" absent.
        return profile.activeSession.isCampaign() && profile.activeSession.tutorialStep >= GameSession.TUTORIAL_STEP.GET_LETTER_DELIVERY && profile.activeSession.CanAddQuest() && profile.activeSession.hasFlag("6") && profile.activeSession.GetQuest("mbx") == null && !profile.activeSession.hasFlag("8");
    }

    public static bool NewspaperArticleQuestAvailable(Profile profile)
    {
        // Available from when flag "8" is set until flag "14" is set.
        return profile.activeSession.isCampaign() && profile.activeSession.CanAddQuest() && profile.activeSession.hasFlag("8") && !profile.activeSession.hasFlag("14");
    }

    public static bool SeedAvailable(Profile profile)
    {
        return profile.activeSession.isCampaign() && profile.activeSession.GetMajorGoal(Wincondition.ConditionType.SUPPLY_INNS).triggered && !profile.activeSession.hasFlag("S1");
    }

    public void ReceiveSeedOne()
    {
        BuildingInteractionMenu.activeMenu.CloseMenu(new MenuManager.OnActionCallback(() =>
        {
            // The flag is added before the dialogue opens, so the seed cannot be claimed twice
            // even if the dialogue is dismissed. After the button callback, the item menu shows
            // the seed sprite.
            Profile.getInstance().activeSession.flagList.Add("S1");
            LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("uncle", TranslationHandler.Translate("uncle_name_new"), TranslationHandler.Translate("quest_18_end"), TranslationHandler.Translate("button_happy_to_help"), new MenuManager.OnActionCallback(() =>
            {
                LocalMapScene.instance.itemMenu.Show(LocalMapScene.instance.itemMenu.seed1Sprite);
            }));
        }));
    }
}
