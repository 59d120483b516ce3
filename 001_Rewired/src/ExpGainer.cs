/*
 * Tracks experience and level, rolls surplus experience into level-ups and broadcasts each gain on
 * EXP_CHANNEL. Save writes exp, level and BASE_EXP, and the reading constructor reads them back in
 * that same order.
 */
using UnityEngine;
using System.IO;

public class ExpGainer {

	float BASE_EXP = 100;
	public const string EXP_CHANNEL = "EXP_GAINED";
	public const string EXP_GAINED_MESSAGE_KEY = "EXP_GAINED";
	public const string SKILL_LEARNED_MESSAGE_KEY = "SKILL_LEARNED";


	public const int HAD_LEVEL_UP_KEY = 0;
	public const int LEVEL_VALUE_KEY = 1;
	public const int CURRENT_EXP_KEY = 2;

	double exp;
	int level;

	public ExpGainer()
	{
		level = 0;
	}

	public ExpGainer(BinaryReader reader, int loadedSaveVer)
	{
		exp = reader.ReadDouble();
		level = reader.ReadInt32();
		BASE_EXP = reader.ReadSingle();
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(exp);
		writer.Write(level);
		writer.Write(BASE_EXP);
	}
		

	public void GainExp(double expGained)
	{
		exp += expGained;

		bool leveledUp = false;

		// The threshold is BASE_EXP*(level+1) plus 10% of BASE_EXP*(level+2). With BASE_EXP 100 at
		// level 0 it is 120, so gaining 130 leaves level 1 with 10 exp, while gaining exactly 120
		// does not level up.
		while(exp > getMaxLevelExp())
		{
			exp -= getMaxLevelExp();
			level++;
			leveledUp = true;
		}

		ObserverEngine.ObserverMessage expGainedMessage = new ObserverEngine.ObserverMessage(EXP_GAINED_MESSAGE_KEY);
		expGainedMessage.data[HAD_LEVEL_UP_KEY] = leveledUp;
		expGainedMessage.data[LEVEL_VALUE_KEY] = level;
		expGainedMessage.data[CURRENT_EXP_KEY] = exp;
		SingletonTemplate<ObserverEngine>.instance.SendGameMessage(EXP_CHANNEL, expGainedMessage);
	}

	public double getLevelExp(int lvl)
	{
		return BASE_EXP * (lvl + 1);
	}

	public double getMaxLevelExp()
	{
		return getLevelExp(level) + getLevelExp(level + 1) * 0.1f;
	}

	public double getExp()
	{
		return exp;
	}

	public int getLevel()
	{
		return level;
	}

	public float getLevelProgress()
	{
		return (float)(exp / getMaxLevelExp());
	}
}
