// Stand-in for the Unity Ads SDK (UnityEngine.Advertisements): a placement is ready once loaded after Initialize; Show plays nothing and reports at once: Finished for a ready ad (used up), Failed otherwise.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public static class Advertisement
    {
        private static readonly HashSet<string> loaded = new HashSet<string>();
        public static bool isInitialized { get; private set; }
        public static string gameId { get; private set; }
        public static bool userConsent { get; private set; }

        static Advertisement()
        {
            EngineLoop.Resetting += () => { isInitialized = userConsent = false; gameId = null; loaded.Clear(); };
        }

        public static void Initialize(string gameId)
        {
            Advertisement.gameId = gameId;
            isInitialized = true;
        }

        public static void SetConsent(bool consent) { userConsent = consent; }

        public static void Load(string placementId)
        {
            if (isInitialized) loaded.Add(placementId);
        }

        public static bool IsReady(string placementId) => loaded.Contains(placementId);

        public static void Show(string placementId, Action<ShowResult> onResult)
        {
            onResult(loaded.Remove(placementId) ? ShowResult.Finished : ShowResult.Failed);
        }
    }
}
