using System.Collections.Generic;

namespace obvenor.Ads
{
    /// <summary>
    /// The ad network components, listed once per ad type they serve.
    /// </summary>
    public class AdsManagerCachedComponentsBundle
    {
        public readonly IEnumerable<IHasInterstitial> InterstitialsNetworks;
        public readonly IEnumerable<IHasRewardedVideo> RewardedVideos;

        public AdsManagerCachedComponentsBundle(IEnumerable<IHasInterstitial> interstitialsNetworks, IEnumerable<IHasRewardedVideo> rewardedVideos)
        {
            InterstitialsNetworks = interstitialsNetworks;
            RewardedVideos = rewardedVideos;
        }
    }
}
