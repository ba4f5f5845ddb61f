namespace Ui.SDK
{
    #region Using Directive

    using System;
    using System.Runtime.InteropServices;

    #endregion

    /// <summary>
    /// Represents a GPS reading (recommended minimum data) carried in the metadata. It is read
    /// from META_DATA_EXT.data, so its marshalled size stays within those 32 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GPS_GPRMC_T
    {
        #region Fields

        /// <summary>
        /// 1 when a GPS receiver is connected.
        /// </summary>
        public byte con;

        /// <summary>
        /// 1 when the position is valid.
        /// </summary>
        public byte valid;

        /// <summary>
        /// Nonzero for south latitude.
        /// </summary>
        public byte lat_sn;

        /// <summary>
        /// Nonzero for west longitude.
        /// </summary>
        public byte lon_ew;

        /// <summary>
        /// Latitude: whole degrees times 1000000 plus minutes times 10000.
        /// </summary>
        public UInt32 lat;

        /// <summary>
        /// Longitude: whole degrees times 1000000 plus minutes times 10000.
        /// </summary>
        public UInt32 lon;

        /// <summary>
        /// Course over ground, in tenths of a degree (0 to 3599).
        /// </summary>
        public UInt16 course;

        #endregion Fields
    }
}
