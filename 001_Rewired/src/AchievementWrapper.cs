using System;
using UnityEngine;

/// <summary>
/// Wrapper class for achievement unlocking. Achievements exist outside of the app,
/// e.g. Steam Achievements. This way, it is possible to separate the logic so we do not have to use platform-specific
/// code anywhere else in our game besides this wrapper.
/// </summary>
public class AchievementWrapper {
    /// <summary>
    /// Each value needs a matching entry in the Steam name map in SteamWrapper, or unlocking it
    /// does nothing.
    /// </summary>
    public enum AType {
        FEED_FISH_GOD,
        GET_RICH,
        FIND_GIANT_ISLAND,
        BOUGHT_AN_ISLAND,
        INVESTED_INTO_BANK,
        BOUGHT_A_SHIP,
        FUELED_A_SHIP,
        COMPLETED_A_QUEST,
        TOO_BIG_TO_FAIL,
        SUPPLIER,
        LIGHTHOUSE_BUILDER,
        BOTANICAL
    }

    /// <summary>
    /// Calls the unlocking function of steamworks: SteamUserStats.SetAchievement(string achievementName);
    /// 
    /// NOTE IF WORKING WITH STEAM: STEAM User Statistics schema gets cached after restart client for a maximum of
    /// 15-30 minutes. Changing a stat will cause the cache to be immediately invalidated, but achievements do not.
    /// Have to change a stat to test achievements!
    /// </summary>
    /// <param name="aType"></param>
    public static void Complete(AType aType) {
        try {
            // Only a present Steam wrapper gets the unlock, so builds without Steam skip
            // achievements silently.
            if (Profile.getInstance().steamWrapper != null) {
                Profile.getInstance().steamWrapper.UnlockAchievement(aType);
            }
        } catch (Exception e) {
            Debug.Log("Could not complete achievement " + aType + "due to error:" + e.Message);
        }
    }
}
