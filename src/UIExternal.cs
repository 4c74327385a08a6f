// Clip index in the UI_EXTERNAL bank.
public enum UIExternal
{
    DRAGON_WATCH,
    HINT
}
