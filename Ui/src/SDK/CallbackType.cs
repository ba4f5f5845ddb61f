namespace Ui.SDK
{
    #region Using Directive


    #endregion

    /// <summary>
    /// Represent callback type.
    /// </summary>
    public enum CallbackType
    {
        /// <summary>
        /// None type.
        /// </summary>
        NONE_TYPE = -1,

        /// <summary>
        /// Video type.
        /// </summary>
        IFRAME = 0,

        /// <summary>
        /// Alarm and event type.
        /// </summary>
        STATUS_EVENT = 1,

        /// <summary>
        /// Disk map type.
        /// </summary>
        STATUS_DISKMAP = 2,

        /// <summary>
        /// GPS information type. 
        /// </summary>
        STATUS_GPS = 3,

        /// <summary>
        /// Record data type.
        /// </summary>        
        STATUS_ARCHIVE = 4,

        /// <summary>
        /// Network latency, current time
        /// </summary>
        STATUS_VIDEO_TIME = 5,

        /// <summary>
        /// Meta data type.
        /// </summary>
        IFRAME_META_DATA = 6,

        /// <summary>
        /// NONE_TYPE is -1 and IFRAME is 0, so a default-initialized CallbackType is IFRAME, not
        /// NONE_TYPE. STATUS_SCANN_HDD continues the sequence at 7.
        /// </summary>
        STATUS_SCANN_HDD  = 7
    }
}
