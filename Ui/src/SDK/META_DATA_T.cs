namespace Ui.SDK
{
    #region Using Directive

    using System;
    using System.Runtime.InteropServices;

    #endregion

    /// <summary>
    /// Represents the meta-data of one frame, reported by the metadata callback. It is a class,
    /// because the callback fills an existing instance with Marshal.PtrToStructure(IntPtr,
    /// object).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class META_DATA_T
    {
        #region Fields

        /// <summary>
        /// Marker of a meta-data record.
        /// </summary>
        public UInt32 marker;

        /// <summary>
        /// Kind of the record; only 16 and 4096 are parsed.
        /// </summary>
        public UInt16 flag;

        /// <summary>
        /// Which readings are valid, a MetadataValid value: 1 GPS, 2 G-sensor, 3 both.
        /// </summary>
        public UInt16 valid;

        /// <summary>
        /// Firmware version: bits 24 and up major, bits 16 to 23 minor, bits 0 to 7 build.
        /// </summary>
        public UInt32 fw_ver;

        /// <summary>
        /// Recording channels, one bit per channel.
        /// </summary>
        public UInt32 rec_map;

        /// <summary>
        /// Frame rate of each channel, an FPS index per channel.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] fps;

        /// <summary>
        /// GPS reading.
        /// </summary>
        public GPS_GPRMC_T gps;

        /// <summary>
        /// G-sensor reading.
        /// </summary>
        public ACC_T gs;

        /// <summary>
        /// Vehicle speed and its unit (0 MPH, else KPH).
        /// </summary>
        public UInt16 spd;
        public byte spd_unit;

        /// <summary>
        /// Ignition.
        /// </summary>
        public byte ign;

        /// <summary>
        /// Alarm inputs, one bit per input.
        /// </summary>
        public UInt16 alarm_in;

        /// <summary>
        /// Alarms; bit 0 is the panic button.
        /// </summary>
        public UInt16 alarm_map;

        /// <summary>
        /// System voltage, with the fraction in 1/16 steps.
        /// </summary>
        public byte sys_volt;
        public byte sys_volt_fract;

        /// <summary>
        /// System and HDD temperature: bits 0 to 6 the degrees, bit 7 set for below zero, and the
        /// fraction in 1/4 steps.
        /// </summary>
        public byte sys_temp;
        public byte sys_temp_fract;
        public byte hd_temp;
        public byte hd_temp_fract;

        /// <summary>
        /// NUL-padded texts. alarm_disp holds a two-character label per alarm input.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] vehicle_id;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] company_name;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] mcu_fw_ver;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public byte[] alarm_disp;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] text_msg;

        #endregion Fields
    }
}
