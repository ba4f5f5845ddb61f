namespace Ui.SDK
{
    #region Using Directive


    #endregion

    /// <summary>
    /// Represents the buffer status.
    /// </summary>
    public enum BufferStatusType
    {
        /// <summary>
        /// None
        /// </summary>
        BUFFER_NONE = -1,

        /// <summary>
        /// Full, pause
        /// </summary>
        BUFFER_PAUSE = 0,

        /// <summary>
        /// Buffered, start to play
        /// </summary>
        BUFFER_START = 1,

        /// <summary>
        /// Re-start to buffer
        /// </summary>
        BUFFER_RESTART = 2,

        /// <summary>
        /// Packet lost, buffering
        /// </summary>
        BUFFER_PROGRESS = 3
    }
}
