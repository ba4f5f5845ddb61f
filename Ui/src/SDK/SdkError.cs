namespace Ui.SDK
{
    /// <summary>
    /// Negative results of SdkShell.dll calls that the shell tells apart, in the library's
    /// 0x80EF.... range (see the open-source codes MainWindow reports).
    /// </summary>
    internal enum SdkError : int
    {
        #region Enumeration

        /// <summary>
        /// The source handle was not set up, so there is nothing to release.
        /// </summary>
        ERROR_NOT_INITIALIZED = unchecked((int)0x80EF0001),

        /// <summary>
        /// The diskmap has not changed since the last search of the handle.
        /// </summary>
        ERROR_SDK_DISKMAP_NO_CHANGED = unchecked((int)0x80EF0201)

        #endregion Enumeration
    }
}
