/// <summary>
/// Two states of a dragon: still flying, or on its way out.
/// </summary>
public enum DragonState
{
    FLYING,
    LEAVING
}
