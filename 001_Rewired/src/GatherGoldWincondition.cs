/*
 * Gold goal whose text shows progress against the target, or only the target once triggered. For
 * example, 7500 gathered toward 15000 fills the "gold_goal_progress" text with 7500 and 15000.
 */
using UnityEngine;

public class GatherGoldWincondition : Wincondition
{
    // Gold to gather per game length; the campaign asks for 15000.
    public GatherGoldWincondition() : base(ConditionType.GET_RICH, 7500, 15000, 22500, 30000) { }

    public GatherGoldWincondition(int targetAmount, bool remember) : base(ConditionType.GET_RICH, targetAmount, remember) { }

    public override string getProgress(GameSession session)
    {
        if (triggered)
        {
            return string.Format(TranslationHandler.Translate("gold_goal_progress_done"), targetProgress);
        }
        else
        {
            return string.Format(TranslationHandler.Translate("gold_goal_progress"), progress, targetProgress);
        }
    }
}
