// Stand-in for UnityEngine's Debug, Application, Screen, PlayerPrefs, RenderSettings and JsonUtility (Unity is not rebuilt): logs to stderr, a 720x1280 Android screen, prefs kept in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsPlayer = 2, Android = 11 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }

    public class Application
    {
        /// <summary>
        /// Unity's internetReachability is read-only and reports the device's real connection
        /// state. Here it can be set, starts as local-network reachable, and Clear resets it to
        /// that.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string dataPath { get { return Resources.AssetsFolder; } }

        // env GAME_DATA_PATH, else ./savedata (made if missing)
        public static string persistentDataPath
        {
            get
            {
                string strPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(strPath)) strPath = "./savedata";
                strPath = Path.GetFullPath(strPath);
                Directory.CreateDirectory(strPath);
                return strPath;
            }
        }

        /// <summary>
        /// The URL is only printed to standard output. Unity hands it to the system, which opens it
        /// in the browser or another matching app.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }

        internal static void Clear() { internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed class Screen
    {
        public static int width { get; private set; } = 720;
        public static int height { get; private set; } = 1280;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }

        /// <summary>
        /// The fullscreen argument is ignored and only the reported size changes. Unity also
        /// switches the window or display mode.
        /// </summary>
        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
        }

        internal static void Clear() { width = 720; height = 1280; }
    }

    public sealed class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    // kept in playerprefs.json under Application.persistentDataPath, written on each change
    public class PlayerPrefs
    {
        private class CStore
        {
            public Dictionary<string, string> s { get; set; } = new Dictionary<string, string>();
        }

        private static CStore s_pStore;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        internal static void Load()
        {
            s_pStore = null;
            try
            {
                if (File.Exists(FilePath)) s_pStore = JsonSerializer.Deserialize<CStore>(File.ReadAllText(FilePath));
            }
            catch (JsonException e) { Debug.LogException(e); }
            if (s_pStore == null) s_pStore = new CStore();
        }

        private static CStore Store { get { if (s_pStore == null) Load(); return s_pStore; } }

        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Store)); }

        public static void SetString(string key, string value) { Store.s[key] = value; Save(); }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { string v; return Store.s.TryGetValue(key, out v) ? v : defaultValue; }

        public static void DeleteKey(string key) { Store.s.Remove(key); Save(); }
        public static void DeleteAll() { s_pStore = new CStore(); Save(); }
    }

    // public fields (and [SerializeField] private ones) of [Serializable] classes, no properties, as Unity's JsonUtility
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions s_options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } }
        };
        private static readonly JsonSerializerOptions s_optionsPretty = new JsonSerializerOptions(s_options) { WriteIndented = true };

        /// <summary>
        /// No [Serializable] check is made here, so a public field whose class lacks that attribute
        /// is still written and read. A Dictionary field is also written by System.Text.Json.
        /// Unity's serializer skips both.
        /// </summary>
        private static void FieldsOnly(JsonTypeInfo ti)
        {
            if (ti.Kind != JsonTypeInfoKind.Object) return;
            for (int i = ti.Properties.Count - 1; i >= 0; i--)
            {
                MemberInfo m = ti.Properties[i].AttributeProvider as MemberInfo;
                if (m is PropertyInfo || (m is FieldInfo && m.IsDefined(typeof(NonSerializedAttribute), false)))
                    ti.Properties.RemoveAt(i);
            }
            for (Type t = ti.Type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsDefined(typeof(SerializeField), false)) continue;
                    FieldInfo fi = f;
                    JsonPropertyInfo p = ti.CreateJsonPropertyInfo(fi.FieldType, fi.Name);
                    p.Get = o => fi.GetValue(o);
                    p.Set = (o, v) => fi.SetValue(o, v);
                    ti.Properties.Add(p);
                }
            }
            if (ti.CreateObject == null && !ti.Type.IsAbstract && !ti.Type.IsInterface)
            {
                Type type = ti.Type;
                ti.CreateObject = () => RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? s_optionsPretty : s_options);
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            return JsonSerializer.Deserialize(json, type, s_options);
        }
    }
}
