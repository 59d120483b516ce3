/*
 * Holds the captain's experience and skills, and writes and reads them in the same order:
 * experience first, then skills.
 */
using UnityEngine;

public class Captain
{
	public ExpGainer captainExp;
	public GameSkills gameSkills;

	public Captain()
	{
		captainExp = new ExpGainer();
		gameSkills = new GameSkills();
	}

	public Captain(System.IO.BinaryReader reader, int loadedSaveVer)
	{
		captainExp = new ExpGainer(reader, loadedSaveVer);
		this.gameSkills = new GameSkills();
		gameSkills.Load(reader, loadedSaveVer);
	}

	public void Save(System.IO.BinaryWriter writer)
	{
		captainExp.Save(writer);
		this.gameSkills.Save(writer);
	}

	/// <summary>
	/// Each level grants one point, so level 7 with skills totalling 5 leaves 2; a skill total
	/// above the level gives a negative result.
	/// </summary>
	public int GetSparePoints()
	{
		return captainExp.getLevel() - gameSkills.totalSkillLevel();
	}

	public bool HasSparePoints()
	{
		return captainExp.getLevel() > gameSkills.totalSkillLevel();
	}
}
