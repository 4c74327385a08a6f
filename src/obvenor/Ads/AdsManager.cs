using System;
using System.Linq;
using obvenor.Ads.Networks;
using obvenor.Ads.Networks.Applovin;
using UnityEngine;

namespace obvenor.Ads
{
    /// <summary>
    /// Owns the ad network components. Without a configuration it serves each ad from the first
    /// network that has one loaded; ObvenorAdsManager picks among them itself once configured.
    /// </summary>
    public static class AdsManager
    {
        private static AdsNetworkUnity _unity;
        private static AdsNetworkAppLovin _appLovin;

        /// <summary>
        /// Builds the networks on first use, and again once a scene reset has destroyed them.
        /// </summary>
        private static void CreateNetworksIfNeed()
        {
            if (_unity == null)
            {
                var host = new GameObject("[AdsManager]");
                UnityEngine.Object.DontDestroyOnLoad(host);
                _unity = host.AddComponent<AdsNetworkUnity>();
                _appLovin = host.AddComponent<AdsNetworkAppLovin>();
            }
        }

        /// <summary>
        /// Starts every network's SDK and loads one ad of each kind. Safe to call again.
        /// </summary>
        public static void Initialize()
        {
            CreateNetworksIfNeed();
            _unity.Initialize();
            _appLovin.Initialize();
        }

        public static AdsManagerCachedComponentsBundle GetCachedComponentsBundle()
        {
            CreateNetworksIfNeed();
            return new AdsManagerCachedComponentsBundle(
                new IHasInterstitial[] { _unity, _appLovin },
                new IHasRewardedVideo[] { _unity, _appLovin });
        }

        public static void PreloadInterstitial()
        {
            CreateNetworksIfNeed();
            _unity.PreloadInterstitial();
            _appLovin.PreloadInterstitial();
        }

        public static void PreloadVideo()
        {
            CreateNetworksIfNeed();
            _unity.PreloadRewardedVideo();
            _appLovin.PreloadRewardedVideo();
        }

        /// <summary>
        /// onFailed runs when no network has an interstitial loaded.
        /// </summary>
        public static bool ShowInterstitial(Action onCompleted, Action onFailed)
        {
            var network = GetCachedComponentsBundle().InterstitialsNetworks.FirstOrDefault(t => t.HasInterstitial());
            if (network != null && network.ShowInterstitial(onCompleted, onFailed))
            {
                return true;
            }
            onFailed?.Invoke();
            return false;
        }

        public static bool HasInterstitial() => GetCachedComponentsBundle().InterstitialsNetworks.Any(t => t.HasInterstitial());

        /// <summary>
        /// onFailed runs when no network has a video loaded.
        /// </summary>
        public static bool ShowRewardedVideo(Action onCompleted, Action onFailed)
        {
            var network = GetCachedComponentsBundle().RewardedVideos.FirstOrDefault(t => t.HasRewardedVideo());
            if (network != null && network.ShowRewardedVideo(onCompleted, onFailed))
            {
                return true;
            }
            onFailed?.Invoke();
            return false;
        }

        public static bool HasRewardedVideo() => GetCachedComponentsBundle().RewardedVideos.Any(t => t.HasRewardedVideo());

        /// <summary>
        /// None of the networks here shows banners.
        /// </summary>
        public static bool ShowBanner() => false;
        public static void HideBanner() { }
    }
}
