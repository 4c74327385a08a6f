// Indexes GUIController.screens.
public enum ScreenType
{
    MAIN,
    MERGE,
    PETS,
    MULTIPLIERS
}
