// Clip index in the UI_EFFECT bank.
public enum UIClipType
{
    CLICK,
    LOCKED,
    SPIN_CLICK
}
