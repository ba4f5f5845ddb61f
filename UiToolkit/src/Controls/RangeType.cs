namespace UiToolkit.Controls
{
    /// <summary>
    /// Direction a time window pages in.
    /// </summary>
    public enum RangeType
    {
        Forward,
        Backward
    }
}
