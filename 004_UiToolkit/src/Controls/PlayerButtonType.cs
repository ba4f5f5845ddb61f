namespace UiToolkit.Controls
{
    /// <summary>
    /// Symbol a player button shows. None is the first member, so a button without a type shows
    /// only its content. The pieces of the program name some symbols in more than one way; those
    /// names share the symbol's value.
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
        Mute,

        Play = PlayForward,
        PLAY = PlayForward,
        Forward = PlayForward,
        BUTTON_FORWARD_PLAY = PlayForward,
        BUTTON_REVERSE_PLAY = PlayBackward,
        PAUSE = Pause,
        BUTTON_PAUSE = Pause,
        BestFast = FastForward,
        FASTER = FastForward,
        BUTTON_FORWARD = FastForward,
        BestSlow = FastReverse,
        SLOWER = FastReverse,
        BUTTON_BACKWARD = FastReverse,
        BUTTON_NEXT_FRAME = FrameForward,
        BUTTON_PREVIOUS_FRAME = FrameBackward,
        Mute_Down = Mute
    }
}
