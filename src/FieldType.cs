// SpinWheel casts 0..2 to this; Spinscreen.dests is ordered by it.
public enum FieldType
{
    COINS,
    DIAMONDS,
    HERO
}
