/*
 * Abstract base for one ad source component. Subclasses implement initializing, availability,
 * caching and showing of interstitials and rewarded videos. The base stores the callbacks for
 * video completed, video failed and interstitial hidden, and holds the capability flags and pick
 * weights that a managing class reads when choosing a network.
 */
using UnityEngine;

public abstract class AdvertisingNetwork : MonoBehaviour {

	public int networkIndex = 0;

	protected bool showingInterstitial = false;

    protected OnMoneyPurchased videoCompleted;
    protected OnMoneyPurchased videoFailed;
    protected OnMoneyPurchased onInterstitalHidden;

	public abstract void initialize();

	public abstract bool available();

	public float useProbability = 0.5f;

	public abstract void cacheInterstitial();
	public abstract bool hasInterstitial();
	public abstract void showInterstitial();
	/// <summary>
	/// Number of entries this network gets in the manager's interstitial pick list, so 2 doubles
	/// its odds and 0 removes it from selection.
	/// </summary>
	public int multiplierInterstitial = 1;
	public virtual void setInterstitalHidden(OnMoneyPurchased hide){
		this.onInterstitalHidden = hide;
	}

	public abstract bool hasVideo();
	public int multiplierVideo = 1;
	public abstract void cacheVideo();
	public abstract int showVideo();
	public virtual void setRewardedVideoCompleted(OnMoneyPurchased done, OnMoneyPurchased fail){
		this.videoCompleted = done;
		this.videoFailed = fail;
	}

	public bool supportsVideo = true;
	public bool supportsInterstitial = true;
	public bool supportsBanner = true;

	public virtual bool isShowingInterstitial(){
		return showingInterstitial;
	}

	public virtual void setAdsTracking(bool flag){}

	public virtual void showBanner(){}

}
