namespace Ui.SDK
{
    #region Using Directive

    using System.Runtime.InteropServices;

    #endregion

    /// <summary>
    /// Represent a Common device union.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct DEVICE
    {
        #region Fields

        /// <summary>
        /// Represent a device addres, conencting address and its coping information.
        /// </summary>
        [FieldOffset(0)]
        public P2 p2;

        #endregion Fields
    }
}
