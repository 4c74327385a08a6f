using System;

namespace obvenor.Ads
{
    /// <summary>
    /// A network that shows interstitials. ShowInterstitial returns false, calling nothing, when no
    /// ad is loaded; once shown, the ad ends with onCompleted or onFailed.
    /// </summary>
    public interface IHasInterstitial
    {
        bool HasInterstitial();
        bool ShowInterstitial(Action onCompleted, Action onFailed);
    }
}
