using System;
using System.Windows;
using System.Runtime.InteropServices;


namespace Ui.SDK
{
    /// <summary>
    /// Represents the specific channel event data.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential)]
    public struct COMMON_EVENT_T
    {
        /// <summary>
        /// Equal to CH_EVENT_DATA_T._COMMON_EVENT_T.ch.
        /// </summary>
        public byte ch;

        /// <summary>
        /// Equal to CH_EVENT_DATA_T._COMMON_EVENT_T.input_id.
        /// </summary>
        public byte input_id;


        /// <summary>
        /// Equal to CH_EVENT_DATA_T._COMMON_EVENT_T.vss_ext.speed.
        /// </summary>
        public UInt16 speed;

        /// <summary>
        /// Equal to CH_EVENT_DATA_T._COMMON_EVENT_T.vss_ext.speed_unit.
        /// </summary>
        public byte speed_unit;


        /// <summary>
        /// Equal DVRSYS_T.value.Value_VALUE_T.valueU.value.
        /// </summary>
        public byte value;



        /// <summary>
        /// Equal to CH_EVENT_DATA_T._COMMON_EVENT_T.systempVal.hdd_temp.
        /// </summary>
        public byte hdd_temp;

        /// <summary>
        /// Equal to CH_EVENT_DATA_T._COMMON_EVENT_T.systempVal.hdd_temp_fract.
        /// </summary>
        public byte hdd_temp_fract;


        /// <summary>
        /// Equal to CH_EVENT_DATA_T._COMMON_EVENT_T.systempVal.sys_temp.
        /// </summary>
        public byte sys_temp;

        /// <summary>
        /// Equal to CH_EVENT_DATA_T._COMMON_EVENT_T.systempVal.sys_temp_fract.
        /// </summary>
        public byte sys_temp_fract;


        /// <summary>
        /// Equal to CH_EVENT_DATA_T._COMMON_EVENT_T.systempVal.sys_volt.
        /// </summary>
        public byte sys_volt;

        /// <summary>
        /// Equal to CH_EVENT_DATA_T._COMMON_EVENT_T.systempVal.sys_volt_fract.
        /// </summary>
        public byte sys_volt_fract;

        /// <summary>
        /// Equal to CH_EVENT_DATA_T._COMMON_EVENT_T.dioVal.input.
        /// </summary>
        public UInt16 input;

        /// <summary>
        /// Equal to CH_EVENT_DATA_T._COMMON_EVENT_T.dioVal.iac.ign.
        /// </summary>
        public byte ign;

        /// <summary>
        /// Equal to CH_EVENT_DATA_T._COMMON_EVENT_T.dioVal.iac.panic.
        /// </summary>
        public byte panic;


        /// <summary>
        /// Not Used.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string reserv;
    }
}
