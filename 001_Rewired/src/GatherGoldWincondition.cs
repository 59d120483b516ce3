using UnityEngine;

public class GatherGoldWincondition : Wincondition
{
    public GatherGoldWincondition(int targetAmount, bool _revealed) : base(ConditionType.GET_RICH, targetAmount, _revealed) { }

    public override string getProgress(GameSession session)
    {
        if (triggered)
        {
            // Once triggered, only the target amount is shown, not the final gold total.
            return string.Format(TranslationHandler.Translate("gold_goal_progress_done"), targetProgress);
        }
        else
        {
            return string.Format(TranslationHandler.Translate("gold_goal_progress"), progress, targetProgress);
        }
    }
}
