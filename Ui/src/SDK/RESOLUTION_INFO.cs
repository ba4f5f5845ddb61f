namespace Ui.SDK
{
    #region Using Directive

    using System.Runtime.InteropServices;

    #endregion

    /// <summary>
    /// Represents the resolution of one channel, reported by the resolution status callback.
    /// It is a class, because the callback fills an existing instance with
    /// Marshal.PtrToStructure(IntPtr, object).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class RESOLUTION_INFO
    {
        #region Fields

        /// <summary>
        /// 0-based channel index.
        /// </summary>
        public uint uCh;

        /// <summary>
        /// Resolution of the channel, a DvrChannelResolution value (see Share.GetResolutionText).
        /// </summary>
        public uint uResolution;

        #endregion Fields
    }
}
