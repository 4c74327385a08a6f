// One tab per card list: creatures, special heroes, worlds.
public enum TabType
{
    HEROES,
    SPECIALS,
    WORLDS
}
