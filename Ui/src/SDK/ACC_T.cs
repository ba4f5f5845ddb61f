namespace Ui.SDK
{
    #region Using Directive

    using System.Runtime.InteropServices;

    #endregion

    /// <summary>
    /// Represents the acceleration value.
    /// It contains the x, y and z-axis acceleration value.
    /// </summary>
    public struct ACC_T
    {
        #region Fields

        /// <summary>
        /// Equal to CH_EVENT_DATA_T. _COMMON_EVENT_T.value_ACC_T.acon.
        /// </summary>

        public byte acon;

        /// <summary>
        /// Equal to x_value.
        /// </summary>
        public byte x_val;

        /// <summary>
        /// Equal to x_fract.
        /// </summary>
        public byte x_fract;

        /// <summary>
        /// Equal to x_dir.
        /// </summary>
        public byte x_dir;

        /// <summary>
        /// Equal to y_value.
        /// </summary>
        public byte y_val;

        /// <summary>
        /// Equal to y_fract.
        /// </summary>
        public byte y_fract;

        /// <summary>
        /// Equal to y_dir.
        /// </summary>
        public byte y_dir;

        /// <summary>
        /// Equal to z_value.
        /// </summary>
        public byte z_val;

        /// <summary>
        /// Equal to z_fract.
        /// </summary>
        public byte z_fract;

        /// <summary>
        /// Equal to z_dir.
        /// </summary>
        public byte z_dir;

        /// <summary>
        /// Reserved.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
        public string reserv;

        #endregion Fields
    }
}
