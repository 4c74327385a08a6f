// Indexes OptionsScreen.buttons.
public enum OptionButton
{
    /// <summary>
    /// Order sets each index: MUSIC is 0 and ADS_TRACKING is 3.
    /// </summary>
    MUSIC,
    SOUND,
    PINCH_ZOOM,
    ADS_TRACKING
}
