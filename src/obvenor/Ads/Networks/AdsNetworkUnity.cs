/*
 * Serves interstitials and rewarded videos from Unity Ads, each on its own placement. Initialize
 * starts the SDK with gameId and requests an ad for both placements. Both Show methods go through
 * Show. It returns false without calling either callback while the placement is not ready.
 * Otherwise it starts the ad and returns true.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

namespace obvenor.Ads.Networks
{
    /// <summary>
    /// Unity Ads for AdsManager: one placement per ad kind; a shown ad is replaced by loading the
    /// next one.
    /// </summary>
    public class AdsNetworkUnity : MonoBehaviour, IHasInterstitial, IHasRewardedVideo
    {
        public string gameId = "1234567";
        public string interstitialPlacement = "video";
        public string rewardedPlacement = "rewardedVideo";

        public void Initialize()
        {
            Advertisement.Initialize(gameId);
            PreloadInterstitial();
            PreloadRewardedVideo();
        }

        public void PreloadInterstitial() => Advertisement.Load(interstitialPlacement);
        public void PreloadRewardedVideo() => Advertisement.Load(rewardedPlacement);

        public bool HasInterstitial() => Advertisement.IsReady(interstitialPlacement);
        public bool HasRewardedVideo() => Advertisement.IsReady(rewardedPlacement);

        public bool ShowInterstitial(Action onCompleted, Action onFailed) => Show(interstitialPlacement, onCompleted, onFailed);
        public bool ShowRewardedVideo(Action onCompleted, Action onFailed) => Show(rewardedPlacement, onCompleted, onFailed);

        private bool Show(string placement, Action onCompleted, Action onFailed)
        {
            if (!Advertisement.IsReady(placement))
            {
                return false;
            }
            Advertisement.Show(placement, result =>
            {
                // A replacement is requested before either callback runs.
                Advertisement.Load(placement);
                // Only Finished counts as completed; a skipped or failed ad calls onFailed.
                if (result == ShowResult.Finished)
                {
                    onCompleted?.Invoke();
                }
                else
                {
                    onFailed?.Invoke();
                }
            });
            // True only means the ad started; its outcome arrives through the callbacks.
            return true;
        }
    }
}
