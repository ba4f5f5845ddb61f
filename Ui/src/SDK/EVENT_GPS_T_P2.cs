namespace Ui.SDK
{
    #region Using Directive


    #endregion

    /// <summary>
    /// Represents the GPS event information.
    /// </summary>
    public struct EVENT_GPS_T_P2
    {
        #region Fields

        /// <summary>
        /// Equal to CH_EVENT_T.CH_EVENT_DATA_T._EVENT_DATA_T.event_list[i].start_time
        /// </summary>
        public int nStartTime;

        /// <summary>
        /// Equal to CH_EVENT_T.CH_EVENT_DATA_T._EVENT_DATA_T.event_list[i].end_time
        /// </summary>
        public int nEndTime;

        /// <summary>
        /// Equal to CH_EVENT_T.CH_EVENT_DATA_T._EVENT_DATA_T.event_list[i].type
        /// </summary>
        public uint uiEventType;

        /// <summary>
        /// Equal to CH_EVENT_T.CH_EVENT_DATA_T._EVENT_DATA_T.event_list[i].ext
        /// </summary>
        public uint uiExt;

        /// <summary>
        /// Equal to CH_EVENT_T.CH_EVENT_DATA_T._EVENT_DATA_T.event_list[i].value.value_GPS_T.cord_t.lat
        /// </summary>
        public uint uiLat;

        /// <summary>
        /// Equal to CH_EVENT_T.CH_EVENT_DATA_T._EVENT_DATA_T.event_list[i].value.value_GPS_T.cord_t.lon
        /// </summary>
        public uint uiLon;


        /// <summary>
        /// Equal to CH_EVENT_T.CH_EVENT_DATA_T._EVENT_DATA_T.event_list[i].value.value_GPS_T.cord_t.lat_sn
        /// </summary>
        public int nLat_sn;

        /// <summary>
        /// Equal to CH_EVENT_T.CH_EVENT_DATA_T._EVENT_DATA_T.event_list[i].value.value_GPS_T.cord_t.lon_ew
        /// </summary>
        public int nLon_ew;

        #endregion Fields
    }
}
