namespace Ui.SDK
{
    #region Using Directive

    using System;

    #endregion

    /// <summary>
    /// Represents the recording time range of the disk.
    /// </summary>
    public struct DISK_TIME_INFO
    {
        #region Fields

        /// <summary>
        /// Held as UInt32; a cast to int turns values above Int32.MaxValue negative.
        /// </summary>
        public UInt32 rec_start_time;
        public UInt32 rec_end_time;

        #endregion Fields
    }
}
