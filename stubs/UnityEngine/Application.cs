// Stand-in for UnityEngine.Application: paths (dataPath = the repo's assets/ folder), play state, platform, version, quit, log event.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Paths are found once from environment variables or by walking up the directories, then
    /// cached, and log handlers are run through Raise.
    /// </summary>
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, Switch = 32, GameCoreXboxSeries = 36, GameCoreXboxOne = 37, PS5 = 38 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        static string data, persistent;
        public static bool isPlaying { get; internal set; } = true;
        public static bool isEditor => false;
        public static bool isFocused => true;
        public static int targetFrameRate { get; set; } = -1;
        public static string version { get; set; } = "1.0";
        public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        public static string dataPath => data ??= FindDataPath();
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string persistentDataPath
        {
            get
            {
                if (persistent != null) return persistent;
                persistent = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(persistent))
                {
                    var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    persistent = Path.Combine(string.IsNullOrEmpty(home) ? Path.GetTempPath() : home, ".local", "share", "game");
                }
                Directory.CreateDirectory(persistent);
                return persistent;
            }
        }
        public static string consoleLogPath => Path.Combine(persistentDataPath, "Player.log");

        static string FindDataPath()
        {
            var env = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
            if (!string.IsNullOrEmpty(env)) return Path.GetFullPath(env);
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "assets")) && Directory.Exists(Path.Combine(d.FullName, "src")))
                        return Path.Combine(d.FullName, "assets");
            return Path.Combine(Directory.GetCurrentDirectory(), "assets");
        }

        internal static void Raise(string condition, string stack, LogType type)
        {
            // A handler that throws is reported on standard error and the caller goes on, as the engine does.
            try { logMessageReceived?.Invoke(condition, stack, type); }
            catch (Exception e) { Console.Error.WriteLine($"{e.GetType().Name} in a log handler: {e.Message}"); }
        }

        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            // This only sets Engine.QuitRequested and ignores exitCode, while Unity shuts the
            // player down with that code.
            if (Engine.QuitRequested) return;
            Engine.QuitRequested = true;
        }
        /// <summary>
        /// This only logs the address, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log($"OpenURL: {url}");
    }
}
