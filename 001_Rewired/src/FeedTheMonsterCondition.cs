/*
 * Tracks apples fed toward a target and builds its status text from the first island holding an
 * "ixnenex_hugefish" building. The text moves from finding that island, to a feed count once it is
 * visited, to done once triggered. GetTargetIslandId points at the same first island, or returns
 * -1 when there is none.
 */
using UnityEngine;

public class FeedTheMonsterCondition : Wincondition
{
    public const string FEED_CHANNEL = "monster";
    public const string FEED_MESSAGE_KEY = "apples";
    public const int APPLE_AMOUNT = 0;

    // Apples to feed per game length; the campaign asks for 800.
    public FeedTheMonsterCondition() : base(ConditionType.FEED_THE_MONSTER, 400, 800, 1200, 1600) { }

    public FeedTheMonsterCondition(int targetAmount, bool remember) : base(ConditionType.FEED_THE_MONSTER, targetAmount, remember) { }

    public override string getProgress(GameSession session)
    {
        var lighthouseIslands = session.currentMap.getIslandsWithBuilding("ixnenex_hugefish");

        if (lighthouseIslands.Count > 0)
        {
            if (triggered)
            {
                return TranslationHandler.Translate("fish_goal_progress_done_new");
            }
            else if (lighthouseIslands[0].visited)
            {
                // Once HugeFishProcessor.NameRevealed reports true, a different text key is used
                // for the same count. It reads the profile's active session, not the session
                // passed in.
                if (HugeFishProcessor.NameRevealed(Profile.getInstance().activeSession))
                    return string.Format(TranslationHandler.Translate("fish_goal_progress_sam"), progress, targetProgress);
                else
                    return string.Format(TranslationHandler.Translate("fish_goal_progress"), progress, targetProgress);
            }
            else
            {
                return string.Format(TranslationHandler.Translate("find_god_island_progress"), session.currentMap.capitalIsland.RelativePositionOfOtherCoordinatesAgainstThisIsle(lighthouseIslands[0].mapPos.x, lighthouseIslands[0].mapPos.y));
            }
        }

        return "Not found";
    }

    public override int GetTargetIslandId(GameSession session)
    {
        var lighthouseIslands = session.currentMap.getIslandsWithBuilding("ixnenex_hugefish");

        if (lighthouseIslands != null && lighthouseIslands.Count > 0)
        {
            return lighthouseIslands[0].islandId;
        }

        return -1;
    }
}
