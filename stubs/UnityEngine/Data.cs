// Stand-in for UnityEngine data APIs: PlayerPrefs in a JSON file under persistentDataPath, JsonUtility over Newtonsoft.Json, Texture2D reading PNG/JPEG headers (no pixels).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>Kept in memory; written to PlayerPrefs.json on Save(), on EngineLoop.Reset/SetDataPath and at process exit.</summary>
    public static partial class PlayerPrefs
    {
        static Dictionary<string, object> s_Data;
        static bool s_Dirty;

        static PlayerPrefs() { AppDomain.CurrentDomain.ProcessExit += (s, e) => Save(); }

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, object> Data => s_Data ??= File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();

        internal static void Unload() { s_Data = null; s_Dirty = false; }
        static void Set(string key, object value) { Data[key] = value; s_Dirty = true; }

        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is long l ? (int)l : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.TryGetValue(key, out var v) && v is double d ? (float)d : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Set(key, (long)value);
        public static void SetFloat(string key, float value) => Set(key, (double)value);
        public static void SetString(string key, string value) => Set(key, value);
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { if (Data.Remove(key)) s_Dirty = true; }
        public static void DeleteAll() { Data.Clear(); s_Dirty = true; }

        public static void Save()
        {
            if (!s_Dirty || s_Data == null) return;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_Data, Formatting.Indented));
            s_Dirty = false;
        }
    }

    /// <summary>Unity's rule: the public and [SerializeField] fields of serializable types; no properties.</summary>
    public static partial class JsonUtility
    {
        sealed class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t) => Serial.Fields(t).Cast<MemberInfo>().ToList();
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly() };

        /// <summary>
        /// Unity refuses types derived from UnityEngine.Object here; they need FromJsonOverwrite.
        /// This stub has no such check and hands any T to Newtonsoft.Json.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, s_Settings);
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
    }

    public partial class Texture2D : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public static partial class ImageConversion
    {
        /// <summary>Accepts PNG or JPEG data and resizes the texture to the size in its header; false for anything else.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            int Be(int i) => data[i] << 8 | data[i + 1];
            if (data.Length >= 24 && data.Take(8).SequenceEqual(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }))
            {
                tex.width = Be(16) << 16 | Be(18);
                tex.height = Be(20) << 16 | Be(22);
                return true;
            }
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return false;
            for (int i = 2; i + 8 < data.Length && data[i] == 0xFF;)
            {
                int marker = data[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    tex.height = Be(i + 5);
                    tex.width = Be(i + 7);
                    return true;
                }
                i += 2 + Be(i + 2);
            }
            return false;
        }
    }
}
