// Clip index in the SPECIAL_GAMEPLAY bank.
public enum GameplaySpecialEffect
{
    CROWD_CLAPS
}
