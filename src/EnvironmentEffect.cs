// Clip index in the ENVIRONMENT bank.
public enum EnvironmentEffect
{
    DRAGON_EXPLODE,
    DRAGON_HIT,
    HERO_DIE
}
