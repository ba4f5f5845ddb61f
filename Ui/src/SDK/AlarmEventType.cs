namespace Ui.SDK
{
    #region Using Directive


    #endregion Using Directive

    /// <summary>
    /// Represent the specific alarm event.
    /// </summary>
    public enum AlarmEventType : uint
    {
        #region Enumeration

        /// <summary>
        /// The type of external alarm input.
        /// </summary>
        ALARM_IN = 0,

        /// <summary>
        /// The type of video loss.
        /// </summary>
        VLOSS = 1,

        /// <summary>
        /// The type of motion. 
        /// </summary>
        MOTION = 2,

        /// <summary>
        /// The type of black screen.
        /// </summary>
        BLIND = 3,

        /// <summary>
        /// The type of panic input.
        /// </summary>
        PANIC = 4,

        /// <summary>
        /// The type of high speed.
        /// </summary>
        HIGH_SPEED = 5,

        /// <summary>
        /// The type of high g sensor.
        /// </summary>
        G_SENSOR = 6,

        /// <summary>
        /// Reserver.
        /// </summary>
        META_MOTION = 7,

        /// <summary>
        /// GPS information.
        /// </summary>
        META_GPS = 8,

        /// <summary>
        /// G-sensor information.
        /// </summary>
        META_G_SENSOR = 9,

        /// <summary>
        /// Vehicle speed information.
        /// </summary>
        META_SPEED = 10,

        /// <summary>
        /// Area A vehicle information.
        /// </summary>
        META_TEXTA = 11,

        /// <summary>
        /// Area B vehicle information.
        /// </summary>
        META_TEXTB = 12,

        /// <summary>
        /// Input signal information.
        /// </summary>
        META_INPUT = 13,

        /// <summary>
        /// Ignition input information.
        /// </summary>
        META_IGN = 14,

        /// <summary>
        /// Time interval information.
        /// </summary>
        META_PERIOD = 15,

        /// <summary>
        /// Logged event data.
        /// </summary>
        META_LOG = 16,
        
        /// <summary>
        /// PCB input signal : rear window.
        /// </summary>
        RW = 20,

        /// <summary>
        /// PCB input signal : yard window.
        /// </summary>
        YW = 21,

        /// <summary>
        /// PCB input signal : left cabin.
        /// </summary>
        LT = 22,

        /// <summary>
        /// PCB input signal : right cabin.
        /// </summary>
        RT = 23,

        /// <summary>
        /// PCB input signal : spare.
        /// </summary>
        SA = 24,

        /// <summary>
        /// PCB input signal : back of vehicle.
        /// </summary>
        BK = 25,

        /// <summary>
        /// PCB input signal : face down.
        /// </summary>
        FD = 26,

        /// <summary>
        /// PCB input signal : rear down.
        /// </summary>
        RD = 27,

        /// <summary>
        /// J1939 signal.
        /// </summary>
        J1939 = 28,

        /// <summary>
        /// SEGMENT is 29, the same as EventType.SEGMENT (0x1D). Values 0 to 16 also match EventType
        /// member for member, so casts between the two keep their meaning for these. Values 17 to
        /// 19 are unassigned, and RW to J1939 (20 to 28) have no EventType counterpart. Since the
        /// enum is uint-backed, casting any other number still succeeds and gives an unnamed value.
        /// </summary>
        SEGMENT = 29

        #endregion Enumeration
    }
}
