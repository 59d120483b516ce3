using TMPro;
using UnityEngine;

/// <summary>
/// Quest offer: shows a quest with its rewards; accepting adds it to the session's quest list when
/// a slot is free.
/// </summary>
public class QuestOfferWindow : MonoBehaviour
{
    public TextMeshProUGUI header;
    public TextMeshProUGUI description;
    public TextMeshProUGUI rewards;
    public GamepadMultiRowMenu menu;

    private QuestGenerator.Quest offeredQuest;
    private static readonly Vector2 HiddenPos = new Vector2(0f, -1500f);

    public void Show(QuestGenerator.Quest quest)
    {
        offeredQuest = quest;
        header.text = quest.GetName();
        description.text = quest.GetDescription();
        rewards.text = string.Format(TranslationHandler.Translate("quest_rewards"), quest.goldReward, quest.ticketReward, quest.expReward);
        MenuManager.OpenWithOverlay(gameObject, menu.gameObject, menu, HiddenPos, () => {
            menu.RefreshIndicator();
        });
    }

    public void Accept()
    {
        GameSession session = Profile.getInstance().activeSession;
        if (session.CanAddQuest() && session.AddQuest(offeredQuest))
        {
            MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.questStart);
            // A story quest may already meet its first steps.
            session.CheckPlotQuests("");
        }
        else
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("quest_log_full"), false);
        }
        Close();
    }

    public void Close()
    {
        MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, HiddenPos, null);
    }
}
