/*
 * Device information laid out for marshaling: a struct defaults to sequential layout, so the field
 * order and the fixed sizes set below define the native layout.
 */
namespace Ui.SDK
{
    #region Using Directive

    using System;
    using System.Runtime.InteropServices;

    #endregion

    /// <summary>
    /// Represents the DVR information.
    /// </summary>
    public struct DVR_INFO
    {
        #region Fields

        public byte Product;
        public byte Model;
        public UInt16 Codec;
        public UInt16 HDMI;
        public UInt16 TVSystem;
        public UInt32 CurrentTime;
        public byte TimeFormat;
        public byte DateFormat;
        public UInt16 FPS_MAX;
        public UInt16 ChannelNum;
        public UInt16 AudioNum;

        /// <summary>
        /// ByValTStr with SizeConst 16 holds at most 15 characters plus the terminator, and longer
        /// text is cut.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string vehicle_id;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string company_name;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
        public byte[] input_description;

        #endregion Fields
    }
}
