namespace Ui.SDK
{
    /// <summary>
    /// The event kinds a recorder reports in EVENT_T_P2.uiEventType. The numbers follow
    /// EventType and the SEARCH_META_* bits of SDKShell (kind n is bit n of the search mask).
    /// </summary>
    public enum EvtKind : uint
    {
        #region Enumeration

        EVT_ALARM_IN = 0x00,

        EVT_VLOSS = 0x01,

        EVT_MOTION = 0x02,

        EVT_BLIND = 0x03,

        EVT_PANIC = 0x04,

        EVT_SPEED = 0x05,

        EVT_GSENSOR = 0x06,

        EVT_META_MOTION = 0x07,

        EVT_GPS = 0x08,

        EVT_META_GSENSOR = 0x09,

        EVT_SPEED_OVER_UNDER = 0x0A,

        /// <summary>
        /// Custom text message (text A).
        /// </summary>
        EVT_TXT0 = 0x0B,

        /// <summary>
        /// Licence plate text (text B); the recorder ends it with '\r'.
        /// </summary>
        EVT_LPR = 0x0C,

        EVT_META_INPUT = 0x0D,

        EVT_IGN = 0x0E,

        EVT_PERIOD = 0x0F,

        /// <summary>
        /// Meta speed over/under, after META_LOG (0x10).
        /// </summary>
        EVT_META_OVER_UNDER = 0x11

        #endregion Enumeration
    }
}
