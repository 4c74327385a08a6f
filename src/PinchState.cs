/// <summary>
/// NONE is the default value 0; PINCHING is the other value.
/// </summary>
public enum PinchState
{
    NONE,
    PINCHING
}
