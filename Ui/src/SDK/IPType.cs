namespace Ui.SDK
{
    #region Using Directive


    #endregion

    /// <summary>
    /// Represents the connection type, DHCP or fixed IP address.
    /// </summary>
    public enum IPType
    {
        #region Enumeration

        /// <summary>
        /// This value is indicated the exception happened.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Dynamic connection. Obtain IP address within network field. RED DVR supports DHCP protocol.
        /// </summary>
        DHCP,

        /// <summary>
        /// Static connection. RED DVR supports fixed IP address.
        /// </summary>
        Fixed

        #endregion
    }
}
