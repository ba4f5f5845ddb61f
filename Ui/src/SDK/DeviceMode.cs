namespace Ui.SDK
{
    #region Using Directive


    #endregion Using Directive

    /// <summary>
    /// Represent supported protocol by the vendor.
    /// </summary>
    public enum DeviceMode
    {
        #region Enumeration

        /// <summary>
        /// Unknow mode.
        /// </summary>
        UnKnown = 0x00,

        /// <summary>
        /// The mode is Nevio protocol..
        /// </summary>
        Nevio = 0x01,

        /// <summary>
        /// The mode is PSIA protocol.
        /// </summary>
        PSIA = 0x02,

        /// <summary>
        /// The mode is Nevio and PSIA protocol.
        /// </summary>
        Nevio_PSIA = 0x03,

        /// <summary>
        /// The mode is ONVIF protocol.
        /// </summary>
        ONVIF = 0x04,

        /// <summary>
        /// The mode is Nevio and ONVIF protocol.
        /// </summary>
        Nevio_ONVIF = 0x05,

        /// <summary>
        /// The mode is PSIA and ONVIF protocol.
        /// </summary>
        PSIA_ONVIF = 0x06,

        /// <summary>
        /// The mode is Nevio, PSIA and ONVIF protocol.
        /// </summary>
        Nevio_PSIA_ONVIF = 0x07

        #endregion Enumeration
    }
}
