// Stand-in for CodeStage Anti-Cheat Toolkit (ObscuredPrefs): plain PlayerPrefs under the same keys, no encryption; longs as strings.
using System.Globalization;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        public static int GetInt(string key) => PlayerPrefs.GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => PlayerPrefs.GetInt(key, defaultValue);
        public static void SetInt(string key, int value) => PlayerPrefs.SetInt(key, value);

        public static float GetFloat(string key) => PlayerPrefs.GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => PlayerPrefs.GetFloat(key, defaultValue);
        public static void SetFloat(string key, float value) => PlayerPrefs.SetFloat(key, value);

        public static long GetLong(string key) => GetLong(key, 0L);
        public static long GetLong(string key, long defaultValue) =>
            PlayerPrefs.HasKey(key) ? long.Parse(PlayerPrefs.GetString(key), CultureInfo.InvariantCulture) : defaultValue;
        public static void SetLong(string key, long value) => PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));

        public static ulong GetULong(string key, ulong defaultValue) =>
            PlayerPrefs.HasKey(key) ? ulong.Parse(PlayerPrefs.GetString(key), CultureInfo.InvariantCulture) : defaultValue;
        public static void SetULong(string key, ulong value) => PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));

        public static string GetString(string key) => PlayerPrefs.GetString(key, "");
        public static string GetString(string key, string defaultValue) => PlayerPrefs.GetString(key, defaultValue);
        public static void SetString(string key, string value) => PlayerPrefs.SetString(key, value);

        public static void Save() => PlayerPrefs.Save();
    }
}
