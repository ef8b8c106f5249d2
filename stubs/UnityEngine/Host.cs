// Stand-in for the Unity engine: time, keys, the log and PlayerPrefs.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode { Return = 13, UpArrow = 273, DownArrow = 274 }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();

        public static bool anyKey => s_Held.Count > 0;
        public static bool GetKey(KeyCode key) => s_Held.Contains(key);

        public static void Hold(KeyCode key) => s_Held.Add(key);
        public static void Release(KeyCode key) => s_Held.Remove(key);
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
    }

    /// <summary>Kept in memory, and in a file of key=value lines once the host names one.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> s_Ints = new Dictionary<string, int>();
        static string s_Path;

        public static int GetInt(string key, int defaultValue) => s_Ints.TryGetValue(key, out int v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            s_Ints[key] = value;
            // Every SetInt rewrites the whole file at once; Unity keeps PlayerPrefs in memory and
            // writes them on Save or on quit.
            if (s_Path != null) File.WriteAllLines(s_Path, s_Ints.Select(p => p.Key + "=" + p.Value));
        }

        public static void UseFile(string path)
        {
            s_Path = path;
            s_Ints.Clear();
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.LastIndexOf('=');
                if (eq > 0 && int.TryParse(line.Substring(eq + 1), out int v)) s_Ints[line.Substring(0, eq)] = v;
            }
        }
    }
}
