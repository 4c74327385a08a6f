namespace PRIVINO
{
    /// <summary>
    /// How UIMasterCanvas.Show treats the other visible canvases: AlwaysVisible and Additive leave
    /// them alone, SingleSync hides them one by one before showing, SingleAsync shows at once.
    /// </summary>
    public enum ShowCanvasMode
    {
        AlwaysVisible,
        Additive,
        SingleSync,
        SingleAsync
    }
}
