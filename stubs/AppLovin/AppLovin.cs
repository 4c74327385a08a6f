// Stand-in for the AppLovin Unity plugin (global class AppLovin): keeps the consent flag; an interstitial or rewarded ad is ready once preloaded after InitializeSdk, and a show plays nothing and reports at once (shown / watched) and uses the ad up.
using System;
using UnityEngine;

public class AppLovin
{
    public static string userConsent { get; private set; }
    private static bool initialized, interstitialReady, rewardedReady;

    static AppLovin()
    {
        EngineLoop.Resetting += () => { userConsent = null; initialized = interstitialReady = rewardedReady = false; };
    }

    public static void SetHasUserConsent(string hasUserConsent) { userConsent = hasUserConsent; }

    public static void InitializeSdk() { initialized = true; }

    public static void PreloadInterstitial() { interstitialReady |= initialized; }
    public static bool HasPreloadedInterstitial() => interstitialReady;
    public static void ShowInterstitial(Action<bool> onHidden)
    {
        bool shown = interstitialReady;
        interstitialReady = false;
        onHidden(shown);
    }

    public static void LoadRewardedInterstitial() { rewardedReady |= initialized; }
    public static bool IsIncentInterstitialReady() => rewardedReady;
    public static void ShowRewardedInterstitial(Action<bool> onWatched)
    {
        bool watched = rewardedReady;
        rewardedReady = false;
        onWatched(watched);
    }
}
