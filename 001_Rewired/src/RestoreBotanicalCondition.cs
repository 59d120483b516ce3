/*
 * Single-step goal: restoring the botanical building counts as 1 of 1. The status text and the
 * target island both come from the first island holding an "ixnenex_botanical" building; when
 * there is none they are "Not found" and -1.
 */
using System.Collections.Generic;
using UnityEngine;

public class RestoreBotanicalCondition : Wincondition
{
    public const int MAX_BOTANICAL_PROGRESS = 1;
    public const int PROGRESS_IDX = 0;

    public const string BOTANICAL_CHANNEL = "botanical";
    public const string BOTANICAL_RESTORED_KEY = "br";

    /// <summary>
    /// The argument sets the revealed flag.
    /// </summary>
    public RestoreBotanicalCondition(bool _revealed) : base(ConditionType.PLANT_PLANTS, RestoreBotanicalCondition.MAX_BOTANICAL_PROGRESS, _revealed)
    {
    }

    /// <summary>
    /// Before the island is visited, the text gives its direction from the capital island, reusing
    /// the lighthouse's text key. Once it is visited the text shows progress against the target,
    /// and once triggered it shows the done text.
    /// </summary>
    public override string getProgress(GameSession session)
    {
        List<IslandMapStruct> lighthouseIslands = session.currentMap.getIslandsWithBuilding("ixnenex_botanical");

        if (lighthouseIslands.Count > 0)
        {
            if (triggered)
            {
                return TranslationHandler.Translate("botanical_progress_done");                
            }
            else if (lighthouseIslands[0].visited)
            {
                return string.Format(TranslationHandler.Translate("botanical_progress"), progress, targetProgress);                
            }
            else
            {
                return string.Format(TranslationHandler.Translate("lighthouse_island_progress"), session.currentMap.capitalIsland.RelativePositionOfOtherCoordinatesAgainstThisIsle(lighthouseIslands[0].mapPos.x, lighthouseIslands[0].mapPos.y));                
            }
        }

        return "Not found";
    }

	public override int GetTargetIslandId(GameSession session)
	{
        List<IslandMapStruct> lighthouseIslands = session.currentMap.getIslandsWithBuilding("ixnenex_botanical");

        if (lighthouseIslands != null && lighthouseIslands.Count > 0)
        {
            return lighthouseIslands[0].islandId;
        }

		return -1;
	}
}
