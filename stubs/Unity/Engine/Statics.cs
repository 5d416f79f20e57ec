// Stand-in for UnityEngine's static services (Unity engine): Time, Debug, Input, Screen, Application,
// SystemInfo, PlayerPrefs (a JSON file), Resources (files under Application.dataPath/Resources).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using E = Stubs.Engine;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => E.Frame_Time;
        public static float time => (float)E.time;
        /// <summary>
        /// Gives game time, the same value as Time.time, whereas Unity's realtimeSinceStartup
        /// counts real seconds since startup.
        /// </summary>
        public static float realtimeSinceStartup => (float)E.time;
    }

    public static class Debug
    {
        public static void Log(object message) => E.Log(message?.ToString() ?? "Null");
        public static void LogError(object message) => E.Log("Error: " + (message?.ToString() ?? "Null"));
    }

    public struct Touch { public Vector2 position; }
    public static class Input
    {
        /// <summary>
        /// Settable here so a test can place the pointer and touches; Unity's Input.mousePosition
        /// and Input.touches are read-only.
        /// </summary>
        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;
    }

    public static class Screen
    {
        public static int width => E.Screen_Width;
        public static int height => E.Screen_Height;
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public static class Application
    {
        public static string dataPath => E.Data_Path;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Always reports a local-network connection, whatever the host's real state, where Unity
        /// reports the device's actual reachability.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    public static class SystemInfo
    {
        const string KEY = "__device_unique_identifier";
        // A stable id, kept in the prefs file.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (!PlayerPrefs.HasKey(KEY)) PlayerPrefs.SetString(KEY, Guid.NewGuid().ToString("N"));
                return PlayerPrefs.GetString(KEY);
            }
        }
        internal static bool Reserved(string key) => key == KEY;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;
        static Dictionary<string, string> Data
        {
            get
            {
                if (data != null) return data;
                var f = E.Prefs_File;
                data = f != null && File.Exists(f)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(f)) : new Dictionary<string, string>();
                return data;
            }
        }
        internal static void Drop() => data = null;
        static void Save()
        {
            if (E.Prefs_File != null) File.WriteAllText(E.Prefs_File, JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));
        }
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Data.TryGetValue(key, out var v) ? v : defaultValue;
        /// <summary>
        /// Writes the whole prefs file on every set, where Unity keeps changes in memory until
        /// PlayerPrefs.Save or quit.
        /// </summary>
        public static void SetString(string key, string value) { Data[key] = value; Save(); }
        public static void DeleteAll()
        {
            // The device id key survives DeleteAll here, unlike Unity, whose DeleteAll removes
            // every key.
            foreach (var k in new List<string>(Data.Keys)) if (!SystemInfo.Reserved(k)) data.Remove(k);
            Save();
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            string key = type.Name + ":" + path;
            if (cache.TryGetValue(key, out var o)) return o;
            string file = Path.Combine(E.Data_Path, "Resources", path);
            if (type == typeof(Object) || type == typeof(TextAsset))
                foreach (var ext in new[] { ".txt", ".json", ".bytes", ".csv" })
                    if (File.Exists(file + ext)) return cache[key] = new TextAsset { bytes = File.ReadAllBytes(file + ext), name = Path.GetFileName(path) };
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                string pk = "prefab:" + path;
                if (!cache.TryGetValue(pk, out var p) && File.Exists(file + ".prefab.json")) cache[pk] = p = E.Load_Prefab(file + ".prefab.json");
                var go = p as GameObject;
                return go == null || !typeof(Component).IsAssignableFrom(type) ? go : go.GetComponent(type);
            }
            if (type == typeof(TextAsset)) return null;
            // Missing art is a blank placeholder named after the file.
            o = (Object)Activator.CreateInstance(type, true);
            o.name = Path.GetFileName(path);
            return cache[key] = o;
        }
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public class AsyncOperation
    {
        internal volatile bool done;
        public bool isDone => done;
    }
}
