using System;

namespace obvenor.Ads
{
    /// <summary>
    /// A network that shows rewarded videos. ShowRewardedVideo returns false, calling nothing, when
    /// no video is loaded; once shown, onCompleted means it was watched to the end.
    /// </summary>
    public interface IHasRewardedVideo
    {
        bool HasRewardedVideo();
        bool ShowRewardedVideo(Action onCompleted, Action onFailed);
    }
}
