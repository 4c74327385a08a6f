// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms: a platform where nobody is signed in; every call reports failure or empty results at once.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public enum UserScope { Global, FriendsOnly }
    public enum TimeScope { Today, Week, AllTime }

    public partial struct Range
    {
        public int from, count;
        public Range(int fromValue, int valueCount) { from = fromValue; count = valueCount; }
    }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        void LoadFriends(Action<bool> callback);
        IUserProfile[] friends { get; }
        bool authenticated { get; }
    }

    public interface IAchievement
    {
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
    }

    public interface IScore
    {
        string leaderboardID { get; set; }
        long value { get; set; }
        string userID { get; }
        int rank { get; }
    }

    public interface ILeaderboard
    {
        void LoadScores(Action<bool> callback);
        void SetUserFilter(string[] userIDs);
        string id { get; set; }
        UserScope userScope { get; set; }
        Range range { get; set; }
        TimeScope timeScope { get; set; }
        IScore localUserScore { get; }
        uint maxRange { get; }
        IScore[] scores { get; }
        string title { get; }
        bool loading { get; }
    }

    internal sealed class LocalUser : ILocalUser
    {
        public string userName => "";
        public string id => "0";
        public IUserProfile[] friends { get; } = new IUserProfile[0];
        public bool authenticated => false;
        /// <summary>
        /// In this stub sign-in fails at once, so authenticated stays false and id stays "0";
        /// Unity's built-in local platform signs its local user in and answers true.
        /// </summary>
        public void Authenticate(Action<bool> callback) => callback(false);
        public void LoadFriends(Action<bool> callback) => callback(false);
    }

    internal sealed class Leaderboard : ILeaderboard
    {
        public string id { get; set; } = "";
        public UserScope userScope { get; set; }
        public Range range { get; set; } = new Range(1, 10);
        public TimeScope timeScope { get; set; } = TimeScope.AllTime;
        public IScore localUserScore => null;
        public uint maxRange => 0;
        public IScore[] scores { get; } = new IScore[0];
        public string title => id;
        public bool loading => false;
        public void LoadScores(Action<bool> callback) => callback(false);
        public void SetUserFilter(string[] userIDs) { }   // nobody is signed in: no scores to filter
    }
}

namespace UnityEngine
{
    public static partial class Social
    {
        static readonly ILocalUser s_LocalUser = new LocalUser();

        public static ILocalUser localUser => s_LocalUser;
        public static ILeaderboard CreateLeaderboard() => new Leaderboard();
        public static void LoadAchievements(Action<IAchievement[]> callback) => callback(new IAchievement[0]);
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback(false);
        public static void ReportScore(long score, string board, Action<bool> callback) => callback(false);
        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) => callback(new IUserProfile[0]);
        public static void ShowAchievementsUI() { }
        public static void ShowLeaderboardUI() { }
    }
}
