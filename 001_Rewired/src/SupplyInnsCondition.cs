/*
 * Inn goal in two stages. The status text first counts visited inn islands, then counts supplied
 * inns once enough have been visited. RefreshProgress recomputes the progress from scratch rather
 * than adding to it.
 */
using UnityEngine;

public class SupplyInnsCondition : Wincondition
{
    public const string SUPPLY_INNS_KEY = "INNS_SUPPLIED";

    // Inns to supply per game length; the campaign asks for 4.
    public SupplyInnsCondition() : base(ConditionType.SUPPLY_INNS, 2, 4, 6, 8) { }

    public SupplyInnsCondition(int targetAmount, bool remember) : base(ConditionType.SUPPLY_INNS, targetAmount, remember) { }

    public override string getProgress(GameSession session)
    {
        var innIslands = session.currentMap.getIslandsWithBuilding("ixnenex_inn");

        if (innIslands.Count > 0)
        {
            if (triggered)
            {
                return TranslationHandler.Translate("inn_progress_done");
            }
            else
            {
                int visitedInn = 0;
                for(int i = 0; i < innIslands.Count; i++)
                {
					if(innIslands[i].visited)
					{
                        visitedInn++;
					}
				}

                // For example, with a target of 4 and 3 inns visited, the text reads 3 of 4 inns
                // found. At 4 visited it switches to showing progress, which is the supplied
                // count.
                if(visitedInn >= targetProgress)
				{
                    return string.Format(TranslationHandler.Translate("inn_progress"), progress, targetProgress);
                }
                else
				{
                    return string.Format(TranslationHandler.Translate("find_inns_island_progress"), visitedInn, targetProgress);
                }
                
            }
        }

        return "Not found";
    }

    public void RefreshProgress(GameSession session)
    {
		var innIslands = session.currentMap.getIslandsWithBuilding("ixnenex_inn");

        if (innIslands.Count > 0)
        {
            int visitedSuppliedInn = 0;
            for (int i = 0; i < innIslands.Count; i++)
            {
                if (innIslands[i].visited)
                {
                    // An inn counts as supplied only when its trust rating is exactly 4. Unvisited
                    // inns are skipped whatever their rating.
                    if((innIslands[i].GetFirstTileWithType("ixnenex_inn", false) as InnTileStruct).trustRating == 4)
					{
                        // it's supplied
                        visitedSuppliedInn++;
					}
                }
            }

            // Because this sets rather than adds, an inn losing its rating can lower progress.
            // Reaching the target through SetProgress sends the victory message.
            SetProgress(visitedSuppliedInn);
        }
    }

    public override bool IsGoalIsland(GameSession session, IslandMapStruct its, bool trueIfRevealed)
	{
		if(trueIfRevealed)
			return revealed && its.HasTile("ixnenex_inn");

		return its.HasTile("ixnenex_inn");
	}
}
