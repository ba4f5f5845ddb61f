namespace Ui.SDK
{
    #region Using Directive


    #endregion

    /// <summary>
    /// Represents the playback speed passed to SdkShellSetStreamInfo and reported back by the
    /// decoder status callback as its number. SPEED_0X (0) goes with stop, pause, frame steps and
    /// seeks; SPEED_1X (1) is normal speed, the value a SlowPlayMode setting of 1 stands for. The
    /// fast speeds follow, then the slow ones, so comparing values does not compare speeds.
    /// </summary>
    public enum Speed : uint
    {
        #region Enumeration

        /// <summary>
        /// Not playing.
        /// </summary>
        SPEED_0X = 0,

        /// <summary>
        /// Normal speed.
        /// </summary>
        SPEED_1X = 1,

        /// <summary>
        /// 2 times
        /// </summary>
        SPEED_2X = 2,

        /// <summary>
        /// 4 times
        /// </summary>
        SPEED_4X = 3,

        /// <summary>
        /// 8 times
        /// </summary>
        SPEED_8X = 4,

        /// <summary>
        /// 16 times
        /// </summary>
        SPEED_16X = 5,

        /// <summary>
        /// 32 times
        /// </summary>
        SPEED_32X = 6,

        /// <summary>
        /// 1/2 times
        /// </summary>
        SPEED_1_2X = 7,

        /// <summary>
        /// 1/4 times
        /// </summary>
        SPEED_1_4X = 8,

        /// <summary>
        /// 1/8 times
        /// </summary>
        SPEED_1_8X = 9,

        /// <summary>
        /// 1/16 times
        /// </summary>
        SPEED_1_16X = 10,

        /// <summary>
        /// 3/4 times
        /// </summary>
        SPEED_3_4X = 11

        #endregion Enumeration
    }
}
