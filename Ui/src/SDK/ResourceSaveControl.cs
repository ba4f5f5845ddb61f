namespace Ui.SDK
{
    /// <summary>
    /// Values of the resource-save switches: RESOURCE_SAVE_T.save_mode_on and audio_play sent to
    /// the SDK, and MainWindow.UIResourceSaveMode.
    /// </summary>
    public enum ResourceSaveControl : int
    {
        #region Enumeration

        /// <summary>
        /// save_mode_on: every frame is decoded.
        /// </summary>
        SAVE_OFF = 0,

        /// <summary>
        /// audio_play: audio keeps playing.
        /// </summary>
        AUDIO_ON = 1,

        /// <summary>
        /// UIResourceSaveMode: the UI-lag detection is on.
        /// </summary>
        UI_SAVE_ON = 1

        #endregion Enumeration
    }
}
