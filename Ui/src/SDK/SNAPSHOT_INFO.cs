namespace Ui.SDK
{
    #region Using Directive

    using System;
    using System.Runtime.InteropServices;

    #endregion

    /// <summary>
    /// Represents the information printed on a snapshot. It is passed by value to SdkShellSnapshot.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SNAPSHOT_INFO
    {
        #region Fields

        /// <summary>
        /// Camera-captured time of camera index 0, a 32-bit POSIX time stamp.
        /// </summary>
        public UInt32 frame_time;

        /// <summary>
        /// These two fields match DVR_INFO's vehicle_id and company_name in type and size (16, 16).
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string vehicle_id;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string company_name;

        #endregion Fields
    }
}
