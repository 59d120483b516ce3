/*
 * Base goal shared by every win condition. It holds the progress count, the target, and the
 * triggered and revealed flags, sends the victory message when progress reaches the target, and
 * writes and reads a fixed binary record. Subclasses override the status text and the target
 * island. loadWincondition reads a type tag, builds the matching subclass with placeholder
 * targets, then lets Load overwrite them from the save.
 */
using System.Collections.Generic;

public class Wincondition
{
	public enum ConditionLength
	{
		SHORT,
		MEDIUM,
		LONG,
		VERY_LONG
	}

	public enum ConditionType
	{
		NONE,
		GET_RICH,
		PLANT_PLANTS,
		FEED_THE_MONSTER,
		BUILD_A_LIGHTHOUSE,
		OWN_6_ISLANDS,
		REVEAL_WHOLE_MAP,
		SUPPLY_INNS,
		STORY_CAMPAIGN_MULTIPLE,
		GO_TO_SECTOR
	}		

	public const int VICTORY_MSG_OBJ_TYPE_KEY = 0;

	/// <summary>
	/// Pairs of game length and goal amount. Only the list constructors fill it; the other
	/// constructor leaves it null.
	/// </summary>
	public List<KeyValuePair<ConditionLength, int>> conditionTypes;
	public ConditionType conditionType;

	public int progress;
	public int targetProgress;
	public bool triggered;
	public bool revealed;

	public string GetName()
	{
		switch(conditionType)
		{
			case ConditionType.BUILD_A_LIGHTHOUSE:
				return TranslationHandler.Translate("objective_lighthouse_name");

			case ConditionType.FEED_THE_MONSTER:
				return TranslationHandler.Translate("objective_fish_name");

			case ConditionType.SUPPLY_INNS:
				return TranslationHandler.Translate("objective_inns_name");

			case ConditionType.STORY_CAMPAIGN_MULTIPLE:
				return TranslationHandler.Translate("objective_campaign_name");

			case ConditionType.GET_RICH:
				return TranslationHandler.Translate("objective_gold_name");

			case ConditionType.PLANT_PLANTS:
				return TranslationHandler.Translate("objective_botanical_name");

			case ConditionType.NONE:
				return TranslationHandler.Translate("objective_none");

			default:
				return "-";
		}
	}

	/// <summary>
	/// This path leaves targetProgress at 0 and revealed false.
	/// </summary>
	public Wincondition(ConditionType _conditionType, List<KeyValuePair<ConditionLength, int>> possibleConditions)
	{
		revealed = false;
		conditionType = _conditionType;
		progress = 0;
		conditionTypes = possibleConditions;
	}

	/// <summary>
	/// A choosable goal with its amount for each game length (SHORT, MEDIUM, LONG, VERY_LONG).
	/// </summary>
	protected Wincondition(ConditionType _conditionType, int shortGoal, int mediumGoal, int longGoal, int veryLongGoal)
		: this(_conditionType, new List<KeyValuePair<ConditionLength, int>>{
			new KeyValuePair<ConditionLength, int>(ConditionLength.SHORT, shortGoal),
			new KeyValuePair<ConditionLength, int>(ConditionLength.MEDIUM, mediumGoal),
			new KeyValuePair<ConditionLength, int>(ConditionLength.LONG, longGoal),
			new KeyValuePair<ConditionLength, int>(ConditionLength.VERY_LONG, veryLongGoal)
		})
	{
	}

	public Wincondition(ConditionType _conditionType, int _targetProgress, bool remember)
	{
		revealed = remember;
		conditionType = _conditionType;
		progress = 0;
		targetProgress = _targetProgress;
	}

	public bool AddToProgress(int _amount)
	{		
		return SetProgress(progress + _amount);		
	}

	// true if we just reached goal
	public bool SetProgress(int newProgressValue)
	{
		if (!triggered)
		{
			progress = newProgressValue;

			if (progress >= targetProgress)
			{
				var winMessage = new ObserverEngine.ObserverMessage("GAME_VICTORY");

				// Slot 0 of the message data carries the goal type as an int.
				winMessage.data[VICTORY_MSG_OBJ_TYPE_KEY] = (int)conditionType;

				SingletonTemplate<ObserverEngine>.instance.SendGameMessage("GAME_STATE", winMessage);

				return true;
			}
		}

		return false;
	}

	public int getRemainingProgress()
	{
		// With a target of 15000, progress 12000 leaves 3000, and progress 16000 gives 0 rather
		// than -1000.
		if (progress > targetProgress)
		{
			return 0;
		}

		return (targetProgress - progress);
	}

    public virtual string getProgress(GameSession session)
    {
        if (conditionType == ConditionType.NONE)
        {
            return TranslationHandler.Translate("infinite_mode");
        }
        return progress + "/" + targetProgress;
    }

	public virtual string getModeDescription(GameSession session)
    {
		return getProgress(session);
    }

	public virtual void Save(System.IO.BinaryWriter writer)
	{
		writer.Write((int)conditionType);
		writer.Write(progress);
		writer.Write(targetProgress);
		writer.Write(triggered);
		writer.Write(revealed);
	}

	public virtual void Load(System.IO.BinaryReader reader, int loadedSaveVer)
	{
		// Field order must match Save: type, progress, target, triggered, revealed.
		conditionType = (ConditionType)reader.ReadInt32();
		progress = reader.ReadInt32();
		targetProgress = reader.ReadInt32();

		// Saves older than version 5 have no triggered flag, and saves older than 15 have no
		// revealed flag. Their goals load untriggered and revealed.
		if(loadedSaveVer < 5)
        {
			triggered = false;
        }
        else
        {
			triggered = reader.ReadBoolean();
		}

		if(loadedSaveVer < 15)
        {
			this.revealed = true;
        }
        else
        {
			this.revealed = reader.ReadBoolean();
		}
	}

	public virtual int GetTargetIslandId(GameSession session)
	{
		return -1;
	}

	public virtual bool IsGoalIsland(GameSession session, IslandMapStruct its, bool trueIfRevealed)
	{
		// Matches the island by id. When trueIfRevealed is set, the goal must also be revealed.
		return ((GetTargetIslandId(session) == its.islandId) && (trueIfRevealed == true ? revealed : true));
	}

	public static Wincondition loadWincondition(System.IO.BinaryReader reader, int loadedSaveVer)
    {
		Wincondition condition = null;
		// The type tag read here is followed by the full record, which itself begins with the type
		// again; Load reads that second copy.
		var loadedCondType = (Wincondition.ConditionType)reader.ReadInt32();
		switch (loadedCondType)
		{
			case Wincondition.ConditionType.NONE:
				// The targets passed here are placeholders; Load replaces the type, progress and
				// target.
				condition = new Wincondition(loadedCondType, 0, true);
				break;
			case Wincondition.ConditionType.GET_RICH:
				condition = new GatherGoldWincondition(0, true);
				break;
			case Wincondition.ConditionType.FEED_THE_MONSTER:
				condition = new FeedTheMonsterCondition(0, true);
				break;
			case Wincondition.ConditionType.BUILD_A_LIGHTHOUSE:
				condition = new BuildLighthouseWincondition(0, true);
				break;
			case Wincondition.ConditionType.SUPPLY_INNS:
				condition = new SupplyInnsCondition(0, true);
				break;
			case Wincondition.ConditionType.PLANT_PLANTS:
				condition = new RestoreBotanicalCondition(true);
				break;
			case Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE:
				condition = new MultipleConditions(0);
				break;
		}
		condition.Load(reader, loadedSaveVer);
		return condition;
    }
}
