namespace Ui.SDK
{
    #region Using Directive

    using System;
    using System.Runtime.InteropServices;

    #endregion

    /// <summary>
    /// Represents a drive found by the HDD scan, reported by the scan status callback.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct HDD_DEVICE
    {
        #region Fields

        /// <summary>
        /// Drive number; it is also the disk ID used to open the drive.
        /// </summary>
        public UInt32 drv_number;

        /// <summary>
        /// Drive type; only recorder drives are collected.
        /// </summary>
        public UInt32 drv_type;

        /// <summary>
        /// Drive size in GB.
        /// </summary>
        public UInt32 drv_size_GB;

        /// <summary>
        /// Audio type of the recording (noise level).
        /// </summary>
        public UInt32 aud_type;

        /// <summary>
        /// Vehicle ID and company name of the recorder, matching HDD_INFO's vehicle_id and
        /// company_name in type and size (16, 16).
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string product_info;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string company_info;

        #endregion Fields
    }
}
