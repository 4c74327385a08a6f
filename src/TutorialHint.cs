/// <summary>
/// Kind of a Hint (hintType): TUTORIAL1_LUMBERJACK is 0, TUTORIAL2_TAP_TO_SPEEDUP is 1.
/// </summary>
public enum TutorialHint
{
    TUTORIAL1_LUMBERJACK,
    TUTORIAL2_TAP_TO_SPEEDUP
}
