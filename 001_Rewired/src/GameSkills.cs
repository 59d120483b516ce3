/*
 * Registers the captain's unlockable skills in a dictionary keyed by skill id, and saves and loads
 * their levels. Each UnlockableSkill constructor is given availableSkills and one static id field
 * by ref, and the lookups elsewhere find skills under these ids. A prerequisite argument is read
 * when its line runs, so a skill has to be created after the skill it names, and the constructor
 * lines must keep their order. Load only updates levels of skills the constructor has already
 * registered.
 */
using System.Collections.Generic;
using System.IO;

public class GameSkills
{
    /// <summary>
    /// Static and shared by every instance, yet set from the instance constructor, so each new
    /// GameSkills rewrites them; they hold 0 until the first one is built.
    /// </summary>
    public static int SHIP_SPEED_ID;
    public static int FUEL_EFFICIENCY_ID;
    public static int MARKET_SUCCESS_PERCENTAGE_SKILL_ID;
    public static int MARKET_PRICE_SKILL_ID;
    public static int OPTIMIZATION_SKILL_ID;
    public static int ECONOMICAL_SKILL_ID;
    public static int FARMER_SKILL_ID;
    public static int MINE_SUPERVISOR_SKILL_ID;
    public static int ISLAND_EXPANSION_SKILL_ID;
    public static int GATHERER_SKILL_ID;
    public static int TOOL_DURABILITY_SKILL_ID;
    public static int GLASSMAKER_SKILL_ID;
    public static int BLACKSMITHY_SKILL_ID;
    public static int BAKER_SKILL_ID;
    public static int RECRUITER_SKILL_ID;
    public static int UPGRADE_EFFICIENCY_SKILL_ID;
    public static int PLENTIFUL_SKILL_ID;
    public static int BANKING_SKILL_ID;

    /// <summary>
    /// A prerequisite of 0 is passed for skills that start a branch. The level argument and the
    /// length of the int array agree on every line.
    /// </summary>
    public GameSkills()
    {
        new UnlockableSkill("travel_time", "travel_time_name", "travel_time_desc", 0, 2, ref availableSkills, ref SHIP_SPEED_ID, new int[] { 10, 20 });
        new UnlockableSkill("fuel_efficiency", "fuel_efficiency_name", "fuel_efficiency_desc", SHIP_SPEED_ID, 2, ref availableSkills, ref FUEL_EFFICIENCY_ID, new int[] { 10, 20 });
        new UnlockableSkill("tax_optimization", "tax_optimization_skill_name", "tax_optimization_skill_desc", 0, 2, ref availableSkills, ref OPTIMIZATION_SKILL_ID, new int[] { 25, 50 });
        new UnlockableSkill("plentiful", "plentiful_skill_name", "plentiful_skill_desc", OPTIMIZATION_SKILL_ID, 1, ref availableSkills, ref PLENTIFUL_SKILL_ID, new int[] { 25 });
        new UnlockableSkill("market_percentage", "market_percentage_skill_name", "market_percentage_skill_desc", PLENTIFUL_SKILL_ID, 3, ref availableSkills, ref MARKET_SUCCESS_PERCENTAGE_SKILL_ID, new int[] { 5, 10, 15 });
        new UnlockableSkill("market_bargaining", "market_bargaining_skill_name", "market_bargaining_skill_desc", MARKET_SUCCESS_PERCENTAGE_SKILL_ID, 3, ref availableSkills, ref MARKET_PRICE_SKILL_ID, new int[] { 13, 25, 40 });
        new UnlockableSkill("recruiter", "recruiter_skill_name", "recruiter_skill_desc", 0, 1, ref availableSkills, ref RECRUITER_SKILL_ID, new int[] { 50 });
        new UnlockableSkill("economical", "economical_skill_name", "economical_skill_desc", 0, 2, ref availableSkills, ref ECONOMICAL_SKILL_ID, new int[] { 10, 20 });
        new UnlockableSkill("island_expansion", "island_expansion_skill_name", "island_expansion_skill_desc", 0, 1, ref availableSkills, ref ISLAND_EXPANSION_SKILL_ID, new int[] { 1 });
        new UnlockableSkill("upgrade_efficiency", "upgrade_skill_name", "upgrade_skill_desc", 0, 1, ref availableSkills, ref UPGRADE_EFFICIENCY_SKILL_ID, new int[] { 25 });
        new UnlockableSkill("gatherer", "gatherer_skill_name", "gatherer_skill_desc", 0, 2, ref availableSkills, ref GATHERER_SKILL_ID, new int[] { 1, 2 });
        new UnlockableSkill("tool_durability", "tool_durability_skill_name", "tool_durability_skill_desc", GATHERER_SKILL_ID, 2, ref availableSkills, ref TOOL_DURABILITY_SKILL_ID, new int[] { 25, 50 });
        new UnlockableSkill("farmer", "farmer_skill_name", "farmer_skill_desc", GATHERER_SKILL_ID, 1, ref availableSkills, ref FARMER_SKILL_ID, new int[] { 15 });
        new UnlockableSkill("glassmaker", "glassmaker_skill_name", "glassmaker_skill_desc", 0, 2, ref availableSkills, ref GLASSMAKER_SKILL_ID, new int[] { 20, 40 });
        new UnlockableSkill("blacksmith", "blacksmith_skill_name", "blacksmith_skill_desc", 0, 2, ref availableSkills, ref BLACKSMITHY_SKILL_ID, new int[] { 20, 40 });
        new UnlockableSkill("baker", "baker_skill_name", "baker_skill_desc", 0, 1, ref availableSkills, ref BAKER_SKILL_ID, new int[] { 50 });
        new UnlockableSkill("mine_supervisor", "mine_supervisor_skill_name", "mine_supervisor_skill_desc", 0, 2, ref availableSkills, ref MINE_SUPERVISOR_SKILL_ID, new int[] { 15, 30 });
        new UnlockableSkill("banking", "banking_skill_name", "banking_skill_desc", 0, 2, ref availableSkills, ref BANKING_SKILL_ID, new int[] { 1, 2 });
    }

    /// <summary>
    /// The field initializer runs before the constructor body, so the ref arguments there refer to
    /// this new dictionary.
    /// </summary>
    public Dictionary<int, UnlockableSkill> availableSkills = new Dictionary<int, UnlockableSkill>();

    /// <summary>
    /// Reads pairs of id and level. Ids that are not registered are still read, so the stream stays
    /// aligned, and registered skills missing from the save keep their current level.
    /// </summary>
    public void Load(BinaryReader reader, int loadedSaveVer)
    {
        int size = reader.ReadInt32();
        for (int i = 0; i < size; ++i)
        {
            int index = reader.ReadInt32();
            int level = reader.ReadInt32();
            if (availableSkills.ContainsKey(index))
            {
                availableSkills[index].level = level;
            }
        }
    }

    /// <summary>
    /// Writes the count, then each id and level in dictionary order; Load matches by id, so it does
    /// not depend on that order.
    /// </summary>
    public void Save(BinaryWriter writer)
    {
        writer.Write(availableSkills.Count);
        foreach (KeyValuePair<int, UnlockableSkill> kvp in availableSkills)
        {
            writer.Write(kvp.Key);
            writer.Write(kvp.Value.level);
        }
    }

    /// <summary>
    /// Turns the skill name into its dictionary key through UnlockableSkill.GetHashCode, and
    /// returns null when no skill has that key.
    /// </summary>
    public UnlockableSkill getSkill(string skill_id)
    {
        int s = UnlockableSkill.GetHashCode(skill_id);

        if (availableSkills.ContainsKey(s))
        {
            return availableSkills[s];
        }

        return null;
    }

    /// <summary>
    /// An unknown id gives level 0, whereas GameSession.GetMaxBuildTiles indexes the dictionary
    /// directly.
    /// </summary>
    public int GetSkillLevel(int SKILL_ID)
    {

        if (availableSkills.ContainsKey(SKILL_ID))
        {
            return availableSkills[SKILL_ID].level;
        }

        return 0;
    }

    /// <summary>
    /// Adds up the levels of all registered skills; for example, levels 2, 1 and 0 give 3.
    /// </summary>
    public int totalSkillLevel()
    {
        int count = 0;
        foreach (KeyValuePair<int, UnlockableSkill> kvp in availableSkills)
        {
            count += kvp.Value.level;
        }
        return count;
    }
}
