/*
 * Holds the state of one play session (money, ships, map, quests, flags, mail, economy and
 * tutorial progress) and writes and reads all of it as one binary stream. init builds a fresh
 * session and can skip map generation, in which case AssignMap attaches a map later and places the
 * first ship at its capital island. Load reads fields in the same order Save writes them, and
 * checks the save version to fill in defaults for sections that older saves lack. Quests, mail and
 * flags are plain lists that the query and maintenance methods scan directly, and several methods
 * announce changes through the ObserverEngine singleton.
 */
using System.IO;
using System.Collections.Generic;

public class GameSession
{
    /// <summary>
    /// Saved as its int value and cast back on load, so reordering or inserting members changes
    /// what existing saves load as.
    /// </summary>
    public enum CURRENT_SCREEN
    {
        NAVIGATION = 0,
        ISLAND,
        EVENT
    }

    /// <summary>
    /// AdvanceStep compares steps with &gt;= and &lt;, and steps are saved as ints, so declaration
    /// order is the tutorial order. The last two members are aliases with the values of
    /// GET_GUILD_TASK and TASK_SELL, so they compare, switch and save exactly as those steps.
    /// </summary>
    public enum TUTORIAL_STEP
    {
        START_SHOW_INTRO = 0,
        FUEL_THE_SHIP,
        FUEL_THE_SHIP_WAIT,
        GET_GUILD_TASK,
        GET_GUILD_TASK_WAIT,
        GOT_GUILD_TASK,
        VISIT_MARKET,
        COMPLETE_QUEST,
        COMPLETE_QUEST_LANDED,
        COMPLETE_QUEST_WAITING,
        TASK_SELL,
        TASK_SELL_WAITING,
        TASK_SELL_DONE,
        TUTORIAL_OVER_COMPLETELY,
        GET_LETTER_DELIVERY = GET_GUILD_TASK,
        GET_LUMBER_DELIVERY = TASK_SELL,
    }
    /// <summary>
    /// Written only by SetStep, init and Load; init and Load assign it directly, so they send no
    /// refresh message.
    /// </summary>
    public TUTORIAL_STEP tutorialStep { get; private set; }
    public void SetStep(TUTORIAL_STEP newStep, bool sendMessage = true)
    {
        tutorialStep = newStep;
        // When sendMessage is true, the "objectives" channel receives an "objrefresh" message so
        // listeners can redraw the objective; passing false changes the step without any notice.
        if (sendMessage)
        {
            SingletonTemplate<ObserverEngine>.instance.SendGameMessage("objectives", new ObserverEngine.ObserverMessage("objrefresh"));
        }
    }

    /// <summary>
    /// Moves the tutorial on to newStep when it stands at step or at one of the steps between them.
    /// </summary>
    public void AdvanceStep(TUTORIAL_STEP step, TUTORIAL_STEP newStep)
    {
        // Example: with step FUEL_THE_SHIP and newStep GET_GUILD_TASK, a current step of
        // FUEL_THE_SHIP_WAIT moves on to GET_GUILD_TASK. A current step of GET_GUILD_TASK or later
        // stays put, so this call never moves the tutorial backwards.
        if (tutorialStep >= step && tutorialStep < newStep)
        {
            SetStep(newStep);
        }
    }

    /// <summary>
    /// For a multiple-condition campaign it searches inside it through GetCondition; otherwise the
    /// single condition matches only if its type equals conditionType. Returns null when the map
    /// has no win condition or nothing matches.
    /// </summary>
    public Wincondition GetMajorGoal(Wincondition.ConditionType conditionType)
    {
        if (currentMap.gamemodeSettings.wincondition != null)
        {
            if (currentMap.gamemodeSettings.wincondition.conditionType == Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE)
            {
                Wincondition sw = currentMap.gamemodeSettings.GetCondition(conditionType);
                if (sw != null)
                {
                    return sw;
                }
            }
            else if (currentMap.gamemodeSettings.wincondition.conditionType == conditionType)
            {
                return currentMap.gamemodeSettings.wincondition;
            }
        }
        return null;
    }

    public bool gameStarted = false;
    public float gameTime;
    public float caravanFuelConsumed;

    //game saved state
    public ResourceHolder resources = null;
    public List<ShipData> ships = null;
    public GameMap currentMap = null;
    public int islandId;
    public Economy economy = null;
    public PriceDiscovery priceDiscovery = null;
    public InGameTimer timer = null;
    public List<QuestGenerator.Quest> questList = null;
    public List<string> flagList = null;
    public List<Mail> playerMail = null;
    public List<Mail> playerNotes = null;
    public Captain captain = null;
    public List<string> markedItems = null;
    public SessionPreferences preferences;
    public bool dailyActionTaken = false;
    public CURRENT_SCREEN currentScreen = CURRENT_SCREEN.NAVIGATION;
    public SessionSettings sessionSettings;

    public GameSession()
    {

    }

    /// <summary>
    /// Replaces every saved collection and subsystem with a new one and credits the starting gold.
    /// It gives the player one generated ship of the chosen type, docked, with its optimal crew and
    /// res_battery in its main container. When skipMapGeneration is true, currentMap and islandId
    /// keep their previous values and the ship gets no map position, so AssignMap has to supply
    /// them.
    /// </summary>
    public void init(bool skipMapGeneration, SessionSettings _sessionSettings)
    {
        gameStarted = false;

        playerMail = new List<Mail>();
        playerNotes = new List<Mail>();

        economy = new Economy();
        economy.PopulateDemand(ResourceLoader.activeLoader);

        priceDiscovery = new PriceDiscovery();
        timer = new InGameTimer(5, 10);
        preferences = new SessionPreferences();

        ships = new List<ShipData>();
        captain = new Captain();

        flagList = new List<string>();
        markedItems = new List<string>();
        questList = new List<QuestGenerator.Quest>();

        resources = new ResourceHolder();
        sessionSettings = _sessionSettings;

        // sessionSettings must be assigned on the line above, because the starting gold is read
        // from it here.
        resources.ChangeMoneyBy(sessionSettings.startingGold);

        if (!skipMapGeneration) currentMap = MapGenerator.Generate(6, 6, new GameMap.MapSettings());

        // The player's own ship is index 0 from here on; getPlayerShip, SetPlayerShip and
        // AssignMap all read or replace ships[0].
        ships.Add(ShipGenerator.GenerateShip(sessionSettings.startingShip));
        ships[0].docked = true;
        ships[0].mainShipContainer.Add("res_battery", 10, 500);
        ships[0].crew = ships[0].optimalCrew;
        if (!skipMapGeneration)
        {
            ships[0].mapPosition = currentMap.capitalIsland.mapPos;
            islandId = currentMap.capitalIsland.islandId;
        }
        // Assigned directly rather than through SetStep, so no objectives message is sent while
        // the session is being set up.
        tutorialStep = TUTORIAL_STEP.START_SHOW_INTRO;
    }

    /// <summary>
    /// Applies the same rule as AddQuest without changing the list. Example: [q, null, q, q] gives
    /// true because slot 1 can be reused; four non-null quests give false.
    /// </summary>
    public bool CanAddQuest()
    {
        for (int i = 0; i < questList.Count && i < MAX_QUEST_AMOUNT; i++)
        {
            if (questList[i] == null)
            {
                return true;
            }
        }
        return questList.Count < MAX_QUEST_AMOUNT;
    }

    /// <summary>
    /// Returns false and leaves the list unchanged when the first MAX_QUEST_AMOUNT entries are all
    /// non-null and the list already has that many entries.
    /// </summary>
    public bool AddQuest(QuestGenerator.Quest quest)
    {
        bool added = false;
        // The quest goes into the first null slot in range, and the loop stops there.
        for (int i = 0; i < questList.Count && i < MAX_QUEST_AMOUNT; i++)
        {
            if (questList[i] == null)
            {
                questList[i] = quest;
                added = true;
                break;
            }
        }
        // Appends only when no null slot was found and there is room, so this method never grows
        // the list past MAX_QUEST_AMOUNT.
        if (!added && questList.Count < MAX_QUEST_AMOUNT)
        {
            questList.Add(quest);
            added = true;
        }
        return added;
    }

    /// <summary>
    /// Completes the current step of multi-layer quests once its condition holds. CHARLINE and COST
    /// steps complete when any player-owned island has the building named by charLine.
    /// MAILBOX_BUILDING steps count "mailbox_built" messages until mailboxesNeeded is reached, with
    /// a sound and a toast for each count below it. After any completion the method runs again with
    /// an empty message, so a following step that is already met completes in the same call, while
    /// the empty message never adds to a mailbox count.
    /// </summary>
    public void CheckPlotQuests(string msg)
    {
        bool needsToRecheck = false;
        foreach (QuestGenerator.Quest q in questList)
        {
            if (q != null)
            {
                if (q.qType == QuestGenerator.QUEST_TYPE.MULTILAYER)
                {
                    QuestGenerator.MultiLayerQuest mlq = (QuestGenerator.MultiLayerQuest)q;
                    QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP cs = mlq.GetCurrentStep();
                    if (cs != null)
                    {
                        switch (cs.stepType)
                        {
                            case QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.CHARLINE:                            
                            case QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.COST:
                                List<IslandMapStruct> ils = currentMap.getIslandsWithBuilding(cs.charLine);
                                foreach (IslandMapStruct ism in ils)
                                {
                                    if (ism.ownership == IslandMapStruct.Ownership.ByPlayer)
                                    {
                                        mlq.CompleteStep(Profile.getInstance());
                                        needsToRecheck = true;
                                        // This leaves only the island loop; the switch's own break
                                        // follows, so each quest completes at most one step per
                                        // pass.
                                        break;
                                    }
                                }
                                break;
                            case QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.MAILBOX_BUILDING:
                                if (msg == "mailbox_built")
                                {
                                    QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_MAILXBOX_BUILDING icstep = cs as QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_MAILXBOX_BUILDING;
                                    icstep.mailboxesBuilt++;
                                    if (icstep.mailboxesBuilt >= icstep.mailboxesNeeded)
                                    {
                                        mlq.CompleteStep(Profile.getInstance());
                                        needsToRecheck = true;
                                    }
                                    else
                                    {
                                        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.questDone);
                                        ToastPanel.activeToastPanel.Show(cs.GetDescription(Profile.getInstance().activeSession.currentMap), true);
                                    }
                                }
                                break;
                        }
                    }
                }
            }
        }
        if (needsToRecheck)
        {
            // The recursion stops on the first pass that completes nothing.
            CheckPlotQuests("");
        }
    }

    /// <summary>
    /// List.Remove takes out the first equal entry and shifts later quests down, so it leaves no
    /// null slot for AddQuest to fill.
    /// </summary>
    public void RemoveQuest(QuestGenerator.Quest quest)
    {
        questList.Remove(quest);
    }

    /// <summary>
    /// Matches on the quest's origin island and tile, not its target; a tileId of -1 matches any
    /// tile on that island.
    /// </summary>
    public bool HasQuest(int islandId, int tileId)
    {
        for (int i = 0; i < questList.Count; ++i)
        {
            if (questList[i].originIslandId == islandId)
            {
                if (questList[i].originIslandTile == tileId || tileId == -1)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first multi-layer quest whose specialIndex equals key, or null if none does.
    /// </summary>
    public QuestGenerator.MultiLayerQuest GetQuest(string key)
    {
        for (int i = 0; i < questList.Count; ++i)
        {
            if (questList[i].qType == QuestGenerator.QUEST_TYPE.MULTILAYER)
            {
                QuestGenerator.MultiLayerQuest q = (questList[i] as QuestGenerator.MultiLayerQuest);
                if (q.specialIndex == key)
                {
                    return q;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Cap on quest slots, checked by CanAddQuest and AddQuest.
    /// </summary>
    public const int MAX_QUEST_AMOUNT = 4;

    public ShipData getPlayerShip()
    {
        return ships[0];
    }

    /// <summary>
    /// Replaces ships[0] but keeps the old ship's map position. When transferItems is true, the old
    /// ship's main container items are first moved into the new ship's container.
    /// </summary>
    public void SetPlayerShip(ShipData ship, bool transferItems)
    {
        UnityEngine.Vector2 pos = ships[0].mapPosition;
        ShipData pShip = ships[0];
        if (pShip != null && transferItems)
        {
            pShip.mainShipContainer.MoveItems(ship.mainShipContainer);
        }
        ships[0] = ship;
        ships[0].mapPosition = pos;
    }

    /// <summary>
    /// A flat 5 scaled by the session multiplier; for example, a multiplier of 2 gives 10.
    /// </summary>
    public int getCrewSalary()
    {
        return 5 * sessionSettings.maintenanceCostMultiplier;
    }

    /// <summary>
    /// Sums, over every "ixnenex_caravan_office" tile on player-owned islands, each listed ship's
    /// maintenanceCost plus 2 per optimal crew member. It scales that sum by the multiplier and
    /// adds the fuel consumed, rounded to an int and not scaled. Example: one ship costing 10 with
    /// optimal crew 3 gives 16; with multiplier 2 and 4.6 fuel consumed, the result is 32 + 5 = 37.
    /// </summary>
    public int getCaravanMaintenance()
    {
        int otherCaravans = 0;
        for (int i = 0; i < currentMap.islands.Count; ++i)
        {
            if (currentMap.islands[i].ownership == IslandMapStruct.Ownership.ByPlayer)
            {
                for (int k = 0; k < currentMap.islands[i].tiles.Count; ++k)
                {
                    if (currentMap.islands[i].tiles[k].buildingType == "ixnenex_caravan_office")
                    {
                        ShippingOfficeTileStruct soffice = currentMap.islands[i].tiles[k] as ShippingOfficeTileStruct;
                        foreach (ShipData sd in soffice.availableShipList)
                        {
                            otherCaravans += sd.maintenanceCost;
                            otherCaravans += sd.optimalCrew * 2;
                        }
                    }
                }
            }
        }
        return UnityEngine.Mathf.RoundToInt(caravanFuelConsumed) + (otherCaravans * sessionSettings.maintenanceCostMultiplier);
    }

    /// <summary>
    /// Each player-owned island costs 2 plus 3 for each person assigned to its tiles, and the total
    /// is scaled by the multiplier. Example: two owned islands with 4 and 1 people assigned give (2
    /// + 12) + (2 + 3) = 19, or 38 with multiplier 2.
    /// </summary>
    public int getBaseMaintenance()
    {
        int m = 0;
        for (int i = 0; i < currentMap.islands.Count; ++i)
        {
            if (currentMap.islands[i].ownership == IslandMapStruct.Ownership.ByPlayer)
            {
                m += 2;
                for (int k = 0; k < currentMap.islands[i].tiles.Count; ++k)
                {
                    m += (currentMap.islands[i].tiles[k].peopleAssigned) * 3;
                }
            }
        }
        return m * sessionSettings.maintenanceCostMultiplier;
    }

    /// <summary>
    /// Asks each quest in turn whether it targets the island, stopping at the first one that does.
    /// </summary>
    public bool IsQuestTarget(int islandId)
    {
        for (int i = 0; i < questList.Count; ++i)
        {
            if (questList[i].IsQuestTarget(islandId))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Collects the non-null quests whose target island and target tile both match. It returns null
    /// rather than an empty list when nothing matches, so callers have to check for null.
    /// </summary>
    public List<QuestGenerator.Quest> GetQuest(int islandId, int tileId)
    {
        List<QuestGenerator.Quest> quest = new List<QuestGenerator.Quest>();
        for (int i = 0; i < questList.Count; ++i)
        {
            if (questList[i] != null && questList[i].GetTargetIslandId() == islandId && questList[i].GetTargetTileId() == tileId)
            {
                quest.Add(questList[i]);
            }
        }
        if (quest.Count <= 0) return null;
        return quest;
    }

    /// <summary>
    /// Attaches a map, moves ships[0] to the capital island and makes that island current. Flags
    /// then depend on the win conditions: if there is none, or the lighthouse condition is missing,
    /// or the campaign condition is missing, "SD" and "HR" are added. Only the missing-lighthouse
    /// case also adds "LR", and only a map with both conditions gets no flags. Flags are appended
    /// without checking for duplicates.
    /// </summary>
    public void AssignMap(GameMap gameMap)
    {
        currentMap = gameMap;
        ships[0].mapPosition = currentMap.capitalIsland.mapPos;
        islandId = currentMap.capitalIsland.islandId;

        bool lockStuff = false;
        if (gameMap.gamemodeSettings.wincondition == null)
        {
            lockStuff = true;
        }
        else if (gameMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE) == null)
        {
            flagList.Add("LR");
            lockStuff = true;
        }
        else if (gameMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE) == null)
        {
            lockStuff = true;
        }

        if (lockStuff)
        {
            flagList.Add("SD");
            flagList.Add("HR");
        }
    }

    /// <summary>
    /// Rebuilds the session from a stream written by Save; loadedSaveVer decides which sections are
    /// present and which defaults replace newer data. resources and priceDiscovery are loaded into
    /// the objects that already exist, so they must have been created (for example by init) before
    /// this call; everything else is constructed here.
    /// </summary>
    public void Load(BinaryReader reader, int loadedSaveVer)
    {
        gameStarted = reader.ReadBoolean();
        gameTime = reader.ReadSingle();

        resources.Load(reader, loadedSaveVer);

        int countShipCount = reader.ReadInt32();
        ships = new List<ShipData>(countShipCount);
        for (int i = 0; i < countShipCount; ++i)
        {
            ships.Add(new ShipData(reader, loadedSaveVer));
        }

        currentMap = new GameMap(reader, loadedSaveVer);
        islandId = reader.ReadInt32();
        timer = new InGameTimer(reader, loadedSaveVer);
        if (loadedSaveVer >= 6)
        {
            preferences = new SessionPreferences(reader, loadedSaveVer);
        }
        else
        {
            preferences = new SessionPreferences();
        }
        int countOfQuests = reader.ReadInt32();

        questList = new List<QuestGenerator.Quest>();

        for (int i = 0; i < countOfQuests; ++i)
        {
            // Each quest is preceded by its QUEST_TYPE as an int, which picks the subclass to
            // create before that quest reads its own data.
            QuestGenerator.QUEST_TYPE type = (QuestGenerator.QUEST_TYPE)reader.ReadInt32();

            switch (type)
            {
                case QuestGenerator.QUEST_TYPE.TRAVEL:
                    questList.Add(new QuestGenerator.TravelQuest());
                    break;
                case QuestGenerator.QUEST_TYPE.FETCH:
                    questList.Add(new QuestGenerator.FetchQuest());
                    break;
                case QuestGenerator.QUEST_TYPE.MULTILAYER:
                    questList.Add(new QuestGenerator.MultiLayerQuest());
                    break;
            }
            // Relies on exactly one quest being appended in this iteration, so that questList[i]
            // is the quest just created.
            questList[i].Load(reader, loadedSaveVer);
        }

        int flagCount = reader.ReadInt32();
        flagList = new List<string>();
        for (int i = 0; i < flagCount; ++i)
        {
            flagList.Add(reader.ReadString());
        }

        // A save that has "SB" but not "6" gets "6" added.
        if (flagList.Contains("SB") && !flagList.Contains("6"))
        {
            flagList.Add("6");
        }

        // Saves older than version 15 get "HR", "SD" and "CO" if they lack them. They also get
        // "LR" when the map has no lighthouse condition, or when that condition has already
        // triggered.
        if (loadedSaveVer < 15)
        {
            if (!flagList.Contains("HR"))
            {
                flagList.Add("HR");
            }

            if (!flagList.Contains("SD"))
            {
                flagList.Add("SD");
            }

            if (!flagList.Contains("CO"))
            {
                flagList.Add("CO");
            }

            if (currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE) != null)
            {
                if (currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.BUILD_A_LIGHTHOUSE).triggered)
                {
                    if (!flagList.Contains("LR"))
                    {
                        flagList.Add("LR");
                    }
                }
            }
            else
            {
                flagList.Add("LR");
            }
        }

        markedItems = new List<string>();
        // Marked items exist from version 4 on; older saves end up with an empty list.
        if (loadedSaveVer >= 4)
        {
            int itemCount = reader.ReadInt32();
            for (int i = 0; i < itemCount; ++i)
            {
                markedItems.Add(reader.ReadString());
            }
        }

        captain = new Captain(reader, loadedSaveVer);
        // Economy data exists from version 7 on; older saves rebuild demand the same way init
        // does.
        if (loadedSaveVer >= 7)
        {
            economy = new Economy(reader, loadedSaveVer);
        }
        else
        {
            economy = new Economy();
            economy.PopulateDemand(ResourceLoader.activeLoader);
        }

        tutorialStep = (TUTORIAL_STEP)reader.ReadInt32();
        // The step is still read first, so the stream position stays right; a version 0 save then
        // skips the whole tutorial and gains "SD".
        if (loadedSaveVer == 0)
        {
            tutorialStep = TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY;
            flagList.Add("SD");
        }

        dailyActionTaken = reader.ReadBoolean();
        currentScreen = (CURRENT_SCREEN)reader.ReadInt32();

        priceDiscovery.Load(reader, loadedSaveVer);

        // From version 13 on, the saved values are read over a default; older saves keep STARTER,
        // 150 gold, stable prices, multiplier 1 and freeFF false.
        if (loadedSaveVer >= 13)
        {
            sessionSettings = new SessionSettings(ShipData.SHIP_TYPE.STARTER, 150, true, 1, false);
            sessionSettings.Load(reader, loadedSaveVer);
        }
        else
        {
            sessionSettings = new SessionSettings(ShipData.SHIP_TYPE.STARTER, 150, true);
        }

        playerMail = new List<Mail>();
        playerNotes = new List<Mail>();

        // Mail and notes are stored from version 15 on; older saves start with both lists empty.
        if (loadedSaveVer >= 15)
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                playerMail.Add(new Mail(reader, loadedSaveVer));
            }
            int count2 = reader.ReadInt32();
            for (int i = 0; i < count2; ++i)
            {
                playerNotes.Add(new Mail(reader, loadedSaveVer));
            }
        }

        // Stored from version 16 on; older saves get -1, the same as a new session.
        if (loadedSaveVer >= 16)
        {
            nextOctoEncounter = reader.ReadSingle();
        }
        else
        {
            nextOctoEncounter = -1;
        }
    }

    /// <summary>
    /// Always writes the newest layout. Any change here needs the matching read at the same
    /// position in Load, plus a version check so older saves still load. Quests are written with
    /// their qType first so that Load can choose the subclass.
    /// </summary>
    public void Save(BinaryWriter writer)
    {
        writer.Write(gameStarted);
        writer.Write(gameTime);

        resources.Save(writer);
        writer.Write(ships.Count);
        for (int i = 0; i < ships.Count; ++i)
        {
            ships[i].Save(writer);
        }

        currentMap.Save(writer);
        writer.Write(islandId);
        timer.Save(writer);
        preferences.Save(writer);
        writer.Write(questList.Count);
        for (int i = 0; i < questList.Count; ++i)
        {
            writer.Write((int)questList[i].qType);
            questList[i].Save(writer);
        }

        writer.Write(flagList.Count);
        for (int i = 0; i < flagList.Count; ++i)
        {
            writer.Write(flagList[i]);
        }

        writer.Write(markedItems.Count);
        for (int i = 0; i < markedItems.Count; ++i)
        {
            writer.Write(markedItems[i]);
        }

        captain.Save(writer);
        economy.Save(writer);
        writer.Write((int)tutorialStep);
        writer.Write(dailyActionTaken);
        writer.Write((int)currentScreen);
        priceDiscovery.Save(writer);
        sessionSettings.Save(writer);
        writer.Write(playerMail.Count);
        for (int i = 0; i < playerMail.Count; ++i)
        {
            playerMail[i].Save(writer);
        }
        writer.Write(playerNotes.Count);
        for (int i = 0; i < playerNotes.Count; ++i)
        {
            playerNotes[i].Save(writer);
        }

        writer.Write(nextOctoEncounter);
    }

    /// <summary>
    /// Five plus the island expansion skill level; for example, level 1 gives 6.
    /// </summary>
    public int GetMaxBuildTiles()
    {
        return 5 + captain.gameSkills.availableSkills[GameSkills.ISLAND_EXPANSION_SKILL_ID].level;
    }

    /// <summary>
    /// For a multiple-condition campaign it returns that condition's allConditions list; otherwise
    /// it returns a new list holding the single condition, or an empty list when the map has no win
    /// condition.
    /// </summary>
    public List<Wincondition> GetWinconditionList()
    {
        List<Wincondition> condList = new List<Wincondition>();

        if (currentMap.gamemodeSettings.wincondition == null) return condList;

        if (currentMap.gamemodeSettings.wincondition.conditionType == Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE)
        {
            return (currentMap.gamemodeSettings.wincondition as MultipleConditions).allConditions;
        }	
        else {
            condList.Add(currentMap.gamemodeSettings.wincondition);
        }
        return condList;
    }

    /// <summary>
    /// Maps the current step to the translation key of its objective, and steps that share an
    /// objective share a key. COMPLETE_QUEST instead returns finished text: the translated string
    /// filled with the name of the first quest's target island. That case needs questList[0] to
    /// exist and its target id to be a valid index into currentMap.islands. Every step without a
    /// case returns an empty string.
    /// </summary>
    public string GetTutorialStepName()
    {
        switch (tutorialStep)
        {
            case TUTORIAL_STEP.FUEL_THE_SHIP:
            case TUTORIAL_STEP.FUEL_THE_SHIP_WAIT:
                return "tutorial_fuel_the_ship_objective";
            case TUTORIAL_STEP.GET_GUILD_TASK:
            case TUTORIAL_STEP.GET_GUILD_TASK_WAIT:
            case TUTORIAL_STEP.GOT_GUILD_TASK:
                return "tutorial_visit_post_office";
            case TUTORIAL_STEP.VISIT_MARKET:
                return "tutorial_visit_market";
            case TUTORIAL_STEP.COMPLETE_QUEST:
                return string.Format(TranslationHandler.Translate("tutorial_complete_quest_land"), currentMap.islands[this.questList[0].GetTargetIslandId()].name);
            case TUTORIAL_STEP.COMPLETE_QUEST_LANDED:
            case TUTORIAL_STEP.COMPLETE_QUEST_WAITING:
                return "tutorial_complete_quest";
            case TUTORIAL_STEP.TASK_SELL:
            case TUTORIAL_STEP.TASK_SELL_WAITING:
            case TUTORIAL_STEP.TASK_SELL_DONE:
                return "tutorial_sell_objective";
            default:
                return "";
        }
    }

    /// <summary>
    /// Needs a campaign condition on the map and no "CO" flag. Load adds "CO" to saves older than
    /// version 15, so those never count as campaigns.
    /// </summary>
    public bool isCampaign()
    {
        return currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE) != null && !hasFlag("CO");
    }

    public bool hasFlag(string flag)
    {
        return flagList.Contains(flag);
    }

    /// <summary>
    /// Saved from version 16 on; -1 is the value for new sessions and for older saves.
    /// </summary>
    public float nextOctoEncounter = -1;

    /// <summary>
    /// The mail goes to the notes list when isNote is true, otherwise to the mail list. With unique
    /// set, a mail whose key is already in that list is dropped without any message. Otherwise it
    /// is appended and a "received_note" or "received_mail" message is sent on the "mail" channel.
    /// </summary>
    public void ReceiveMail(Mail mail, bool unique = true, bool isNote = false)
    {
        List<Mail> mailList = playerMail;
        if (isNote)
        {
            mailList = playerNotes;
        }
        bool hasIt = false;
        if (unique)
        {
            for (int i = 0; i < mailList.Count; ++i)
            {
                if (mailList[i].key == mail.key)
                {
                    hasIt = true;
                    break;
                }
            }
        }
        if (!hasIt)
        {
            mailList.Add(mail);
            if (isNote)
            {
                SingletonTemplate<ObserverEngine>.instance.SendGameMessage("mail", new ObserverEngine.ObserverMessage("received_note"));
            }
            else
            {
                SingletonTemplate<ObserverEngine>.instance.SendGameMessage("mail", new ObserverEngine.ObserverMessage("received_mail"));
            }
        }
    }

    /// <summary>
    /// Returns the first unread mail in list order, or null; notes are not searched.
    /// </summary>
    public Mail getNewMail()
    {
        for (int i = 0; i < playerMail.Count; ++i)
        {
            if (!playerMail[i].wasRead)
            {
                return playerMail[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Finds the mail by reference, not by key, and marks it read. Unless the read_flag of its
    /// letter variant is empty, it adds that flag without a duplicate check, then sends "read". A
    /// mail that is not in the list changes nothing and sends no message.
    /// </summary>
    public void ReadMail(Mail mail)
    {
        for (int i = 0; i < playerMail.Count; ++i)
        {
            if (playerMail[i] == mail)
            {
                playerMail[i].wasRead = true;
                if (Mail.LETTER_VARIANTS[playerMail[i].key].read_flag != "")
                {
                    flagList.Add(Mail.LETTER_VARIANTS[playerMail[i].key].read_flag);
                }
                SingletonTemplate<ObserverEngine>.instance.SendGameMessage("mail", new ObserverEngine.ObserverMessage("read"));
                return;
            }
        }
    }

    /// <summary>
    /// Searches only playerMail by key; notes are not checked.
    /// </summary>
    public bool HasMail(int mailKey)
    {
        for (int i = 0; i < playerMail.Count; ++i)
        {
            if (playerMail[i].key == mailKey)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Options fixed when a session starts. Save and Load must list the fields in the same order,
    /// and startingShip is stored as a 16-bit value on both sides.
    /// </summary>
    public class SessionSettings
    {
        public SessionSettings(ShipData.SHIP_TYPE _startingShipType, int _startingGold = 150, bool _stablePrices = true, int _maintenanceCostMultiplier = 1, bool _freeFF = false)
        {
            startingShip = _startingShipType;
            stablePrices = _stablePrices;
            startingGold = _startingGold;
            freeFF = _freeFF;
            maintenanceCostMultiplier = _maintenanceCostMultiplier;
        }

        public ShipData.SHIP_TYPE startingShip;
        public int startingGold;
        public bool stablePrices;
        public int maintenanceCostMultiplier;
        public bool freeFF;

        public void Save(BinaryWriter writer)
        {
            writer.Write(startingGold);
            writer.Write(stablePrices);
            writer.Write((short)startingShip);
            writer.Write(maintenanceCostMultiplier);
            writer.Write(freeFF);
        }

        public void Load(BinaryReader reader, int loadedSaveVer)
        {
            startingGold = reader.ReadInt32();
            stablePrices = reader.ReadBoolean();
            startingShip = (ShipData.SHIP_TYPE)reader.ReadInt16();
            maintenanceCostMultiplier = reader.ReadInt32();
            freeFF = reader.ReadBoolean();
        }
    }
}
