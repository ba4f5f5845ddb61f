namespace Ui.SDK
{
    #region Using Directive


    #endregion

    /// <summary>
    /// Values are indexes, not rates: FPS_3_75 is 2 and FPS_30 is 9. FPS_3 and FPS_6 come last, at
    /// 10 and 11, so comparing values does not compare rates.
    /// </summary>
    public enum FPS
    {
        #region Enumeration

        /// <summary>
        /// 1fps (NTSC, PAL)
        /// </summary>
        FPS_1 = 0,

        /// <summary>
        /// 2fps (NTSC, PAL)
        /// </summary>
        FPS_2 = 1,

        /// <summary>
        /// 3.75fps (NTSC)
        /// </summary>
        FPS_3_75 = 2,

        /// <summary>
        /// 5fps (PAL)
        /// </summary>
        FPS_5 = 3,

        /// <summary>
        /// 7.5fps (NTSC)
        /// </summary>
        FPS_7_5 = 4,

        /// <summary>
        /// 10fps (NTSC, PAL)
        /// </summary>
        FPS_10 = 5,

        /// <summary>
        /// 15fps (NTSC, NTSC)
        /// </summary>
        FPS_15 = 6,

        /// <summary>
        /// 20fps (NTSC, PAL)
        /// </summary>
        FPS_20 = 7,

        /// <summary>
        /// 25fps (PAL)
        /// </summary>
        FPS_25 = 8,

        /// <summary>
        /// 30fps (NTSC)
        /// </summary>
        FPS_30 = 9,

        /// <summary>
        /// 3fps (PAL)
        /// </summary>
        FPS_3 = 10,

        /// <summary>
        /// 6fps (PAL)
        /// </summary>
        FPS_6 = 11

        #endregion Enumeration
    }
}
