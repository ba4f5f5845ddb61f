namespace UiToolkit.Controls
{
    /// <summary>
    /// The two ends of a save range.
    /// </summary>
    public enum SaveThumbType
    {
        Start,
        End
    }
}
