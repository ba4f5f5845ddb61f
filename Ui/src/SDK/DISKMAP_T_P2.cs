namespace Ui.SDK
{
    #region Using Directive


    #endregion

    /// <summary>
    /// Represents the disk map information.
    /// </summary>
    public struct DISKMAP_T_P2
    {
        #region Fields

        /// <summary>
        /// Equal to STATUS_DISKMAP_T.dmap.  _DMAP_TBL_T.ptbl[index].record_status.
        /// </summary>
        public uint uiRecordStatus;



        /// <summary>
        /// Equal to STATUS_DISKMAP_T.dmap.  _DMAP_TBL_T.ptbl[index].year
        ///        STATUS_DISKMAP_T.dmap.  _DMAP_TBL_T.ptbl[index].month
        ///        STATUS_DISKMAP_T.dmap.  _DMAP_TBL_T.ptbl[index].day
        ///        STATUS_DISKMAP_T.dmap.  _DMAP_TBL_T.ptbl[index].hour
        /// </summary>
        public int nScaleType;


        /// <summary>
        /// Equal to STATUS_DISKMAP_T.dmap.  _DMAP_TBL_T.ptbl[index].time
        /// </summary>
        public int nStartTime;


        /// <summary>
        /// Equal to STATUS_DISKMAP_T.dmap.  _DMAP_TBL_T.ptbl[index].time_e
        /// </summary>
        public int nEndTime;


        /// <summary>
        /// Equal to STATUS_DISKMAP_T.dmap.  _DMAP_TBL_T.ptbl[index].frag_id
        /// </summary>
        public uint uiFragID;

        #endregion Fields
    }
}
