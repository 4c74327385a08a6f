/*
 * Keeps the last parsed configuration JSON in PlayerPrefs so a failed download can fall back to
 * it.
 */
using UnityEngine;

namespace obvenor.Config
{
    public static class ConfigurationBackup
    {
        public static void SubmitConfig(string json)
        {
            PlayerPrefs.SetString("_obvenor_config_backup", json);
        }

        public static string GetLastSavedConfig() => PlayerPrefs.GetString("_obvenor_config_backup");
    }
}
