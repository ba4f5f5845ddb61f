/*
 * Extended metadata record marshaled sequentially: five UInt32 values, several UInt16 fields, a
 * signed time-zone offset and a 32-byte inline block.
 */
namespace Ui.SDK
{
    #region Using Directive

    using System;
    using System.Runtime.InteropServices;

    #endregion

    /// <summary>
    /// Represents the meta-data's extend data.
    /// </summary>
    public struct META_DATA_EXT
    {
        #region Fields

        

        public UInt32 marker;
        public UInt32 seq;
        public UInt32 sec;
        public UInt32 round;
        public UInt32 block_index;
        public UInt16 msec;
        public UInt16 event_id;
        public UInt16 mail;
        public UInt16 pre_alarm;
        /// <summary>
        /// Int16 makes this the only signed field, so the value may be negative.
        /// </summary>
        public Int16 tz_offset;
        public UInt16 tz_ds;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] data;

        #endregion Fields
    }
}
