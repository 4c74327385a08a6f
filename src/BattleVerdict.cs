// IN_PROGRESS is the default (0): AttackScene never assigns it before testing for it.
public enum BattleVerdict
{
    IN_PROGRESS,
    WON,
    LOST
}
