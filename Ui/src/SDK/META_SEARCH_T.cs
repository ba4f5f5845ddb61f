namespace Ui.SDK
{
    #region Using Directive

    using System;
    using System.Runtime.InteropServices;

    #endregion

    /// <summary>
    /// Represents the conditions of a metadata event search, passed by value to
    /// SdkShellSearchEventList. SearchFilterConfigure.GetMetaSearchStruct fills it; a default
    /// instance searches with no condition.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct META_SEARCH_T
    {
        #region Fields

        /// <summary>
        /// Alarm inputs searched, one bit per input.
        /// </summary>
        public byte input;

        /// <summary>
        /// Ignition states searched.
        /// </summary>
        public byte ign;

        /// <summary>
        /// Speed conditions: bit 0 over, bit 1 under.
        /// </summary>
        public UInt16 speed;

        /// <summary>
        /// Speed limits, whole units.
        /// </summary>
        public UInt16 speed_over;
        public UInt16 speed_under;

        /// <summary>
        /// G-sensor axes searched: bit 0 X, bit 1 Y, bit 2 Z.
        /// </summary>
        public byte g_sensor;

        /// <summary>
        /// G-sensor limit of each axis, as in ACC_T: the integer part, the fraction in 1/256
        /// steps and the direction (1 for negative).
        /// </summary>
        public byte g_x_val;
        public byte g_x_fract;
        public byte g_x_dir;
        public byte g_y_val;
        public byte g_y_fract;
        public byte g_y_dir;
        public byte g_z_val;
        public byte g_z_fract;
        public byte g_z_dir;

        /// <summary>
        /// GPS area conditions: bit 0 exit, bit 1 entry.
        /// </summary>
        public byte gps_inout;

        /// <summary>
        /// Hemisphere flags of the area's corners: 1 for south latitude or west longitude.
        /// </summary>
        public byte gps_lat1_sn;
        public byte gps_lon1_ew;
        public byte gps_lat2_sn;
        public byte gps_lon2_ew;

        /// <summary>
        /// Corners of the area (1 left-top, 2 right-bottom), each whole degrees times 1000000
        /// plus minutes times 10000.
        /// </summary>
        public UInt32 gps_lat1;
        public UInt32 gps_lon1;
        public UInt32 gps_lat2;
        public UInt32 gps_lon2;

        #endregion Fields
    }
}
