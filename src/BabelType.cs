// Indexes Babel.skins and BurstManager.bursts: 0 coin, 1 diamond.
public enum BabelType
{
    COINS,
    DIAMONDS
}
