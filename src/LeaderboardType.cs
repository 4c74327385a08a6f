// Indexes LeaderboardsAccessor.leaderboardsNames (5 boards); opponents are drawn by level from board 3.
public enum LeaderboardType
{
    COINS,
    INCOME,
    STRENGTH,
    LEVEL,
    WORLDS
}
