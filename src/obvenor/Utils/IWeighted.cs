namespace obvenor.Utils
{
    /// <summary>
    /// An item whose Weight sets its share or its place when picking among items.
    /// </summary>
    public interface IWeighted
    {
        double Weight { get; }
    }
}
