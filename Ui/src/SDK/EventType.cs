namespace Ui.SDK
{
    #region Using Directive


    #endregion 

    /// <summary>
    /// Represents the type of disk map event.
    /// </summary>
    public enum EventType : uint
    {
        #region Constants

        /// <summary>
        /// Others.
        /// </summary>
        OTHERS = ALARM_IN,

        #endregion Constants

        #region Enumeration

        /// <summary>
        /// Not Used.
        /// </summary>
        ALARM_IN = 0x00000,

        /// <summary>
        /// Event map : Not used.
        /// </summary>
        VLOSS = 0x00001,

        /// <summary>
        /// Event map : Not used.
        /// </summary>
        MOTION = 0x00002,

        /// <summary>
        /// Event map : Not used.
        /// </summary>
        BLIND = 0x00003,

        /// <summary>
        /// Event map : PCB input panic.
        /// </summary>
        PANIC = 0x00004,

        /// <summary>
        /// Event map : Not used.
        /// </summary>
        HIGH_SPEED = 0x00005,

        /// <summary>
        /// Event map : Not used.
        /// </summary>
        G_SENSOR = 0x00006,

        /// <summary>
        /// Event map : Not used.
        /// </summary>
        META_MOTION = 0x00007,

        /// <summary>
        /// Event map : Not used.
        /// </summary>
        META_GPS = 0x00008,

        /// <summary>
        /// Event map : Not used.
        /// </summary>
        META_G_SENSOR = 0x00009,

        /// <summary>
        /// Event map : Not used.
        /// </summary>
        META_SPEED = 0x0000A,

        /// <summary>
        /// Event map : Not used.
        /// </summary>
        META_TEXTA = 0x0000B,

        /// <summary>
        /// Event map : Not used.
        /// </summary>
        META_TEXTB = 0x0000C,

        /// <summary>
        /// Event map : Not used.
        /// </summary>
        META_INPUT = 0x0000D,

        /// <summary>
        /// Event map : IGN.
        /// </summary>
        META_IGN = 0x0000E,

        /// <summary>
        /// Event map : Not used.
        /// </summary>
        META_PERIOD = 0x0000F,

        /// <summary>
        /// Event map : Not used.
        /// </summary>
        META_LOG = 0x00010,

        /// <summary>
        /// Values 0 to 16 and SEGMENT (0x1D, 29) equal the same-named AlarmEventType members, so
        /// casts between the two keep their meaning for these. OTHERS shares 0 with ALARM_IN, so a
        /// comparison against either matches both and ToString cannot tell them apart. A switch
        /// with both as case labels does not compile.
        /// </summary>
        SEGMENT = 0x0001D

        #endregion Enumeration
    }
}
