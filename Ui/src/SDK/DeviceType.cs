namespace Ui.SDK
{
    #region Using Directive


    #endregion 

    /// <summary>
    /// Represents the type of the supported device.
    /// </summary>
    public enum DeviceType : uint
    {
        #region Enumeration

        /// <summary>
        /// The device type : Remote P2 DVR.
        /// </summary>
        DEVICE_DVR = 1,

        /// <summary>
        /// The deveice type : HDD.
        /// </summary>
        DEVICE_HDD = 2,

        /// <summary>
        /// The device type : Record file.
        /// </summary>
        DEVICE_FILE = 3,

        /// <summary>
        /// Multi record file
        /// </summary>
        DEVICE_MULTI_FILE = DEVICE_FILE + 1

        #endregion Enumeration
    }
}
