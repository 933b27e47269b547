// Stand-in for UnityEngine's Application, Screen, SystemInfo and PlayerPrefs: folders and sizes the host sets, prefs kept in a file (no engine here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum SystemLanguage
    {
        Chinese = 6, English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23,
        Portuguese = 28, Russian = 30, Spanish = 34, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42,
    }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string Slashes(string p) => p.Replace('\\', '/').TrimEnd('/');
        static string persistent, streaming, data;

        // Folders the host sets; by default they sit next to the program.
        // persistentDataPath always exists, as on a device.
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(persistent ??= Slashes(Path.Combine(AppContext.BaseDirectory, "PersistentData"))); return persistent; }
            // Settable only in this stub; Unity's path properties are read-only.
            set => persistent = Slashes(value);
        }
        public static string streamingAssetsPath { get => streaming ??= Slashes(Path.Combine(AppContext.BaseDirectory, "StreamingAssets")); set => streaming = Slashes(value); }
        public static string dataPath { get => data ??= Slashes(Path.Combine(AppContext.BaseDirectory, "Game_Data")); set => data = Slashes(value); }

        /// <summary>
        /// Always true here; in Unity it is false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
        /// <summary>
        /// Fixed in this stub; Unity reports the device's actual connection.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.NotReachable;   // WWW has no network either
        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        static SystemLanguage? language;
        public static SystemLanguage systemLanguage { get => language ??= FromCulture(CultureInfo.CurrentUICulture); set => language = value; }
        static SystemLanguage FromCulture(CultureInfo c)
        {
            if (c.TwoLetterISOLanguageName == "zh")
                return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
            switch (c.TwoLetterISOLanguageName)
            {
                case "en": case "iv": return SystemLanguage.English;
                case "fr": return SystemLanguage.French;
                case "de": return SystemLanguage.German;
                case "it": return SystemLanguage.Italian;
                case "ja": return SystemLanguage.Japanese;
                case "ko": return SystemLanguage.Korean;
                case "pt": return SystemLanguage.Portuguese;
                case "ru": return SystemLanguage.Russian;
                case "es": return SystemLanguage.Spanish;
                default: return SystemLanguage.Unknown;
            }
        }

        /// <summary>
        /// Only raises a flag for the host loop here; Unity shuts the player down.
        /// </summary>
        public static void Quit() => EngineHost.QuitRequested = true;
        /// <summary>
        /// Logs the address instead of opening it, unlike Unity, which hands it to the system.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public struct Resolution
    {
        public int width, height;
        public override string ToString() => width + " x " + height;
    }

    public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

    public static class Screen
    {
        public static int width { get; set; } = 1920;     // the host sets the size
        public static int height { get; set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        static Resolution[] modes;
        public static Resolution[] resolutions
        {
            get => modes ?? new[] { new Resolution { width = width, height = height } };
            set => modes = value;
        }
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Takes effect at once here; Unity applies a resolution change when the current frame
            // ends.
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem => RuntimeInformation.OSDescription;
    }

    // Kept in persistentDataPath/PlayerPrefs.txt: loaded on first use, written on Save and on each Set.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath, Encoding.UTF8))
                    {
                        int i = line.IndexOf('\t');
                        if (i > 0) prefs[Unescape(line.Substring(0, i))] = Unescape(line.Substring(i + 1));
                    }
                return prefs;
            }
        }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        // Values are stored with a type letter so an int key read as a float gives the default, as in Unity.
        static void Set(string key, string value) { Prefs[key] = value; Save(); }
        static string Get(string key, char type) => Prefs.TryGetValue(key, out var v) && v.Length > 0 && v[0] == type ? v.Substring(1) : null;

        /// <summary>
        /// Every Set rewrites the whole file here; Unity holds changes in memory until Save or
        /// quit.
        /// </summary>
        public static void SetInt(string key, int value) => Set(key, "i" + value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, "f" + value.ToString("R", CultureInfo.InvariantCulture));
        public static int GetInt(string key, int defaultValue = 0)
            => int.TryParse(Get(key, 'i'), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f)
            => float.TryParse(Get(key, 'f'), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;

        public static void Save()
        {
            if (prefs == null) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            var sb = new StringBuilder();
            foreach (var kv in prefs) sb.Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value)).Append('\n');
            File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
        }

        internal static void Reset() => prefs = null;
    }
}
