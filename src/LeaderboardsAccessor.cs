/*
 * Signs the player in through Unity's Social API, with Google Play Games as the active platform,
 * then submits scores, unlocks achievements and builds a pool of race opponents from leaderboard
 * entries. initialize must run first: it stores the best-score board and callbacks, seeds
 * sortedPlayers and activates the platform. A successful authenticate loads the best score.
 * loadOpponentsForCurrentRank then fetches a window of entries around the player's rank and merges
 * them into userIdToScore, and loadUserNames fills in names and rebuilds sortedPlayers, from which
 * getOpponentForRace draws opponents. The androidAuthenticated flag gates most calls, and a
 * PlayerPrefs key decides whether automatic sign-in is skipped.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Range = UnityEngine.SocialPlatforms.Range;

public class LeaderboardsAccessor : MonoBehaviour
{
    private bool settoast;
    protected int authCounter = 1;

    /// <summary>
    /// PlayerPrefs key whose value is 0 when unset, 1 after a failed sign-in or a pause while
    /// unsigned, and 2 after success; only 1 makes authenticate(true) return early.
    /// </summary>
    protected string authenSkipKey = "skipAutoAuthentication";

    /// <summary>
    /// Written only by ProcessAuthentication; isSigned returns it, and the load and submit methods
    /// do nothing while it is false.
    /// </summary>
    protected bool androidAuthenticated;

    /// <summary>
    /// Ids already completed on the server or reported this session; unlockAchievement checks it so
    /// that each id is reported at most once.
    /// </summary>
    protected List<string> reportedAchievements;

    public int bestScoresToLoad = 5;

    public static LeaderboardsAccessor instance;

    /// <summary>
    /// Keyed by user id; putUserToScore updates entries in place, so a user returned by several
    /// loads appears only once.
    /// </summary>
    public Dictionary<string, UserScoreData> userIdToScore = new Dictionary<string, UserScoreData>();
    /// <summary>
    /// Rebuilt from userIdToScore in onUsersLoaded and sorted in ascending playerStrength;
    /// getOpponentForRace removes the entries it picks.
    /// </summary>
    public List<UserScoreData> sortedPlayers = new List<UserScoreData>();

    protected OnBestScoreLoaded onBestLoaded;

    protected BoardLoadedEvent onFriendsLoaded;

    protected String[] friendsArray;
    protected Dictionary<String, String> friendsNames;

    protected OnMoneyPurchased onUsersNamesLoaded;

    private bool _friendsLoaded;

    private string bestScoreLeaderboardName;

    public delegate void BoardLoadedEvent(ILeaderboard board);

    public delegate void OnBestScoreLoaded(string leaderboard, IScore[] value);

    /// <summary>
    /// Only ever raised, when a loaded board reports a larger maxRange.
    /// </summary>
    protected uint resultsCount = 10000;
    protected string[] leaderboardsNames = { "LEADERBOARD_ID_1", "LEADERBOARD_ID_2", "LEADERBOARD_ID_3", "LEADERBOARD_ID_4", "LEADERBOARD_ID_5" };

    protected string[] achievementsNames = { "none", "ACHIEVEMENT_ID_1" };

    /// <summary>
    /// Entry count from the last best-score load; loadOpponentsForCurrentRank falls back to four
    /// fifths of it when the local rank is unknown.
    /// </summary>
    protected int scoresNumber;
    protected IScore localUserScore;
    protected bool opponentsLoaded;

    /// <summary>
    /// Counts opponent loads made with a known local score; every second one shifts the queried
    /// rank lower.
    /// </summary>
    private int loaded;

    private void Awake()
    {
        // onUsersLoaded reads userIdToScore through this static reference, so the most recently
        // awakened component is the one used.
        instance = this;
    }

    public string getLeaderboardName(int index)
    {
        // index must be 0 to 4; the LeaderboardType overloads cast enum values straight into this
        // array.
        return leaderboardsNames[index];
    }

    /// <summary>
    /// Replaces sortedPlayers with seven fixed-name entries, ids "1" to "7" and ranks 1 to 7, each
    /// with strength baseLevel plus a random whole number from 0 to maxDiff; initialize's (1, 10)
    /// yields strengths 1 to 11, so getOpponentForRace has candidates before any server data
    /// arrives.
    /// </summary>
    public void fillStubbedPlayers(int baseLevel, int maxDiff)
    {
        String[] names = { "JUDITH", "FAT_JIM", "lucasKiller", "kingdomMaster", "elefant3221", "MadManXXX", "Bety41" };
        sortedPlayers.Clear();
        for (int i = 0; i < names.Length; i++)
        {
            UserScoreData data = new UserScoreData((i + 1).ToString(), baseLevel + (int)(UnityEngine.Random.value * maxDiff), i + 1);
            data.name = names[i];
            sortedPlayers.Add(data);
        }
    }

    /// <summary>
    /// Must be called before authenticate, because ProcessAuthentication loads the board and
    /// invokes the callback stored here; the default configuration is built, and Activate makes
    /// Play Games the Social.Active platform.
    /// </summary>
    public void initialize(string bestScoreLeaderboard, OnBestScoreLoaded onLoaded, BoardLoadedEvent onFriendsL)
    {
        onFriendsLoaded = onFriendsL;
        bestScoreLeaderboardName = bestScoreLeaderboard;
        onBestLoaded = onLoaded;
        reportedAchievements = new List<string>();
        fillStubbedPlayers(1, 10);
        Debug.Log("Activating Google Play Game Services");
        PlayGamesClientConfiguration config =
            new PlayGamesClientConfiguration
            .Builder()
            .Build();
        PlayGamesPlatform.InitializeInstance(config);
        // recommended for debugging:
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();
        Debug.Log("Google Play Game Services activated");
    }

    /// <summary>
    /// With canSkip true, sign-in is skipped while the key holds 1; the UI methods pass false to
    /// force a prompt. Nothing happens once signed in.
    /// </summary>
    public void authenticate(bool canSkip = true)
    {
        var autoAuthentication = PlayerPrefs.GetInt(authenSkipKey, 0);
        if (canSkip && autoAuthentication == 1)
        {
            return;
        }
        if (!androidAuthenticated) { 
            Debug.Log("GC Authenticating Game Center...");
            Social.localUser.Authenticate(ProcessAuthentication);
        }
    }

    /// <summary>
    /// Going to the background while unsigned sets the key to 1, so the next authenticate(true)
    /// does not prompt.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Debug.Log("GC Pause app : " + androidAuthenticated);
            if (!androidAuthenticated)
            {
                PlayerPrefs.SetInt(authenSkipKey, 1);
                PlayerPrefs.Save();
            }
        }
    }

    /// <summary>
    /// On success, loads the stored best-score board with the stored callback and marks sign-in as
    /// completed.
    /// </summary>
    protected void ProcessAuthentication(bool success)
    {
        androidAuthenticated = success;
        if (success)
        {
            Debug.Log("GC Authenticated!");
            loadBestScore(bestScoreLeaderboardName, onBestLoaded);
            PlayerPrefs.SetInt(authenSkipKey, 2);
            PlayerPrefs.Save();
        }
        else
        {
            Debug.Log("GC Failed to authenticate");
            PlayerPrefs.SetInt(authenSkipKey, 1);
            PlayerPrefs.Save();
        }
    }

    public void loadMyBestScore(string leaderboard, OnBestScoreLoaded onLoaded)
    {
        loadBestScore(leaderboard, onLoaded);
    }

    /// <summary>
    /// Returns null for ids outside the loaded friends; friendsNames exists only after loadFriends
    /// has found at least one friend.
    /// </summary>
    public string getFriendForId(String userId)
    {
        if (friendsNames.ContainsKey(userId))
        {
            return friendsNames[userId];
        }
        return null;
    }

    /// <summary>
    /// On success with at least one friend, rebuilds friendsArray and friendsNames as parallel data
    /// and queries the best-score board filtered to those ids; zero friends leaves earlier data
    /// untouched.
    /// </summary>
    protected void loadFriends()
    {
        Debug.Log("Loading friends!");
        if (!androidAuthenticated)
        {
            return;
        }
        Social.localUser.LoadFriends((bool success) =>
        {
            Debug.Log(success ? "Loaded " + Social.localUser.friends.Length + " friends" : "Loading friends failed");
            if (success)
            {
                if (Social.localUser.friends.Length > 0)
                {
                    Debug.Log("Has friends " + Social.localUser.friends.Length);
                    friendsArray = new String[Social.localUser.friends.Length];
                    friendsNames = new Dictionary<string, string>();
                    for (int i = 0; i < Social.localUser.friends.Length; i++)
                    {
                        friendsArray[i] = Social.localUser.friends[i].id;
                        friendsNames.Add(friendsArray[i], Social.localUser.friends[i].userName);
                    }
                    _friendsLoaded = true;
                    retrieveFriendsScore(friendsArray);
                }
            }
        });
    }

    public void loadAchievements()
    {
        Debug.Log("Loading achievements...");
        Social.LoadAchievements(ProcessLoadedAchievements);
    }

    /// <summary>
    /// Loads the global board with its default range; the callback runs only when scores is
    /// non-null, after range.count and localUserScore have been stored for opponent loading.
    /// </summary>
    public void loadBestScore(string leaderb, OnBestScoreLoaded onLoaded)
    {
        if (!androidAuthenticated)
        {
            return;
        }
        Debug.Log("Loading best scores");
        ILeaderboard leaderboard1 = Social.CreateLeaderboard();
        leaderboard1.id = leaderb;
        leaderboard1.userScope = UserScope.Global;
        leaderboard1.LoadScores(delegate (bool result)
        {
            if (leaderboard1.scores != null)
            {
                Debug.Log("Received " + leaderboard1.scores.Length + " scores");

                Debug.Log("Social scores num " + leaderboard1.range.from + " " + leaderboard1.range.count);

                scoresNumber = leaderboard1.range.count;
                Debug.Log("Social scoresNumber" + scoresNumber);

                localUserScore = leaderboard1.localUserScore;

                onLoaded(leaderb, leaderboard1.scores);
            }
        });
    }

    /// <summary>
    /// Rebuilds the list from completed achievements only; a null or empty array leaves it empty.
    /// </summary>
    protected void ProcessLoadedAchievements(IAchievement[] achievements)
    {
        reportedAchievements = new List<string>();
        Debug.Log("Processing loaded schievements");
        if (achievements == null || achievements.Length == 0)
        {
            Debug.Log("Error: no achievements found");
        }
        else
        {
            reportedAchievements = new List<string>();
            Debug.Log("Got " + achievements.Length + " achievements");
            // Go through the achievements
            for (int i = 0; i < achievements.Length; ++i)
            {
                if (achievements[i].completed)
                {
                    reportedAchievements.Add(achievements[i].id);
                }
            }
            Debug.Log("Has reported achievements: " + reportedAchievements.Count);
        }
    }

    protected void onResult(bool result)
    {
        if (result)
        {
            Debug.Log("Successfully reported achievement progress");
        }
        else
        {
            Debug.Log("Failed to report achievement");
        }
    }

    /// <summary>
    /// Acts only when signed in; the id is recorded as soon as the request is sent, before onResult
    /// reports the outcome.
    /// </summary>
    public void unlockAchievement(string achievementId)
    {
        if (isSigned())
        {
            if (reportedAchievements == null || !reportedAchievements.Contains(achievementId))
            {
                if (reportedAchievements == null)
                {
                    reportedAchievements = new List<string>();
                }
                Social.ReportProgress(
                    achievementId,
                    100.0f,
                    onResult);
                reportedAchievements.Add(achievementId);
            }
        }
    }

    /// <summary>
    /// The enum value indexes achievementsNames, whose index 0 holds "none".
    /// </summary>
    public void unlockAchievement(AchievementType achiev)
    {
        unlockAchievement(achievementsNames[(int)achiev]);
    }

    public void submitScore(LeaderboardType lead, long tosend)
    {
        Debug.Log("Submiting: " + lead + " " + tosend);
        // LeaderboardType order must match leaderboardsNames.
        submitScore(leaderboardsNames[(int)lead], tosend);
    }

    /// <summary>
    /// Does nothing while unsigned; exceptions from ReportScore do not propagate to the caller.
    /// </summary>
    public void submitScore(String table, long tosend)
    {
        if (isSigned())
        {
            Debug.Log("Sending score");

            try
            {
                Social.ReportScore(
                   tosend,
                   table,
                   scoreCallback);
            }
            catch (Exception e)
            {
            }
        }
    }

    protected void scoreCallback(bool result)
    {
        if (result)
        {
            Debug.Log("score submission successful");
        }
        else
        {
            Debug.Log("score submission failed");
        }
    }


    public bool isSigned()
    {
        return androidAuthenticated;
    }


    public void showAchievements()
    {
        // The skip key is ignored here, and the UI is shown at once without waiting for the
        // sign-in result.
        authenticate(false);
        Social.ShowAchievementsUI();

    }


    public void showLeaderboards()
    {
        authenticate(false);
        Debug.Log("Showing leaderboards");

        Social.ShowLeaderboardUI();
    }


    protected void retrieveFriendsScore(String[] friends)
    {
        retrieveFriendsScoreForBoard(bestScoreLeaderboardName, friends);
    }

    /// <summary>
    /// Acts only once friends have been loaded; the callback passed in replaces onFriendsLoaded for
    /// all later friend loads too.
    /// </summary>
    public void retrieveFriendsScoreForBoard(String boardName, BoardLoadedEvent onFriendsL)
    {
        if (friendsArray != null)
        {
            onFriendsLoaded = onFriendsL;
            retrieveFriendsScoreForBoard(boardName, friendsArray);
        }
    }

    /// <summary>
    /// SetUserFilter limits the results to the given ids; onFriendsLoaded is called whatever the
    /// success flag is.
    /// </summary>
    public void retrieveFriendsScoreForBoard(String boardName, String[] friends)
    {
        var board = Social.CreateLeaderboard();
        board.id = boardName;
        board.userScope = UserScope.Global;
        board.SetUserFilter(friends);
        Debug.Log("Retrieve friends score: " + board.id);
        board.LoadScores(delegate (bool scoresloaded) {
            Debug.Log("Scores loaded: " + scoresloaded);
            Debug.Log("Received " + board.scores.Length + " scores");
            onFriendsLoaded(board);
        });
    }

    /// <summary>
    /// Inserts a new entry or overwrites strength and rank of the existing one, keeping any name
    /// already loaded.
    /// </summary>
    public void putUserToScore(String userId, long score, int rank)
    {
        if (!userIdToScore.ContainsKey(userId))
        {
            UserScoreData data = new UserScoreData(userId, score, rank);
            userIdToScore.Add(userId, data);
        }
        else
        {
            UserScoreData data = userIdToScore[userId];
            data.playerStrength = score;
            data.rank = rank;
        }
    }

    /// <summary>
    /// With an empty list the callback is never called and sortedPlayers stays as it was.
    /// </summary>
    public void loadUserNames(List<string> userIds, OnMoneyPurchased OnUsersNamesLoaded)
    {
        onUsersNamesLoaded = OnUsersNamesLoaded;
        Debug.Log("Social Loading user names");
        if (userIds.Count > 0)
        {
            Social.LoadUsers(userIds.ToArray(), onUsersLoaded);
        }
    }

    /// <summary>
    /// Names are set only for ids already in the map. sortedPlayers is then rebuilt from the whole
    /// map, so it keeps users from earlier loads and drops the seeded fixed-name entries, and it is
    /// sorted through UserScoreData.CompareTo. The callback receives the number of profiles
    /// returned.
    /// </summary>
    void onUsersLoaded(IUserProfile[] users)
    {
        opponentsLoaded = true;
        Debug.Log("Social has user names: " + users.Length);
        for (int i = 0; i < users.Length; i++)
        {
            if (userIdToScore.ContainsKey(users[i].id))
            {
                UserScoreData data = userIdToScore[users[i].id];
                data.name = users[i].userName;
            }
        }

        var oIterator = instance.userIdToScore.GetEnumerator();

        sortedPlayers.Clear();
        while (oIterator.MoveNext())
        {
            sortedPlayers.Add(oIterator.Current.Value);
        }
        sortedPlayers.Sort();
        Debug.Log("Social sorted players len: " + sortedPlayers.Count);
        foreach (var p in sortedPlayers)
        {
            Debug.Log("Social sorted pl: " + p.playerStrength);
        }
        onUsersNamesLoaded(users.Length);
    }

    public bool arePlayersLoaded()
    {
        // Needs a known local score and at least two candidates.
        return localUserScore != null && sortedPlayers.Count > 1;
    }

    /// <summary>
    /// The default rank is four fifths of scoresNumber, e.g. 500 entries give rank 400. Unsigned
    /// callers only trigger authenticate(true) and return.
    /// </summary>
    public void loadOpponentsForCurrentRank()
    {
        int rank = scoresNumber * 4 / 5;
        if (!androidAuthenticated)
        {
            authenticate();
            return;
        }
        if (localUserScore != null)
        {
            Debug.Log("Social Loading oponents for rank: " + localUserScore.rank);
            rank = localUserScore.rank;
            loaded++;
            // On every second load the rank is scaled by 0.8 minus inc plus up to 0.15 at random.
            // With loaded 2 and rank 100, inc is 0.06, so the factor is 0.74 to 0.89 and the rank
            // is 74 to 89; from loaded 17 onward inc stays at 0.5 and the factor is 0.3 to 0.45.
            if (loaded % 2 == 0)
            {
                float inc = Mathf.Min(0.5f, loaded * 0.03f);
                rank = (int)(rank * (0.8f - inc + 0.15f * UnityEngine.Random.value));
            }
            Debug.Log("New rank: " + rank);
        }


        ILeaderboard leaderboard = Social.CreateLeaderboard();
        leaderboard.id = getLeaderboardName((int)LeaderboardType.LEVEL);
        leaderboard.userScope = UserScope.Global;
        // Queries 19 entries starting 10 above the rank, clamped to 1: rank 400 loads 390 to 408,
        // and rank 5 loads 1 to 19.
        int rankToLoadFrom = Mathf.Max(rank - 10, 1);
        Debug.Log("GC guery from rank: " + rankToLoadFrom);
        leaderboard.range = new Range(rankToLoadFrom, 19);
        leaderboard.LoadScores(delegate (bool result)
        {
            if (leaderboard.scores != null)
            {
                Debug.Log("Received opponents" + leaderboard.scores.Length + " scores");

                if (leaderboard.maxRange > resultsCount)
                {
                    resultsCount = leaderboard.maxRange;
                    Debug.Log("Has max range! " + resultsCount);
                }

                // Replaces the best-score board's local score with this board's, which later calls
                // use as the base rank.
                localUserScore = leaderboard.localUserScore;
                onNewScoresLoaded(leaderboard.id, leaderboard.scores);
            }
        });
    }

    /// <summary>
    /// Merges each entry into userIdToScore and requests names for exactly these ids; onUsersLoaded
    /// then rebuilds sortedPlayers.
    /// </summary>
    private void onNewScoresLoaded(string lead, IScore[] vals)
    {
        if (vals == null)
        {
            return;
        }
        List<string> userIds = new List<string>();
        for (int i = 0; i < vals.Length; i++)
        {
            userIds.Add(vals[i].userID);
            putUserToScore(vals[i].userID, vals[i].value, vals[i].rank);
        }
        loadUserNames(userIds, onOpponentsLoaded);
    }

    protected void onOpponentsLoaded(int plauers)
    {
        Debug.Log("Loaded players for current rank");
    }

    /// <summary>
    /// weekerProbability is the chance of skipping the stronger pool. With the remaining chance,
    /// players stronger by less than 50 are collected; if fewer than 3, weaker or equal players
    /// other than the local user are added; if still fewer than 3, all players are added, which can
    /// duplicate entries or include the local user. E.g. strength 100 against 90, 120 and 160 gives
    /// 120 and then 90, and after adding everyone the pick is made from five entries.
    /// </summary>
    public UserScoreData getOpponentForRace(int strength, float weekerProbability)
    {
        UserScoreData res = null;

        List<UserScoreData> biggerStrength = new List<UserScoreData>();
        if (UnityEngine.Random.value > weekerProbability)
        {
            for (int i = 0; i < sortedPlayers.Count; i++)
            {
                if (sortedPlayers[i].playerStrength > strength && sortedPlayers[i].playerStrength - strength < 50)
                {
                    biggerStrength.Add(sortedPlayers[i]);
                }
            }
        }
        if (biggerStrength.Count < 3)
        {
            for (int i = 0; i < sortedPlayers.Count; i++)
            {
                if (sortedPlayers[i].playerStrength <= strength && sortedPlayers[i].userId != Social.localUser.id)
                {
                    biggerStrength.Add(sortedPlayers[i]);
                }
            }
        }
        if (biggerStrength.Count < 3)
        {
            biggerStrength.AddRange(sortedPlayers);
        }
        if (biggerStrength.Count > 0)
        {
            int random = UnityEngine.Random.Range(0, biggerStrength.Count);
            res = biggerStrength[random];
        }

        // Falls back to a uniform pick from all players when nothing was picked, the local user
        // was picked, or, when weekerProbability is below 0.5, with a 40% chance; a pick of the
        // local user moves to the next index, wrapping to 0.
        if (res == null || res.userId == Social.localUser.id || (weekerProbability < 0.5f && UnityEngine.Random.value < 0.4f))
        {
            Debug.Log("Social hasnt found bigger likes " + sortedPlayers.Count);
            // could be in top 10
            int index = UnityEngine.Random.Range(0, sortedPlayers.Count);
            res = sortedPlayers[index];
            if (res.userId == Social.localUser.id)
            {
                Debug.Log("Social Chainging to different player");
                index++;
                if (index >= sortedPlayers.Count)
                {
                    index = 0;
                }
                res = sortedPlayers[index];
            }
        }

        // The pick is removed while more than two players remain, so repeated calls choose
        // different opponents until the list is down to two.
        if (res != null && sortedPlayers.Count > 2 && sortedPlayers.Contains(res))
        {
            sortedPlayers.Remove(res);
        }

        return res;
    }
}

/// <summary>
/// Sorting orders instances by playerStrength in ascending order; CompareTo expects another
/// UserScoreData.
/// </summary>
public class UserScoreData : IComparable
{
    public string userId;
    public long playerStrength;
    public int rank;
    public string name;

    public UserScoreData(string userid, long strength, int ra)
    {
        userId = userid;
        playerStrength = strength;
        rank = ra;
    }

    public int CompareTo(object obj)
    {
        UserScoreData comparePlStrength = obj as UserScoreData;
        return playerStrength.CompareTo(comparePlStrength.playerStrength);
    }
}
