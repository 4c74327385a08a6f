// Stand-in for Google Play Games: configuration and activation only; no network, Social stays the UnityEngine stand-in (not signed in).
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform
    {
        public static PlayGamesClientConfiguration Configuration { get; private set; }
        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance { get; private set; }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => Configuration = configuration;

        // Makes this the active platform; it has no services beyond what Social already answers.
        public static PlayGamesPlatform Activate()
        {
            Instance ??= new PlayGamesPlatform();
            if (DebugLogEnabled) Debug.Log("PlayGamesPlatform activated");
            return Instance;
        }
    }
}
