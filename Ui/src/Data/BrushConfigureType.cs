/*
 * Configurable-brush items as uint values 0 to 15, with NONE as 0.
 */
namespace Ui.Data
{
    #region Using Directive


    #endregion

    /// <summary>
    /// Represents the item whose brush can be configured.
    /// </summary>
    public enum BrushConfigureType : uint
    {
        #region Enumeration

        NONE = 0,
        /// <summary>
        /// These run 1 to 8, while InputsType.RW is 3 and AlarmEventType.RW is 20, so convert
        /// between them by name, not by cast.
        /// </summary>
        ALARM_EVENT_RW = 1,
        ALARM_EVENT_YW = 2,
        ALARM_EVENT_LT = 3,
        ALARM_EVENT_RT = 4,
        ALARM_EVENT_SA = 5,
        ALARM_EVENT_BK = 6,
        ALARM_EVENT_FD = 7,
        ALARM_EVENT_RD = 8,
        ALARMS = 9,
        EVENT_IGN = 10,
        EVENT_PANIC = 11,
        EVENT_SPEED = 12,
        EVENT_G_SENSOR = 13,
        EVENT_TEXT = 14,
        EVENT_GPS = 15

        #endregion Enumeration
    }
}
