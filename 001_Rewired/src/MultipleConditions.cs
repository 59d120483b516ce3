/*
 * Bundles the campaign's five goals and forwards progress text, target island and goal-island
 * checks to the goal at currentlySelectedConditionIndex. The mode description counts how many of
 * the bundled goals are triggered. Save and Load must stay mirrored, because each child is written
 * as its type followed by its own full record.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MultipleConditions : Wincondition
{
    public const int MAX_LIGHTHOUSE_STEP_PROGRESS = 5;
    public const int PROGRESS_IDX = 0;

    public const string LIGHTHOUSE_CHANNEL = "lighthouse";
    public const string BUILD_PROGRESS_KEY = "buildprogress";

    public Wincondition currentlySelectedCondition;
    public List<Wincondition> allConditions;
    public int currentlySelectedConditionIndex;

    public MultipleConditions() : this(4) { }

    public MultipleConditions(int duration) : base(ConditionType.STORY_CAMPAIGN_MULTIPLE, duration, true)
    {
        allConditions = new List<Wincondition>() {
            new BuildLighthouseWincondition(5, false),
            new SupplyInnsCondition(4, false),
            new FeedTheMonsterCondition(800, false),
            new GatherGoldWincondition(15000, true),
            new RestoreBotanicalCondition(false)
        };
        // With five goals the index starts at 3, which is the gold goal.
        currentlySelectedConditionIndex = allConditions.Count - 2;
    }

    public override string getProgress(GameSession session)
    {
        return allConditions[currentlySelectedConditionIndex].getProgress(session);
    }

    public override int GetTargetIslandId(GameSession session)
    {
        return allConditions[currentlySelectedConditionIndex].GetTargetIslandId(session);
    }

    /// <summary>
    /// For example, two of five triggered gives the campaign name followed by " (2/5)".
    /// </summary>
    public override string getModeDescription(GameSession session)
    {
        int triggeredConditions = 0;
        for(int i = 0; i < allConditions.Count; i++)
        {
            if(allConditions[i].triggered)
            {
                triggeredConditions++;
            }
        }

        return GetName() + " (" + triggeredConditions + "/" + allConditions.Count + ")";
    }

    public override void Save(System.IO.BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(currentlySelectedConditionIndex);
        // Each child's type is written here and again at the start of its own Save.
        // loadWincondition consumes the first copy to pick the class, and the child's Load reads
        // the second.
        writer.Write(allConditions.Count);
        for(int i = 0; i < allConditions.Count; i++)
        {
            writer.Write((int)allConditions[i].conditionType);
            allConditions[i].Save(writer);
        }        
    }

    public override void Load(System.IO.BinaryReader reader, int loadedSaveVer)
    {
        base.Load(reader, loadedSaveVer);
        currentlySelectedConditionIndex = reader.ReadInt32();
        int totalAmountOfConditions = reader.ReadInt32();
        // The list built by the constructor is replaced, so a campaign loaded with duration 0 ends
        // up with exactly the saved goals.
        allConditions = new List<Wincondition>();
        for(int i = 0; i < totalAmountOfConditions; i++)
        {
            allConditions.Add(Wincondition.loadWincondition(reader, loadedSaveVer));
        }
    }

    public override bool IsGoalIsland(GameSession session, IslandMapStruct its, bool trueIfRevealed)
    {
        return allConditions[currentlySelectedConditionIndex].IsGoalIsland(session, its, trueIfRevealed);        
    }
}
