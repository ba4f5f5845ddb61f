/*
 * Disk-side counterpart of DVR_INFO: nine UInt32 values followed by the same three fixed-size
 * trailing fields, with a sequential layout taken from field order.
 */
namespace Ui.SDK
{
    #region Using Directive

    using System;
    using System.Runtime.InteropServices;

    #endregion 

    /// <summary>
    /// Represents the specific HDD information.
    /// </summary>
    public struct HDD_INFO
    {
        #region Fields

        public UInt32 product;
        public UInt32 model;
        public UInt32 local_channels;
        public UInt32 fw_version;
        public UInt32 av_format;
        public UInt32 start_time;
        public UInt32 end_time;
        public UInt32 video_map;
        public UInt32 audio_map;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string vehicle_id;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string company_name;

        /// <summary>
        /// Marshals as exactly 128 inline bytes; in a new instance this array starts as null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] input_description;

        #endregion Fields
    }
}
