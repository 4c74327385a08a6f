/*
 * Fetches the configuration through the shared data downloader and reports the outcome through
 * OnDownloadConfigCompleted. DownloadFromUrl subscribes a handler and starts the request. The
 * handler ignores completions for other ids. It decodes the bytes as UTF-8 and parses them with
 * JsonUtility, storing the text as a backup when parsing succeeds. If the download failed, it
 * parses the stored backup without saving it again. The handler removes itself only after handling
 * its own id.
 */
using System;
using System.Text;
using obvenor.MonoBehaviours;
using obvenor.Utils;
using UnityEngine;

namespace obvenor.Config
{
    public static class ConfigurationDownloader
    {
        /// <summary>
        /// Tags this request among all completions of the shared downloader; content downloads use
        /// entry names instead.
        /// </summary>
        private const string ConfigurationId = "_obvenor_config";

        public struct DownloadConfigResult
        {
            public readonly bool Success;
            public readonly ConfigurationJson ConfigurationJson;

            public DownloadConfigResult(bool success, ConfigurationJson json)
            {
                Success = success;
                ConfigurationJson = json;
            }
        }

        public static Action<DownloadConfigResult> OnDownloadConfigCompleted = delegate { };

        public static void Download(string appKey)
        {
            DownloadFromUrl(string.Format("https://cdn.example/{0}/config.json", appKey));
        }

        public static void DownloadFromUrl(string url)
        {
            // Subscribed on every call; the handler removes itself once the config result has been
            // handled.
            Obvenor.DataDownloader.OnDataDownloadCompleted += OnDownloadCompleted;
            Obvenor.DataDownloader.Download(ConfigurationId, url);
        }

        private static void OnDownloadCompleted(ObvenorDataDownloader.DownloadedData downloadedData)
        {
            // Completions for other ids return before the unsubscribe at the end, so the handler
            // stays attached until the config result arrives.
            if (downloadedData.DataId != ConfigurationId)
                return;

            if (downloadedData.Success && downloadedData.Data != null)
            {
                string resultJsonString = Encoding.UTF8.GetString(downloadedData.Data);

                Debug.Log("TEST JSON STRING: " + resultJsonString);

                if (LoadJson(resultJsonString, out var configurationJson))
                {
                    OnDownloadConfigCompleted(new DownloadConfigResult(true, configurationJson));
                }
                else
                {
                    // A file that downloads but fails to parse is reported as a failure; the
                    // backup is only read when the download itself fails.
                    OnDownloadConfigCompleted(new DownloadConfigResult(false, default));
                }
            }
            else
            {
                Utils.Logger.Info("Couldn't download config file, trying to reach a backup");
                string resultJsonString = ConfigurationBackup.GetLastSavedConfig();

                // doBackup is false so the backup is not written over with its own contents.
                if (LoadJson(resultJsonString, out var configurationJson, false))
                {
                    OnDownloadConfigCompleted(new DownloadConfigResult(true, configurationJson));
                }
                else
                {
                    OnDownloadConfigCompleted(new DownloadConfigResult(false, default));
                }
            }

            Obvenor.DataDownloader.OnDataDownloadCompleted -= OnDownloadCompleted;
        }

        private static bool LoadJson(string json, out ConfigurationJson configJson, bool doBackup = true)
        {
            // The out parameter must be set on every return path, including the early false for a
            // null or empty string.
            configJson = new ConfigurationJson();

            if (string.IsNullOrEmpty(json))
                return false;

            try
            {
                configJson = JsonUtility.FromJson<ConfigurationJson>(json);

                if (doBackup)
                {
                    // Runs only after FromJson returns without throwing, so text that failed to
                    // parse never replaces the backup.
                    ConfigurationBackup.SubmitConfig(json);
                }
            }
            catch (Exception e)
            {
                Utils.Logger.Error(e.Message);
                
                return false;
            }

            return true;
        }
    }
}
