// Stand-in for Unity's runtime statics Time, Input, Screen, Application, SystemInfo, PlayerPrefs and Debug (engine not available here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;

        public static float deltaTime { get; private set; }
        public static float time => (float)now;
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; private set; }

        internal static void Advance(float unscaledDeltaTime)
        {
            frameCount++;
            // No cap: Unity limits deltaTime by Time.maximumDeltaTime, while here a long step
            // advances time by its full length.
            deltaTime = unscaledDeltaTime * timeScale;
            now += deltaTime;
        }

        internal static void Reset()
        {
            now = deltaTime = frameCount = 0;
            timeScale = 1;
        }
    }

    public static class Input
    {
        static readonly bool[] held = new bool[3], downNext = new bool[3], upNext = new bool[3], down = new bool[3], up = new bool[3];

        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];

        /// <summary>Sets the held state; the press or release shows in GetMouseButtonDown/Up during the next frame step only.</summary>
        public static void SetMouseButton(int button, bool down)
        {
            if (held[button] == down)
                return;
            held[button] = down;
            (down ? downNext : upNext)[button] = true;
        }

        internal static void BeginFrame()
        {
            downNext.CopyTo(down, 0);
            upNext.CopyTo(up, 0);
            Array.Clear(downNext);
            Array.Clear(upNext);
        }

        internal static void EndFrame()
        {
            Array.Clear(down);
            Array.Clear(up);
        }

        internal static void Reset()
        {
            EndFrame();
            BeginFrame();
            Array.Clear(held);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed until set; in Unity both are read-only and follow the real window.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        /// <summary>The bundle version of the player settings.</summary>
        public static string version => "1.0.1";
        public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static string persistentDataPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "GameClient");
        /// <summary>
        /// Both paths are settable here; in Unity they are read-only and dataPath is the player's
        /// own data folder, not under persistentDataPath.
        /// </summary>
        public static string dataPath { get; set; } = Path.Combine(persistentDataPath, "Data");
        /// <summary>
        /// Stored only; frames advance when stepped, whereas Unity paces its loop by it.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Only logs the address; Unity opens it with the system's handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class SystemInfo
    {
        public static string deviceModel => Environment.MachineName;
        /// <summary>Stable for this machine and user, like Unity's hash of hardware ids.</summary>
        public static string deviceUniqueIdentifier => Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName)));
    }

    /// <summary>Kept in PlayerPrefs.json under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        // Values are stored with a type prefix ("s:", "i:"): a key read as another type gives the default, as in Unity.
        static Dictionary<string, string> Values
        {
            get
            {
                if (loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v.StartsWith("i:") ? int.Parse(v.Substring(2), CultureInfo.InvariantCulture) : defaultValue;

        public static void SetString(string key, string value)
        {
            Values[key] = "s:" + value;
            // Unity writes prefs to disk only on Save or on quit.
            Save();
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture);
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>Writes to standard output with a prefix per level.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("[Log] " + message);
        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
        public static void LogException(Exception exception) => Console.WriteLine("[Exception] " + exception);
    }
}
