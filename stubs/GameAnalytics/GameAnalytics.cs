// Stand-in for the GameAnalytics SDK: holds its settings and sends nothing.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK.Setup
{
    public class Settings : ScriptableObject
    {
        // One build string for the one platform of this build.
        public List<string> Build = new List<string> { "" };
    }
}

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        static Setup.Settings settings;
        public static Setup.Settings SettingsGA => settings ? settings : settings = ScriptableObject.CreateInstance<Setup.Settings>();

        public static void Initialize() { }
    }
}
