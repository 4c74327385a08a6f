// COIN_MULTIPLIER: a booster that only multiplies coins (BoostersContainer applies every booster's multiplier).
public enum BoosterType
{
    COIN_MULTIPLIER,
    TAP_MASTER,
    DRAGON_DEFENDER
}
