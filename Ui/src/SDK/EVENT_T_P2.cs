namespace Ui.SDK
{
    #region Using Directive

    using System.Runtime.InteropServices;

    #endregion

    /// <summary>
    /// Represents one event found by an event search.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct EVENT_T_P2
    {
        #region Fields

        /// <summary>
        /// Event start time, in seconds since 1970-01-01 (see Share.ConvertToDateTime).
        /// </summary>
        public int nStartTime;

        /// <summary>
        /// Event end time, in seconds since 1970-01-01.
        /// </summary>
        public int nEndTime;

        /// <summary>
        /// Event type, an AlarmEventType / EventType value.
        /// </summary>
        public uint uiEventType;

        /// <summary>
        /// Extra value of the event type, e.g. the 0-based channel, speed over (0) or under, GPS
        /// exit (0) or entry.
        /// </summary>
        public uint uiExt;

        /// <summary>
        /// Seconds recorded before the event start.
        /// </summary>
        public int nPreAlarm;

        /// <summary>
        /// Fragment of the disk the event was recorded on.
        /// </summary>
        public uint uiFragID;

        /// <summary>
        /// Event ID.
        /// </summary>
        public uint uiEventID;

        /// <summary>
        /// Block the event was recorded in.
        /// </summary>
        public uint uiBlockID;

        /// <summary>
        /// NUL-padded text of a text event: the first 8 bytes hold the tag, the whole buffer the
        /// message. Marshals as a fixed 32-byte block.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] szEventMsg;

        #endregion Fields
    }
}
