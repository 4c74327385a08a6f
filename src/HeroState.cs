// NONE is the default (0), kept by the attack scene's heroes, which never get a state.
public enum HeroState
{
    NONE,
    SLEEP,
    TO_RESOURCE,
    CUTTING_CELL,
    NEED_GO_TO_NEXT,
    TO_HOME,
    UPGRADING,
    UPGRADING_IN_BASE,
    UPGRADE_WAIT_END,
    MERGING,
    ATTACKING,
    ATTACKING_STAY,
    DIED
}
