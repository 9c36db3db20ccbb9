// Stand-in for Steamworks.NET and its SteamManager script: answers as when the Steam client is not
// running (not initialized, no DLC owned or installed, no achievement stored, no stats, callbacks never fire).
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized => false;
}

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
        public override string ToString() { return m_AppId.ToString(); }
    }

    public struct UserStatsReceived_t { }
    public struct UserStatsStored_t { }
    public struct UserAchievementStored_t { }

    public class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        DispatchDelegate func;

        public static Callback<T> Create(DispatchDelegate func) { return new Callback<T> { func = func }; }
    }

    /// <summary>
    /// These classes return fixed "nothing" answers, whereas Steamworks.NET throws
    /// InvalidOperationException when called before Steam is initialized.
    /// </summary>
    public static class SteamApps
    {
        public static int GetDLCCount() { return 0; }

        public static bool BGetDLCDataByIndex(int iDLC, out AppId_t pAppID, out bool pbAvailable, out string pchName, int cchNameBufferSize)
        {
            pAppID = default;
            pbAvailable = false;
            pchName = "";
            return false;
        }

        public static bool BIsDlcInstalled(AppId_t appID) { return false; }
    }

    public static class SteamUserStats
    {
        public static bool RequestCurrentStats() { return false; }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            return false;
        }

        public static bool SetAchievement(string pchName) { return false; }
        public static bool StoreStats() { return false; }
        public static bool ResetAllStats(bool bAchievementsToo) { return false; }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() { return ""; }
    }
}
