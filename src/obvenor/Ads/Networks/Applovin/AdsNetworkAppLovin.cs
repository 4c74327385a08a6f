/*
 * Adapts the static AppLovin SDK to the interstitial and rewarded-video interfaces. Initialize
 * starts the SDK and then preloads one ad of each kind. Each show method returns false without
 * showing when its ad is not ready. Otherwise it returns true and, once the SDK calls back,
 * requests the next ad of that kind and reports the outcome through Report.
 */
using System;
using UnityEngine;

namespace obvenor.Ads.Networks.Applovin
{
    /// <summary>
    /// AppLovin for AdsManager; a shown ad is replaced by loading the next one.
    /// </summary>
    public class AdsNetworkAppLovin : MonoBehaviour, IHasInterstitial, IHasRewardedVideo
    {
        public void Initialize()
        {
            AppLovin.InitializeSdk();
            PreloadInterstitial();
            PreloadRewardedVideo();
        }

        public void PreloadInterstitial() => AppLovin.PreloadInterstitial();
        public void PreloadRewardedVideo() => AppLovin.LoadRewardedInterstitial();

        public bool HasInterstitial() => AppLovin.HasPreloadedInterstitial();
        public bool HasRewardedVideo() => AppLovin.IsIncentInterstitialReady();

        public bool ShowInterstitial(Action onCompleted, Action onFailed)
        {
            if (!HasInterstitial())
            {
                return false;
            }
            AppLovin.ShowInterstitial(shown =>
            {
                // The replacement ad is requested before the caller's callbacks run, so the
                // request is made even if one of them throws.
                PreloadInterstitial();
                Report(shown, onCompleted, onFailed);
            });
            return true;
        }

        public bool ShowRewardedVideo(Action onCompleted, Action onFailed)
        {
            if (!HasRewardedVideo())
            {
                return false;
            }
            AppLovin.ShowRewardedInterstitial(watched =>
            {
                PreloadRewardedVideo();
                Report(watched, onCompleted, onFailed);
            });
            return true;
        }

        private static void Report(bool success, Action onCompleted, Action onFailed)
        {
            if (success)
            {
                onCompleted?.Invoke();
            }
            else
            {
                onFailed?.Invoke();
            }
        }
    }
}
