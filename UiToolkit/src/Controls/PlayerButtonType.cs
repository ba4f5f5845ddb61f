namespace UiToolkit.Controls
{
    /// <summary>
    /// Symbol a player button shows. None is the first member, so a button without a type shows
    /// only its content.
    /// </summary>
    public enum PlayerButtonType
    {
        None,
        PlayForward,
        PlayBackward,
        Pause,
        FastForward,
        FastReverse,
        FrameForward,
        FrameBackward,
        Volume,
        Mute
    }
}
