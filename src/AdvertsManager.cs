/*
 * Sends ad requests either to the Obvenor SDK when useObvenor is set, or to its own networks list.
 * In the networks-list case it caches on one random eligible network and shows on a weighted
 * random pick among networks that report content ready. initialize must run first, since it
 * rebuilds networks. Rewarded-video callbacks are kept here for the Obvenor path and also pushed
 * to every listed network.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using obvenor.Ads.Networks;
using obvenor.Ads.Networks.Applovin;
using obvenor;

public class AdvertsManager : AdvertisingNetwork {

	/// <summary>
	/// When set, a pick that lands on the same networkIndex as the previous pick is rolled once
	/// more, and that second roll may land on it again.
	/// </summary>
	public bool randomizeOnSame = true;

	public List<AdvertisingNetwork> networks;

	public List<AdvertisingNetwork> iosNetworks;
	public List<AdvertisingNetwork> androidNetworks;

	/// <summary>
	/// Starts at 0, so with a 60 second timeout no interstitial is shown through
	/// showInterstitialIfNeeded until Time.time passes 60.
	/// </summary>
	protected float lastInterstitialTime;

	public float interstitialMinTimeout = 60.0f;

	public float videoMinTimeout = 60.0f;

	/// <summary>
	/// networkIndex of the last chosen network, kept separately for interstitials and videos; -1
	/// means nothing has been chosen yet.
	/// </summary>
	protected int prevInd = -1;
	protected int prevIndVideo = -1;

	public void showInterstitialIfNeeded(){
		if (useObvenor) {
			if (obvenor.Obvenor.Initialized) {
				ObvenorAdsManager.ShowInterstitial(null,null,"gameover");
			}
			return;
		}
		// The timeout applies only to the networks-list path, and the timestamp moves only when an
		// interstitial was actually available and shown.
		if (Time.time - lastInterstitialTime > interstitialMinTimeout) {
			Debug.Log ("Trying to show interstitial..." + Time.time);
			if (hasInterstitial()) {
				Debug.Log ("Showing interstitial! " + Time.time);
				showInterstitial ();
				lastInterstitialTime = Time.time;
			}
		}
	}

	public bool useObvenor = false;
	public UnityAdsAdvertisingNetwork unityAds;

	public override void setAdsTracking(bool flag){
		if (useObvenor) {
			// In Obvenor mode consent goes to AppLovin as a "true"/"false" string and to unityAds,
			// which must be assigned.
			AppLovin.SetHasUserConsent(flag?"true":"false");
			unityAds.setAdsTracking (flag);
		} else {
			foreach (AdvertisingNetwork network in networks) {
				network.setAdsTracking (flag);
			}
		}
	}

	// With obvenorDebugMode on, Obvenor takes the id itself as the configuration URL (e.g. file:///...).
	public bool obvenorDebugMode = false;
	public string obvenorId = "YOUR_OBVENOR_APP_ID";
	public string petsObvenor = "YOUR_PETS_OBVENOR_APP_ID";

	public override void initialize(){
		// networks is replaced with the contents of androidNetworks on every call, whatever was
		// set on it before.
		this.networks.Clear ();
		for (int i = 0; i < androidNetworks.Count; i++) {
			networks.Add (androidNetworks [i]);
		}
		if (useObvenor) {
			Debug.Log("Using OBVENOR " + Time.time);
			if (GameEngine.instance.playerVals.petsEmpire) {
				// The pets id must be swapped in before Obvenor.Initialize reads obvenorId.
				obvenorId = petsObvenor;
			}
			Obvenor.Initialize(obvenorId, obvenorDebugMode);
			ObvenorAdsManager.SetIdForAd("unity_ads", typeof(AdsNetworkUnity));
            ObvenorAdsManager.SetIdForAd("applovin", typeof(AdsNetworkAppLovin));
			Debug.Log("Initialized OBVENOR " + Time.time);
		} else {
			foreach (AdvertisingNetwork network in networks) {
				network.initialize ();
			}
		}
	}

	private OnMoneyPurchased onDone;
	private OnMoneyPurchased onFailed;

	public override void setRewardedVideoCompleted(OnMoneyPurchased done, OnMoneyPurchased fail){
		// Kept for onVideoCompleted and onVideoFailed, which the Obvenor path calls.
		this.onDone = done;
		this.onFailed = fail;
		foreach (AdvertisingNetwork network in networks) {
			network.setRewardedVideoCompleted (done, fail);
		}
	}

	public override void setInterstitalHidden(OnMoneyPurchased hide){
		// Only forwarded to the listed networks and not stored here, so the Obvenor path receives
		// no hidden callback.
		foreach (AdvertisingNetwork network in networks) {
			network.setInterstitalHidden (hide);
		}
	}

	public void onVideoCompleted(){
		// Both relays pass 0 and need setRewardedVideoCompleted to have been called first.
		onDone.Invoke(0);
	}

	public void onVideoFailed(){
		onFailed.Invoke(0);
	}

	public override bool available(){
		foreach (AdvertisingNetwork network in networks) {
			if (network.available ()) {
				return true;
			}
		}
		return false;
	}

	public override void cacheInterstitial(){
		if (useObvenor) {
			return;
		}
		// Only one network is asked to cache per call, chosen uniformly among capable, available
		// networks that have nothing cached; multipliers play no part here.
		List<AdvertisingNetwork> availableNetworks = new List<AdvertisingNetwork> ();
		foreach (AdvertisingNetwork network in networks) {
			if (network.supportsInterstitial && network.available() && !network.hasInterstitial()) {
				availableNetworks.Add (network);
			}
		}
		if (availableNetworks.Count > 0) {
			int ra = UnityEngine.Random.Range(0, availableNetworks.Count);
			availableNetworks [ra].cacheInterstitial ();
		}
	}

	public override bool hasInterstitial(){
		if (useObvenor) {
			return ObvenorAdsManager.HasInterstitial ("gameover");
		}
		foreach (AdvertisingNetwork network in networks) {
			if (network.available() && network.hasInterstitial ()) {
				return true;
			}
		}
		return false;
	}

	public override void showInterstitial(){
		if (useObvenor) {
			if (obvenor.Obvenor.Initialized) {
				ObvenorAdsManager.ShowInterstitial(null,null,"gameover");
			}
			return;
		}
		Debug.Log ("Showing interstitial");
		List<AdvertisingNetwork> availableNetworks = new List<AdvertisingNetwork> ();
		foreach (AdvertisingNetwork network in networks) {
			if (network.supportsInterstitial && network.available() && network.hasInterstitial ()) {
				// Weighting by repetition: weight 3 for A and 1 for B gives [A,A,A,B], so A is
				// drawn 3 times in 4 before any reroll.
				for (int i = 0; i < network.multiplierInterstitial; i++) {
					availableNetworks.Add (network);
				}
			}
		}
		AdvertisingNetwork netToShow = getNetworkToShow(availableNetworks, false);
		if (netToShow != null) {
			netToShow.showInterstitial ();
		}
	}

	protected AdvertisingNetwork getNetworkToShow(List<AdvertisingNetwork> nets, bool video){
		Debug.Log("Randoming from " + nets.Count);
		if (nets.Count > 0) {
			// Example: nets [A,A,B] with prevInd equal to A's index; a first roll of 1 hits A, so
			// one reroll happens, and whatever it lands on is recorded as the new previous index.
			int ra = UnityEngine.Random.Range(0, nets.Count);
			int index = nets[ra].networkIndex;
			if (randomizeOnSame) {
				if (!video) {
					if (index == prevInd) {
						ra = UnityEngine.Random.Range(0, nets.Count);
					}
				} else {
					if (index == prevIndVideo) {
						ra = UnityEngine.Random.Range(0, nets.Count);
					}
				}
			}
			if (!video) {
				prevInd = nets[ra].networkIndex;
			} else {
				prevIndVideo = nets[ra].networkIndex;
			}
			Debug.Log("Getting network of index: " + ra + " " + nets[ra].networkIndex);
			return nets[ra];
		}
		return null;
	}

	public override bool isShowingInterstitial(){
		if (useObvenor) {
			return false;
		}
		bool showing = false;
		foreach (AdvertisingNetwork network in networks) {
			if (network.supportsInterstitial && network.available()) {
				// True if any capable, available network reports it is showing.
				showing |= network.isShowingInterstitial ();
			}
		}
		return showing;
	}

	public override bool hasVideo(){
		if (useObvenor) {
			bool hasRewardedVideo = ObvenorAdsManager.HasRewardedVideo ();
			Debug.Log ("HAS REWARDED VIDEO: " + hasRewardedVideo);
			return hasRewardedVideo;
		}
		foreach (AdvertisingNetwork network in networks) {
			if (network.supportsVideo && network.available() && network.hasVideo ()) {
				return true;
			}
		}
		return false;
	}

	public override void cacheVideo(){
		if (useObvenor) {
			return;
		}
		List<AdvertisingNetwork> availableNetworks = new List<AdvertisingNetwork> ();
		foreach (AdvertisingNetwork network in networks) {
			// Unlike cacheInterstitial, available() is not checked here.
			if (network.supportsVideo && !network.hasVideo()) {
				availableNetworks.Add (network);
			}
		}
		if (availableNetworks.Count > 0) {
			int ra = UnityEngine.Random.Range(0, availableNetworks.Count);
			availableNetworks [ra].cacheVideo ();
		}
	}

	public override int showVideo(){
		Debug.Log ("Showing video!");
        // Music is paused before either path, even when no video ends up shown.
        SoundEngine.getInstance().pauseMusic();
		if (useObvenor) {
			if (obvenor.Obvenor.Initialized) {
				// Returns 1 if Obvenor accepted the request, and 0 if it refused or the SDK is not
				// initialized.
				return (ObvenorAdsManager.ShowRewardedVideo (this.onVideoCompleted, this.onVideoFailed)?1:0);
			}
			return 0;
		}
		List<AdvertisingNetwork> availableNetworks = new List<AdvertisingNetwork> ();
		foreach (AdvertisingNetwork network in networks) {
			if (network.supportsVideo && network.hasVideo ()) {
				for (int i = 0; i < network.multiplierVideo; i++) {
					availableNetworks.Add (network);
				}
			}
		}
		AdvertisingNetwork netToShow = getNetworkToShow(availableNetworks, true);
		if (netToShow != null) {
			// Returns 1 once a network was chosen, ignoring the int that network's showVideo
			// returns.
			netToShow.showVideo();
			return 1;
		}
		return 0;
	}
}
