using System.Collections.Generic;

/// <summary>
/// Shows quest progress and runs the story reactions of the campaign quests, keyed by their
/// MultiLayerQuest.specialIndex. The flags set here are the ones of QuestKeys that the quest offers
/// wait for.
/// </summary>
public static class QuestAnimator
{
    /// <summary>
    /// Flags of the story quests whose offers check the flag only, not the quest list: set when the
    /// quest is taken.
    /// </summary>
    private static readonly Dictionary<string, string> QUEST_TAKEN_FLAGS = new Dictionary<string, string>()
    {
        { QuestKeys.SUPPLY_CHAIN_KEY, QuestKeys.SUPPLY_CHAIN_FLAG },
        { QuestKeys.MEDICINE_QUEST_KEY, QuestKeys.ASH_MEDICINE_QUEST_TAKEN_FLAG },
        { QuestKeys.IAN_QUEST_KEY, QuestKeys.IAN_QUEST_TAKEN_FLAG },
        { QuestKeys.IRA_QUEST_KEY, QuestKeys.IRA_QUEST_TAKEN_FLAG },
    };

    /// <summary>
    /// Flags set when the quest is done; the rescued shipwreck crew give the egg.
    /// </summary>
    private static readonly Dictionary<string, string> QUEST_OVER_FLAGS = new Dictionary<string, string>()
    {
        { QuestKeys.MAILBOX_QUEST_KEY, QuestKeys.MAILBOX_QUEST_COMPLETE_FLAG },
        { QuestKeys.YVO_ORA_QUEST_KEY, QuestKeys.YVO_QUEST_COMPLETE_FLAG },
        { QuestKeys.SHIPWRECK_QUEST_KEY, QuestKeys.SPECIAL_ITEM_EGG },
    };

    static void AddFlag(Dictionary<string, string> flags, string specialIndex)
    {
        GameSession session = Profile.getInstance().activeSession;
        string flag;
        if (flags.TryGetValue(specialIndex, out flag) && !session.hasFlag(flag))
        {
            session.flagList.Add(flag);
        }
    }

    /// <summary>
    /// A finished step of a quest that goes on gets a sound and a toast with the step's name; a
    /// finished quest gets a toast with its name (its completion sound is played by the caller).
    /// </summary>
    public static void AnimateQuestStage(QuestGenerator.Quest quest)
    {
        QuestGenerator.MultiLayerQuest multiLayerQuest = quest as QuestGenerator.MultiLayerQuest;
        if (multiLayerQuest != null && multiLayerQuest.GetCurrentStep() != null)
        {
            MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.questStart);
            ToastPanel.activeToastPanel.Show(multiLayerQuest.GetCurrentStepName(), true);
        }
        else
        {
            ToastPanel.activeToastPanel.Show(quest.GetName(), true);
        }
    }

    /// <summary>
    /// Runs when an offered quest is taken. Ora's workshop appears on the island her quest leads to,
    /// at the tile index the quest was made with, and the shipwreck's people come aboard, leaving
    /// the wreck to wait for its chicken.
    /// </summary>
    public static void OnQuestAccepted(QuestGenerator.Quest quest)
    {
        QuestGenerator.MultiLayerQuest story = quest as QuestGenerator.MultiLayerQuest;
        if (story == null)
        {
            return;
        }
        AddFlag(QUEST_TAKEN_FLAGS, story.specialIndex);
        GameMap map = Profile.getInstance().activeSession.currentMap;
        if (story.specialIndex == QuestKeys.YVO_ORA_QUEST_KEY && map.islands[story.targetIslandId].tiles.Count == story.targetTileId)
        {
            map.islands[story.targetIslandId].AddTile(BuildingProcessorFactory.CreateTileStruct("ixnenex_ora_workshop", 0, story.targetIslandId));
        }
        else if (story.specialIndex == QuestKeys.SHIPWRECK_QUEST_KEY)
        {
            (map.getIslandsWithBuilding("ixnenex_shipwreck")[0].GetFirstTileWithType("ixnenex_shipwreck", false) as ShipWreckChickenTileStruct).status = ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN;
        }
    }

    /// <summary>
    /// Runs before the step is completed, with the index of the step being finished: on Ash's
    /// medicine quest, the wise men met on the way introduce themselves.
    /// </summary>
    public static void OnQuestStepProcessor(string specialIndex, int currentStep)
    {
        GameSession session = Profile.getInstance().activeSession;
        if (specialIndex == QuestKeys.MEDICINE_QUEST_KEY && session.GetQuest(specialIndex).GetCurrentStep().charName == "wiseman" && !session.hasFlag(QuestKeys.WISEMAN_INTRO_FLAG))
        {
            session.flagList.Add(QuestKeys.WISEMAN_INTRO_FLAG);
        }
    }

    /// <summary>
    /// Also called when the quest could not be completed, so it acts only once the quest has left
    /// the quest list.
    /// </summary>
    public static void OnQuestOverProcessor(string specialIndex)
    {
        if (Profile.getInstance().activeSession.GetQuest(specialIndex) == null)
        {
            AddFlag(QUEST_OVER_FLAGS, specialIndex);
        }
    }
}
