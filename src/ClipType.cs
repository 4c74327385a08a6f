// Key of SoundEngine's banks; each type names one bank.
public enum ClipType
{
    MUSIC,
    UI_EFFECT,
    UI_EXTERNAL,
    GAMEPLAY_EFFECT,
    ENVIRONMENT,
    SPECIAL_GAMEPLAY
}
