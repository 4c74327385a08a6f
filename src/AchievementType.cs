// Indexes LeaderboardsAccessor.achievementsNames: 0 is "none".
public enum AchievementType
{
    NONE,
    FIRST_WORLD
}
