/*
 * Wraps AdsManager with network selection from the configuration and per-location interstitial
 * cooldowns. Initialize always starts AdsManager, and only when Obvenor.Initialized is true does
 * it cache the network components and mark itself initialized. Until then, show and check calls go
 * straight to AdsManager, with interstitials still limited by the cooldown. Once initialized, show
 * calls ask Obvenor for the next network of the ad type, up to ten times. Each name is resolved to
 * a cached component through IdMap or the component's type name, and every attempt is reported
 * back to Obvenor. NextInterstitialsTimesMap stores, per location, the earliest Time.time at which
 * an interstitial may be shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using obvenor.Ads;
using obvenor.Utils;
using UnityEngine;
using Logger = obvenor.Utils.Logger;

namespace obvenor
{
    public static class ObvenorAdsManager
    {
        public static bool Initialized { get; private set; }

        /// <summary>
        /// Maps a network name from the config to a component Type and is checked before matching
        /// by type name; the first registration for a name wins, and later ones are only logged.
        /// </summary>
        private static readonly Dictionary<string, Type> IdMap = new Dictionary<string, Type>();
        /// <summary>
        /// Keyed by location; the value is a Time.time in seconds, and a missing entry is treated
        /// as 0, meaning ready.
        /// </summary>
        private static readonly Dictionary<string, float> NextInterstitialsTimesMap = new Dictionary<string, float>();

        private static AdsManagerCachedComponentsBundle _cachedComponents;

        public static void Initialize()
        {
            // Runs on every call, even when this class is already initialized or Obvenor is not.
            AdsManager.Initialize();
            // After the first successful run, later calls only re-run AdsManager.Initialize and do
            // not re-cache components.
            if (!Initialized)
            {
                if(Obvenor.Initialized)
                {
                    _cachedComponents = AdsManager.GetCachedComponentsBundle();
                    Initialized = true;
                    Logger.Info("ObvenorAdsManagers successfully initialized");
                }
                else
                {
                    Logger.Error("obvenor plugin is not initialized! Call Obvenor.Initialize first.");
                }
            }
        }

        public static void PreloadInterstitial()
        {
            AdsManager.PreloadInterstitial();
        }
        public static void PreloadRewarded()
        {
            AdsManager.PreloadVideo();
        }

        public static void SetIdForAd(string id, Type type)
        {
            if (!IdMap.ContainsKey(id))
            {
                IdMap[id] = type;
            }
            else
            {
                Logger.Error($"{id} is already set!");
            }
        }
        
        /// <summary>
        /// The delay comes from the per-location key, then the global key, then 60 seconds.
        /// Example: interstitial_gameover_delay = 90 at Time.time 100 gives 190. A key whose value
        /// fails int conversion yields 0, so there is no delay.
        /// </summary>
        private static float CalculateNextInterstitialTimeForLocation(string location)
        {
            var delay = 60f;
            var key = $"interstitial_{location}_delay";
            if (Obvenor.HasMetadataKey(key))
            {
                delay = Obvenor.GetMetadataValue<int>(key);
            }
            else if(Obvenor.HasMetadataKey("interstitial_delay"))
            {
                delay = Obvenor.GetMetadataValue<int>("interstitial_delay");
            }
            return Time.time + delay;
        }

        /// <summary>
        /// Fallback before initialization: the cooldown advances before the show is attempted, so a
        /// failed show still starts it, and a pending cooldown calls onFailed.
        /// </summary>
        private static bool ShowDefaultInterstitial(Action onCompleted = null, Action onFailed = null, string location = "gameover")
        {
            if (!NextInterstitialsTimesMap.ContainsKey(location))
            {
                NextInterstitialsTimesMap[location] = 0f;
            }
            if (Time.time >= NextInterstitialsTimesMap[location])
            {
                NextInterstitialsTimesMap[location] = CalculateNextInterstitialTimeForLocation(location);
                return AdsManager.ShowInterstitial(onCompleted, onFailed);
            }
            onFailed?.Invoke();
            return false;
        }
        
        public static bool ShowInterstitial(Action onCompleted = null, Action onFailed = null, string location = "gameover")
        {
            if (!Initialized)
            {
                Logger.Info("ObvenorAdsManager is not initialized!");
                return ShowDefaultInterstitial(onCompleted, onFailed, location);
            }
            if (!Obvenor.IsAdTypeSupported("interstitial"))
            {
                Logger.Error("interstitial is not enabled for this application!");
                onFailed?.Invoke();
                return false;
            }
            
            // Reading the entry for an unseen location first stores 0, so the index below cannot
            // throw.
            if (!NextInterstitialsTimesMap.ContainsKey(location))
            {
                NextInterstitialsTimesMap[location] = 0f;
            }
            if (Time.time < NextInterstitialsTimesMap[location])
            {
                Logger.Info($"Interstitial {location} is not ready! {NextInterstitialsTimesMap[location] - Time.time}s to display ad");
                onFailed?.Invoke();
                return false;
            }
            
            bool result = false;
            
            // Up to ten tries; each one asks the rotation for a network, which may return the same
            // name again.
            for (int i = 0; i < 10; ++i)
            {
                var nextNetworkName = Obvenor.NextAdNetworkForType("interstitial").NetworkName;

                var network = GetInterstitialNetworkByName(nextNetworkName);
                // A name that has no matching cached component counts as a failure and is reported
                // like a failed show.
                if (network != null && network.ShowInterstitial(onCompleted, onFailed))
                {
                    Obvenor.ReportAdNetworkSuccess("interstitial", nextNetworkName);
                    result = true;
                    break;
                }

                Obvenor.ReportAdNetworkFail("interstitial", nextNetworkName);
                Logger.Error($"Cant show {nextNetworkName}");
            }
            
            // onFailed is called here once, after all ten tries have failed.
            if (!result)
            {
                onFailed?.Invoke();
                return false;
            }

            // Unlike the uninitialized path, the cooldown advances only after a network has shown
            // the ad.
            NextInterstitialsTimesMap[location] = CalculateNextInterstitialTimeForLocation(location);
            return true;
        }

        /// <summary>
        /// Before initialization, this asks AdsManager directly and ignores the cooldown;
        /// afterwards, it checks only the cooldown and the networks listed for interstitials.
        /// </summary>
        public static bool HasInterstitial(string location = "gameover")
        {
            if (!Initialized)
            {
                return AdsManager.HasInterstitial();
            }
            if (!NextInterstitialsTimesMap.ContainsKey(location))
            {
                NextInterstitialsTimesMap[location] = 0f;
            }
            if (Time.time < NextInterstitialsTimesMap[location])
            {
                Logger.Info($"Interstitial {location} is not ready! {NextInterstitialsTimesMap[location] - Time.time}s to display ad");
                return false;
            }

            // Returns on the first listed network whose component reports a loaded interstitial.
            var supportedNetworks = Obvenor.GetSupportedAdsNetworksForType("interstitial");
            foreach (var supportedNetwork in supportedNetworks)
            {
                var network = GetInterstitialNetworkByName(supportedNetwork.NetworkName);
                if (network != null && network.HasInterstitial())
                {
                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Rewarded videos have no cooldown; the retry and reporting loop matches ShowInterstitial.
        /// </summary>
        public static bool ShowRewardedVideo(Action onCompleted = null, Action onFailed = null)
        {
            if (!Initialized)
            {
                Logger.Info("ObvenorManager is not initialized!");
                return AdsManager.ShowRewardedVideo(onCompleted, onFailed);
            }
            if (!Obvenor.IsAdTypeSupported("video"))
            {
                Logger.Error("video is not enabled for this application!");
                onFailed?.Invoke();
                return false;
            }
            
            bool result = false;
            
            for (int i = 0; i < 10; ++i)
            {
                var nextNetworkName = Obvenor.NextAdNetworkForType("video").NetworkName;

                var network = GetRewardedNetworkByName(nextNetworkName);
                if (network != null && network.ShowRewardedVideo(onCompleted, onFailed))
                {
                    Obvenor.ReportAdNetworkSuccess("video", nextNetworkName);
                    result = true;
                    break;
                }

                Obvenor.ReportAdNetworkFail("video", nextNetworkName);
                Logger.Error($"Cant show {nextNetworkName}");
            }
            
            if (!result)
            {
                onFailed?.Invoke();
                return false;
            }

            return true;
        }

        public static bool HasRewardedVideo()
        {
            Debug.Log("Checking vid " + Time.time );
            if (!Initialized)
            {
                return AdsManager.HasRewardedVideo();
            }

            // Returns on the first listed video network whose component has a loaded video.
            var supportedNetworks = Obvenor.GetSupportedAdsNetworksForType("video");
            foreach (var supportedNetwork in supportedNetworks)
            {
                var network = GetRewardedNetworkByName(supportedNetwork.NetworkName);
                if (network != null && network.HasRewardedVideo())
                {
                    return true;
                }
            }
            Debug.Log("Checking vid  return false " + Time.time );

            return false;
        }
        
        public static bool ShowBanner() => AdsManager.ShowBanner();
        public static void HideBanner() => AdsManager.HideBanner();

        /// <summary>
        /// Tries a Type registered in IdMap first, then a component whose full, namespace-qualified
        /// type name equals networkName; returns null if nothing matches.
        /// </summary>
        private static IHasInterstitial GetInterstitialNetworkByName(string networkName)
        {
            if (IdMap.TryGetValue(networkName, out Type type))
            {
                return _cachedComponents.InterstitialsNetworks.FirstOrDefault(t => t.GetType() == type);
            }
            return _cachedComponents.InterstitialsNetworks.FirstOrDefault(t => t.GetType().ToString() == networkName);
        }
        /// <summary>
        /// Same lookup order as GetInterstitialNetworkByName, over the cached rewarded-video
        /// components.
        /// </summary>
        private static IHasRewardedVideo GetRewardedNetworkByName(string networkName)
        {
            if (IdMap.TryGetValue(networkName, out Type type))
            {
                return _cachedComponents.RewardedVideos.FirstOrDefault(t => t.GetType() == type);
            }
            return _cachedComponents.RewardedVideos.FirstOrDefault(t => t.GetType().ToString() == networkName);
        }
    }
}
