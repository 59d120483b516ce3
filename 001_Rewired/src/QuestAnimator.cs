using System.Collections.Generic;

/// <summary>
/// Shows quest progress and runs the story reactions of the campaign quests, keyed by their
/// MultiLayerQuest.specialIndex. The flags set here are the ones the quest offers, letters and
/// buildings wait for.
/// </summary>
public static class QuestAnimator
{
    /// <summary>
    /// Story flag set when the quest with this special index is over.
    /// </summary>
    private static readonly Dictionary<string, string> QUEST_OVER_FLAGS = new Dictionary<string, string>()
    {
        { "sck", "0" },   // Ash's supply chain; offered until flag "0"
        { "med", "5" },   // Ash's medicine; offered until flag "5"
        { "mbx", "8" },   // mailboxes; the article quest follows flag "8"
        { "yv1", "9" },   // Ora's workshop; offered until flag "9"
        { "ian", "13" },  // Ian's tour; offered until flag "13"
        { "ira", "14" },  // Ira's article; offered until flag "14"
        { "swq", "SE" },  // shipwreck rescue; the chicken story follows flag "SE"
    };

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
    /// Runs before the step is completed, with the index of the step being finished.
    /// </summary>
    public static void OnQuestStepProcessor(string specialIndex, int currentStep)
    {
        // The rescuers brought to the wreck (the quest's only step) wait there for the chicken.
        if (specialIndex == "swq" && currentStep == 0)
        {
            List<IslandMapStruct> wrecks = Profile.getInstance().activeSession.currentMap.getIslandsWithBuilding("ixnenex_shipwreck");
            if (wrecks.Count > 0)
            {
                (wrecks[0].GetFirstTileWithType("ixnenex_shipwreck", false) as ShipWreckChickenTileStruct).status = ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN;
            }
        }
    }

    /// <summary>
    /// Also called when the quest could not be completed, so it acts only once the quest has left
    /// the quest list.
    /// </summary>
    public static void OnQuestOverProcessor(string specialIndex)
    {
        GameSession session = Profile.getInstance().activeSession;
        string flag;
        if (session.GetQuest(specialIndex) == null && QUEST_OVER_FLAGS.TryGetValue(specialIndex, out flag) && !session.hasFlag(flag))
        {
            session.flagList.Add(flag);
        }
    }
}
