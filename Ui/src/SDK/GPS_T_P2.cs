namespace Ui.SDK
{
    #region Using Directive


    #endregion 

    /// <summary>
    /// Represent the GPS information.
    /// </summary>
    public struct GPS_T_P2
    {
        #region Fields

        /// <summary>
        /// Equal to EXTRA_DATA_T.gps[0].time in ePStatusHandle
        /// </summary>
        public int nTime;


        /// <summary>
        /// Equal to EXTRA_DATA_T.gps[0].cord_t.lat
        /// </summary>
        public uint uiLat;


        /// <summary>
        /// Equal to EXTRA_DATA_T.gps[0].cord_t.lon
        /// </summary>
        public uint uiLon;


        /// <summary>
        /// Equal to T.gps[0].cord_t.lat_sn
        /// </summary>
        public int nLat_sn;

        /// <summary>
        /// Equal to T.gps[0].cord_t.lon_ew
        /// </summary>
        public int nLon_ew;


        #endregion Fields
    }
}
