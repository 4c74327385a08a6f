/// <summary>
/// Bonus kinds a BonusButton runs: the attack, an income payout or the spin wheel.
/// </summary>
public enum BonusType
{
    ATTACK_PLAYER,
    INCOME_GAIN,
    SPIN_WHEEL
}
