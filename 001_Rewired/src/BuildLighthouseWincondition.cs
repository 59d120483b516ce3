/*
 * Reports and locates the lighthouse goal, which counts build steps toward a target of five by
 * default. Both getProgress and GetTargetIslandId look up islands holding an "ixnenex_lighthouse"
 * building and use only the first one found, so the two always point at the same island. The
 * progress count itself is stored and advanced by the Wincondition base class.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildLighthouseWincondition : Wincondition
{
    public const int MAX_LIGHTHOUSE_STEP_PROGRESS = 5;
    public const int PROGRESS_IDX = 0;

    public const string LIGHTHOUSE_CHANNEL = "lighthouse";
    public const string BUILD_PROGRESS_KEY = "buildprogress";

    public BuildLighthouseWincondition() : this(MAX_LIGHTHOUSE_STEP_PROGRESS, false) { }

    public BuildLighthouseWincondition(int maxBuildSteps, bool remember) : base(ConditionType.BUILD_A_LIGHTHOUSE, maxBuildSteps, remember) { }

    /// <summary>
    /// Picks one of three texts. Once triggered it shows the done text. Once the island is visited
    /// it shows the step count with the island's name. Otherwise it shows the island's direction as
    /// seen from the capital island.
    /// </summary>
    public override string getProgress(GameSession session)
    {
        List<IslandMapStruct> lighthouseIslands = session.currentMap.getIslandsWithBuilding("ixnenex_lighthouse");

        if (lighthouseIslands.Count > 0)
        {
            if (triggered)
            {
                return TranslationHandler.Translate("lighthouse_island_progress_done");
            }
            else if (lighthouseIslands[0].visited)
            {
                return string.Format(TranslationHandler.Translate("lighthouse_progress"), progress, targetProgress, lighthouseIslands[0].name);                
            }
            else
            {
                return string.Format(TranslationHandler.Translate("lighthouse_island_progress"), session.currentMap.capitalIsland.RelativePositionOfOtherCoordinatesAgainstThisIsle(lighthouseIslands[0].mapPos.x, lighthouseIslands[0].mapPos.y));                
            }
        }

        return "Not found";
    }

	/// <summary>
	/// Returns -1 when no island has a lighthouse.
	/// </summary>
	public override int GetTargetIslandId(GameSession session)
	{
        List<IslandMapStruct> lighthouseIslands = session.currentMap.getIslandsWithBuilding("ixnenex_lighthouse");

        if (lighthouseIslands != null && lighthouseIslands.Count > 0)
        {
            return lighthouseIslands[0].islandId;
        }

		return -1;
	}
}
