/*
 * Static entry point that loads a remote configuration and builds the ad, content and cross-promo
 * subsystems from it. Initialize requests the config, from a URL in debug mode or through the
 * normal download otherwise. When the download completes, OnDownloadConfigCompleted parses it and,
 * on success, creates the subsystems, wires their events, sets Initialized and starts
 * ObvenorAdsManager. The other members read that shared static state: metadata lookups, ad network
 * rotation and reporting, content assets and cross-promo data. Members that forward to a subsystem
 * need a successful initialization first, because those fields stay unset otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using obvenor.AdsNetworks;
using obvenor.Config;
using obvenor.Content;
using obvenor.CrossPromo;
using obvenor.MonoBehaviours;
using obvenor.Utils;
using UnityEngine;
using Logger = obvenor.Utils.Logger;

namespace obvenor
{
    public static class Obvenor
    {
        /// <summary>
        /// Forwards to Logger's static flags, so the setting applies to all obvenor logging at
        /// once.
        /// </summary>
        public static bool EnableInfoLogs
        {
            get => Logger.EnableInfos;
            set => Logger.EnableInfos = value;
        }
        public static bool EnableErrorLogs
        {
            get => Logger.EnableErrors;
            set => Logger.EnableErrors = value;
        }

        /// <summary>
        /// Set only after a config has downloaded and parsed; it stays false after a failed
        /// download or parse.
        /// </summary>
        public static bool Initialized { get; private set; }
        public static bool DebugMode { get; private set; }

        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check; the
        /// argument is true only on a successful parse.
        /// </summary>
        public static event Action<bool> OnInitializationCompleted = (a) => { };
        public static event Action OnContentDownloaded = () => { };
        public static event Action OnCrossPromoReady = () => { };

        private static Configuration _configuration;
        private static AdsNetworksSystem _adsNetworksSystem;
        private static ContentManager _contentManager;
        private static CrossPromoManager _crossPromoManager;

        private static ObvenorDataDownloader _dataDownloader;
        /// <summary>
        /// Created on first access as a new GameObject marked DontDestroyOnLoad, so it survives
        /// scene loads; Unity's overloaded null check also makes the getter build a new one if the
        /// object was destroyed.
        /// </summary>
        internal static ObvenorDataDownloader DataDownloader
        {
            get
            {
                if (_dataDownloader == null)
                {
                    _dataDownloader = new GameObject("[ObvenorDataDownloader]").AddComponent<ObvenorDataDownloader>();
                    UnityEngine.Object.DontDestroyOnLoad(_dataDownloader.gameObject);
                }
                return _dataDownloader;
            }
        }
        
        private static ObvenorCoroutineRunner _coroutineRunner;
        /// <summary>
        /// Same lazy, scene-persistent pattern as DataDownloader.
        /// </summary>
        internal static ObvenorCoroutineRunner CoroutineRunner
        {
            get
            {
                if (_coroutineRunner == null)
                {
                    _coroutineRunner = new GameObject("[ObvenorCoroutineRunner]").AddComponent<ObvenorCoroutineRunner>();
                    UnityEngine.Object.DontDestroyOnLoad(_coroutineRunner.gameObject);
                }
                return _coroutineRunner;
            }
        }
        
        /// <summary>
        /// Empty until the download handler has run once and assigned a configuration.
        /// </summary>
        public static string AppKey => _configuration == null ? string.Empty : _configuration.ApplicationKey;

        /// <summary>
        /// Always returns false. The result arrives later through OnInitializationCompleted once
        /// the config download finishes. A repeated call keeps a single completion handler on
        /// ConfigurationDownloader.
        /// </summary>
        public static bool Initialize(string appKey, bool debugMode = false)
        {
            DebugMode = debugMode;
            ConfigurationDownloader.OnDownloadConfigCompleted -= OnDownloadConfigCompleted;
            ConfigurationDownloader.OnDownloadConfigCompleted += OnDownloadConfigCompleted;
            // DebugMode also switches GetUrlFromFilePath to DebugContentUrl.
            if (debugMode)
            {
                ConfigurationDownloader.DownloadFromUrl(appKey);
            }
            else
            {
                ConfigurationDownloader.Download(appKey);
            }
            return false;
        }

        private static void OnDownloadConfigCompleted(ConfigurationDownloader.DownloadConfigResult result)
        {
            // Replaces any earlier configuration, so the field is non-null after any completion,
            // even a failed download.
            _configuration = new Configuration();

            if(result.Success)
            {
                Logger.Info(JsonUtility.ToJson(result.ConfigurationJson, true));
                
                // Parse writes the result into _configuration through its out argument.
                if(ConfigurationParser.Parse(result.ConfigurationJson, out _configuration))
                {
                    _adsNetworksSystem  = new AdsNetworksSystem(_configuration.AdsNetworks);
                    _contentManager     = new ContentManager(_configuration.Content);
                    // The lambda reads the static event at the time it fires, so handlers added to
                    // Obvenor.OnContentDownloaded later are still called.
                    _contentManager.OnContentDownloaded += () => { OnContentDownloaded?.Invoke(); };
                    _crossPromoManager  = new CrossPromoManager();
                    _crossPromoManager.OnInitialized += () => { OnCrossPromoReady?.Invoke(); };
                    // Subscribed after the forwarding handler, so public listeners hear of the
                    // download before cross-promo is fed the assets.
                    _contentManager.OnContentDownloaded += () => _crossPromoManager.FeedWithAssets(_contentManager.GetAllAssets());
                    // Started only after every handler is attached, so a download that completes
                    // at once is not missed.
                    _contentManager.Process();
                    Logger.Info("successfully initialized");
                    // Must be set before ObvenorAdsManager.Initialize, which caches network
                    // components only when Obvenor.Initialized is true.
                    Initialized = true;
                    ObvenorAdsManager.Initialize();
                    // Raised after ObvenorAdsManager has cached its components, so handlers can
                    // show ads immediately.
                    OnInitializationCompleted(true);
                }
                else
                {
                    Logger.Error("couldn't parse configuration json object!");
                    // Called on the failure paths too, so AdsManager still starts and
                    // ObvenorAdsManager falls back to its uninitialized default path.
                    ObvenorAdsManager.Initialize();
                    OnInitializationCompleted(false);
                }
            }
            else
            {
                Logger.Error("couldn't download any config. default behaviour is enabled.");
                ObvenorAdsManager.Initialize();
                OnInitializationCompleted(false);
            }
        }
        
        public static bool HasMetadataKey(string key)
        {
            if (_configuration == null || _configuration.Metadata == null)
            {
                return false;
            }
            return _configuration.Metadata.Any(t => t.Key == key);
        }

        /// <summary>
        /// Example: a raw value "30" with T int returns 30; "abc" logs the conversion error and
        /// returns defaultValue, as does a missing key.
        /// </summary>
        public static T GetMetadataValue<T>(string key, T defaultValue = default(T))
        {
            var foundMetadata = GetMetadataValueRaw(key);
            if (foundMetadata != null)
            {
                try
                {
                    return (T)Convert.ChangeType(foundMetadata, typeof(T));
                }
                catch (Exception e)
                {
                    Logger.Error(String.Format("GetMetadataValue converting error: {0}", e.Message));
                }
            }
            return defaultValue;
        }

        public static string GetMetadataValueRaw(string key)
        {
            if (_configuration == null || _configuration.Metadata == null)
            {
                return null;
            }
            
            var foundMetadata = _configuration.Metadata.FirstOrDefault(t => t.Key == key);
            return foundMetadata.Value;
        }

        /// <summary>
        /// This member and those that forward below use _adsNetworksSystem, which is built only
        /// after a successful parse.
        /// </summary>
        public static IEnumerable<AdsNetworksSystem.SupportedAdsType> SupportedAdsTypes => _adsNetworksSystem.SupportedAdsTypes;
        public static IEnumerable<AdsNetworksSystem.SupportedAdsNetwork> SupportedAdsNetworks => _adsNetworksSystem.SupportedAdsNetworks;
        public static IEnumerable<AdsNetworksSystem.SupportedAdsNetwork> GetSupportedAdsNetworksForType(string adType) =>
            _adsNetworksSystem.GetSupportedAdsNetworksForType(adType);

        public static AdsNetworksSystem.SupportedAdsNetwork NextAdNetworkForType(int adTypeId) =>
            _adsNetworksSystem.NextAdNetworkForType(adTypeId);

        public static AdsNetworksSystem.SupportedAdsNetwork NextAdNetworkForType(string adTypeName) =>
            _adsNetworksSystem.NextAdNetworkForType(adTypeName);

        /// <summary>
        /// Exact, case-sensitive match on the type name.
        /// </summary>
        public static bool IsAdTypeSupported(string adTypeName) =>
            SupportedAdsTypes.Any(t => t.TypeName == adTypeName);

        public static bool IsAdNetworkSupported(string networkName) =>
            SupportedAdsNetworks.Any(t => t.NetworkName == networkName);

        public static void ReportAdNetworkSuccess(string adTypeName, string networkName) =>
            _adsNetworksSystem.ReportAdNetworkSuccess(adTypeName, networkName);

        public static void ReportAdNetworkFail(string adTypeName, string networkName) =>
            _adsNetworksSystem.ReportAdNetworkFail(adTypeName, networkName);

        /// <summary>
        /// True once the manager exists and every needed content download has finished.
        /// </summary>
        public static bool IsContentManagerReady
        {
            get
            {
                if (_contentManager != null && _contentManager.IsReady)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Forwards to the content manager, which exists only after a successful parse.
        /// </summary>
        public static bool GetAsset(string id, out ContentAsset asset) => _contentManager.GetAsset(id, out asset);
        /// <summary>
        /// The content host used in DebugMode; it may be set to a local one, e.g. "file:///dir/{0}".
        /// </summary>
        public static string DebugContentUrl = "http://content-debug.example/{0}";
        /// <summary>
        /// The file path replaces {0}; DebugMode picks which host template is used.
        /// </summary>
        public static string GetUrlFromFilePath(string filePath)
        {
            return String.Format(
                Obvenor.DebugMode ? DebugContentUrl : "http://cdn.example/{0}",
                filePath);
        }

        /// <summary>
        /// False until the cross-promo manager exists and reports Ready.
        /// </summary>
        public static bool CrossPromoInitialized => _crossPromoManager != null ? _crossPromoManager.Ready : false;
        public static CrossPromoData GetPromoData() => _crossPromoManager.GetPromoData();
        public static void CrossPromoAdClicked(CrossPromoData data) => _crossPromoManager.CrossPromoAdClicked(data);
    }
}
