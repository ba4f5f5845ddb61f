namespace Ui.SDK
{
    #region Using Directive

    using System;
    using System.Collections.Generic;

    #endregion Using Directive

    /// <summary>
    /// Represents the alarm segment information.
    /// </summary>
    public struct ALARM_SEGMENT
    {
        #region Fields

        /// <summary>
        /// Equal to ALARM_SEG_T._ALARM_LIST_T.start_time.
        /// </summary>
        public DateTime StartTime;

        /// <summary>
        /// Equal to ALARM_SEG_T._ALARM_LIST_T.end_time.
        /// </summary>
        public DateTime EndTime;

        /// <summary>
        /// Equal to EVENT_T_P2 ALARM_SEG_T.alarm_list.
        /// </summary>
        public List<EVENT_T_P2> ConAlarmList;

        /// <summary>
        /// Equal to EVENT_T_P2 ALARM_SEG_T.meta_list.
        /// </summary>
        public List<EVENT_T_P2> ConMetaList;

        /// <summary>
        /// Equal to ALARM_SEG_T._ALARM_LIST_T.frag_id.
        /// </summary>
        public uint uiFragID;

        #endregion Fields
    }
}
