/// <summary>
/// Holds only NONE, value 0, which is also its default.
/// </summary>
public enum SwipeState
{
    NONE
}
