using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class SteamWrapper {
    /// <summary>
    /// The handle must stay referenced by this field, or the callback registration can be collected
    /// and stats never arrive.
    /// </summary>
    protected Callback<UserStatsReceived_t> m_UserStatReceived;//registers as an event when we have received the stats of our profile
    bool m_bRequestedStats;
    bool m_bUserStatsReceived;
    //? these are the stat values we keep track of
    Dictionary<string, int> INT_STAT_VALUES = new Dictionary<string, int> {
        { "stat_systems", 0},
        { "stat_bosses_destroyed", 0},
        { "stat_candy", 0 },
        { "stat_meteors_crushed", 0}
    };

    private float tLastStatUpdate = 0f;
    private const float STAT_UPDATE_INTERVAL = 60f;

    private static readonly Dictionary<AchievementWrapper.AType, string> UNLOCKABLE_STEAM_ACHIEVEMENTS = new Dictionary<AchievementWrapper.AType, string> {
        { AchievementWrapper.AType.FEED_FISH_GOD, "achievement_fish_god_fed"},
        { AchievementWrapper.AType.GET_RICH, "achievement_got_rich"},
        { AchievementWrapper.AType.FIND_GIANT_ISLAND, "achievement_giants_found"},
        { AchievementWrapper.AType.BOUGHT_AN_ISLAND, "achievement_island_bought"},
        { AchievementWrapper.AType.INVESTED_INTO_BANK, "achievement_bank_invested"},
        { AchievementWrapper.AType.BOUGHT_A_SHIP, "achievement_ship_bought"},
        { AchievementWrapper.AType.FUELED_A_SHIP, "achievement_ship_fueled"},
        { AchievementWrapper.AType.COMPLETED_A_QUEST, "achievement_quest_completed"},
        { AchievementWrapper.AType.TOO_BIG_TO_FAIL, "achievement_too_big_to_fail"},
        { AchievementWrapper.AType.SUPPLIER, "achievement_inn_supplier"},
        { AchievementWrapper.AType.LIGHTHOUSE_BUILDER, "achievement_lighthouse"},
        { AchievementWrapper.AType.BOTANICAL, "achievement_botanical"}
        };

    public SteamWrapper() {
        //! m_ prefix is for a member variable
        // set the user stat received callback up, requesting stats from the API
        // the call to RequestCurrentStats returns a bool of success which is logged
        // in with our m_bRequestedStats
        m_bUserStatsReceived = false;
        m_UserStatReceived = Callback<UserStatsReceived_t>.Create(OnStatReceived);
        // False here means the request was not sent and OnStatReceived will not fire for it.
        m_bRequestedStats = SteamUserStats.RequestCurrentStats();

    }

    //? This receives the stats after they were requested and adds the received stat values to our stat dictionary
    private void OnStatReceived(UserStatsReceived_t pCallback) {
        //? flags us as having received stats from our API
        m_bUserStatsReceived = true;
        //? iterate through all the values we're getting from the API and sum them up in our dictionary
        List<string> keys = new List<string>();
        foreach (string key in INT_STAT_VALUES.Keys) {
            keys.Add(key);
        }
        foreach (string key in keys) {
            int temp = 0;
            if (SteamUserStats.GetStat(key, out temp)) {
                // Adds to the current value, so a second callback adds the fetched stats again
                // instead of replacing them.
                INT_STAT_VALUES[key] += temp;
            } else {
                Debug.LogWarning("Could not receive stat " + key + " from Steam.");
            }
        }
    }

    public void UnlockAchievement(AchievementWrapper.AType unlockedAchievement) {
        // SetAchievement only marks the change locally; StoreStats is what sends it, and it is
        // skipped when the name is unknown or setting failed.
        if (UNLOCKABLE_STEAM_ACHIEVEMENTS.ContainsKey(unlockedAchievement) && SteamUserStats.SetAchievement(UNLOCKABLE_STEAM_ACHIEVEMENTS[unlockedAchievement])) {
            SteamUserStats.StoreStats();
        }
    }
}
