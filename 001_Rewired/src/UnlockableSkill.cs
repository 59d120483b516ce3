/*
 * Represents one skill with a level from 0 to max_level and an optional table of per-level effect
 * values; on construction it registers itself by hash in a shared dictionary. The effect table
 * drives both the gameplay fraction returned by getPercentageBasedOnLevelEffects and the number
 * inserted into the translated description.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UnlockableSkill
{


    public const int NULL_REQUIREMENT_HASH = 0;

    public string name;
    public string desc;
    public int dependency;

    public int hash;

    public int max_level;
    public int level;

    public int[] levelEffects;

    /// <summary>
    /// The skill's key is the string's hash code, used both as the dictionary key and as the
    /// returned skill id.
    /// </summary>
    public static int GetHashCode(string skillname)
    {
        return skillname.GetHashCode();
    }

    public bool CanLevelUp()
    {
        return level < max_level;
    }

    /// <summary>
    /// Stores itself in skill_list under the hash, replacing any skill already registered there,
    /// and returns the hash through skill_id. Every skill starts at level 0.
    /// </summary>
    public UnlockableSkill(string skill_hash, string _name, string _desc,int _dependency, int _max_level,ref Dictionary<int, UnlockableSkill> skill_list,ref int skill_id , int[] _levelEffects = null)
    {
        hash = UnlockableSkill.GetHashCode(skill_hash);
        skill_id = hash;
        name = _name;
        desc = _desc;
        dependency = _dependency;
        levelEffects = (int[])_levelEffects;

        skill_list[hash] = this;
        max_level = _max_level;
        level = 0;
    }

    /// <summary>
    /// Level 0 gives 0. Level n gives levelEffects[n−1] / 100; with effects {5, 10, 15}, level 2
    /// gives 0.10.
    /// </summary>
    public float getPercentageBasedOnLevelEffects()
    {
        if(level == 0)
        {
            return 0;
        }
        return (levelEffects[level - 1] / 100f);
    }

    /// <summary>
    /// Raises the level by one, clamped to max_level. The log line is written only when the level
    /// actually rose.
    /// </summary>
    public void LevelUp()
    {
        level++;
        if(level > max_level)
        {
            level = max_level;
            return;
        }
        Debug.Log("levelled up " + name);
    }

    /// <summary>
    /// formatted using the level effect
    /// </summary>
    /// <returns></returns>
    public string GetTranslatedDescription(bool forLevelUp)
    {
        // Without an effect table, the translated text is returned without formatting.
        if(levelEffects == null)
        {
            return TranslationHandler.Translate(desc);
        }
        if (forLevelUp)
        {
            // Level-up text shows the current level's effect, with the index clamped between 0 and
            // the table's end. With {5, 10, 15} at level 2, it shows 10.
            return String.Format(TranslationHandler.Translate(desc), "<color=#298757>" + levelEffects[Mathf.Min(Mathf.Max(0, level - 1), levelEffects.Length - 1)] + "</color>");
        }
        else
        {
            // Otherwise it shows the effect at index level, which is the next level's value,
            // clamped to the last entry. With {5, 10, 15} at level 0, it shows 5.
            return String.Format(TranslationHandler.Translate(desc), "<color=#c1354b>" + levelEffects[Mathf.Min(level, levelEffects.Length - 1)] + "</color>");
        }

    }

        public string GetTranslatedName()
    {
        return TranslationHandler.Translate(name);
    }

}
