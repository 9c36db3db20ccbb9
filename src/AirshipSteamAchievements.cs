using Steamworks;
using UnityEngine;

/// <summary>
/// Handles the initialization of the Steam achievements.
/// </summary>
public class AirshipSteamAchievements : MonoBehaviour
{
    private Callback<UserStatsReceived_t> statsRequestedResult;
    private Callback<UserStatsStored_t> statsStoredResult;
    private Callback<UserAchievementStored_t> achievementStoredResult;

    /// <summary>
    /// The database is initialized before the callbacks are registered and stats are requested.
    /// </summary>
    public void Initialize()
    {
        // Early out if this game is not using steamworks.
        if (!SteamManager.Initialized)
            return;

        AchievementDatabase.Inst.Initialize();

        // Setup steam achievement callback.
        statsRequestedResult = Callback<UserStatsReceived_t>.Create(OnStatsReceived);
        statsStoredResult = Callback<UserStatsStored_t>.Create(OnStatsStored);
        achievementStoredResult = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
        // Stats are fetched asynchronously; OnStatsReceived fires when they arrive.
        SteamUserStats.RequestCurrentStats();
    }

    private void OnStatsReceived(UserStatsReceived_t result)
    {
        if (!SteamManager.Initialized)
            return;
    }

    private void OnStatsStored(UserStatsStored_t result)
    {
        if (!SteamManager.Initialized)
            return;
    }

    private void OnAchievementStored(UserAchievementStored_t result)
    {
        if (!SteamManager.Initialized)
            return;
    }

    /// <summary>
    /// Returns true if the achievement was already unlocked or if setting it succeeded; returns
    /// false when Steam is not initialized or the set call fails.
    /// </summary>
    public bool SetAchievement(string key)
    {
        // Early out if this game is not using steamworks.
        if (!SteamManager.Initialized)
            return false;

        SteamUserStats.GetAchievement(key, out bool available);
        // A locked achievement is set and then stored at once, so it reaches the server without
        // waiting for another store.
        if (!available)
        {
            bool success = SteamUserStats.SetAchievement(key);
            SteamUserStats.StoreStats();
            // The refreshed unlock state is read back into available but the result does not use
            // it.
            SteamUserStats.GetAchievement(key, out available);

            if (success)
            {
                return true;
            }
        }
        else
        {
            return true;
        }
        return false;
    }

    public void ClearAllAchievement()
    {
        // Early out if this game is not using steamworks.
        if (!SteamManager.Initialized)
            return;

        // The true argument also clears achievements, not just stats.
        SteamUserStats.ResetAllStats(true);
    }

}
