using UnityEngine;

/// <summary>
/// Quest offer: shows a quest with its rewards; accepting adds it to the session's quest list when
/// a slot is free.
/// </summary>
public class QuestOfferWindow : MonoBehaviour
{
    public QuestDataDisplay questData;
    public GamepadMultiRowMenu menu;

    private QuestGenerator.Quest offeredQuest;
    private static readonly Vector2 HiddenPos = new Vector2(0f, -1500f);

    public void Show(QuestGenerator.Quest quest)
    {
        offeredQuest = quest;
        questData.Init(quest.GetName(), quest.GetDescription(), quest.goldReward, quest.ticketReward);
        MenuManager.OpenWithOverlay(gameObject, menu.gameObject, menu, HiddenPos, () => {
            menu.RefreshIndicator();
        });
    }

    public void Accept()
    {
        GameSession session = Profile.getInstance().activeSession;
        if (session.AddQuest(offeredQuest))
        {
            MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.questStart);
            QuestAnimator.OnQuestAccepted(offeredQuest);
            // A story quest may already meet its first steps.
            session.CheckPlotQuests("");
            session.AdvanceStep(GameSession.TUTORIAL_STEP.GET_GUILD_TASK_WAIT, GameSession.TUTORIAL_STEP.VISIT_MARKET);
        }
        else
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("complete_quest_first"), false);
        }
        Close();
    }

    public void Close()
    {
        MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, HiddenPos, null);
    }
}
