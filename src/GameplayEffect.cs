// Clip index in the GAMEPLAY_EFFECT bank.
public enum GameplayEffect
{
    SWORD
}
