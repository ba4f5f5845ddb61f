namespace Ui.SDK
{
    #region Using Directive

    using System;
    using System.Runtime.InteropServices;

    #endregion 

    /// <summary>
    /// Represents the status of the engine type device.
    /// </summary>
    public struct EDR
    {
        #region Fields

        /// <summary>
        /// P2 IP. Equal to _DEVICE_INFO_T.String_STRING_T.ip
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 36)]
        public string szIP;

        /// <summary>
        /// P2 port.  Equal to _DEVICE_INFO_T.WORD control_port
        /// </summary>
        public UInt16 usCtrlPort;

        /// <summary>
        /// P2 user name.  Equal to _DEVICE_INFO_T.String_STRING_T.user_name
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string szUID;


        /// <summary>
        /// P2 pasworard.  Equal to _DEVICE_INFO_T.String_STRING_T.passwd
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string szPWD;


        /// <summary>
        /// Not Used.
        /// </summary>
        public Int16 sSysStatusPeriod;

        /// <summary>
        /// Not Used.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string szReserve;

        #endregion Fields
    }
}
