namespace Ui.SDK
{
    #region Using Directive


    #endregion

    /// <summary>
    /// Represents the connect param option.
    /// </summary>
    public struct CONNECT_PARAM_T
    {
        #region Fields

        /// <summary>
        /// Equal to DVS_SetOption.dwModal
        /// </summary>
        public ModalType dwModal;

        /// <summary>
        /// Equal to DVS_SetOption.ptr
        /// </summary>
        public DEVICE device;

        #endregion Fields
    }
}
