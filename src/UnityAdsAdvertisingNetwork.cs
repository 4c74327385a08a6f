using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Unity Ads as one of AdvertsManager's networks. AdvertsManager decides when to cache; a shown
/// ad is used up until the next cache call.
/// </summary>
public class UnityAdsAdvertisingNetwork : AdvertisingNetwork {

	public string gameId = "1234567";
	public string interstitialPlacement = "video";
	public string videoPlacement = "rewardedVideo";

	public override void initialize(){
		Advertisement.Initialize (gameId);
	}

	public override bool available(){
		return Advertisement.isInitialized;
	}

	public override void cacheInterstitial(){
		Advertisement.Load (interstitialPlacement);
	}

	public override bool hasInterstitial(){
		return Advertisement.IsReady (interstitialPlacement);
	}

	public override void showInterstitial(){
		showingInterstitial = true;
		Advertisement.Show (interstitialPlacement, result => {
			showingInterstitial = false;
			onInterstitalHidden?.Invoke (0);
		});
	}

	public override bool hasVideo(){
		return Advertisement.IsReady (videoPlacement);
	}

	public override void cacheVideo(){
		Advertisement.Load (videoPlacement);
	}

	/// <summary>
	/// Returns 1 when a video was ready to show. videoCompleted follows a video watched to the end,
	/// videoFailed anything else.
	/// </summary>
	public override int showVideo(){
		int shown = hasVideo () ? 1 : 0;
		Advertisement.Show (videoPlacement, result => {
			if (result == ShowResult.Finished) {
				videoCompleted.Invoke (0);
			} else {
				videoFailed.Invoke (0);
			}
		});
		return shown;
	}

	public override void setAdsTracking(bool flag){
		Advertisement.SetConsent (flag);
	}
}
