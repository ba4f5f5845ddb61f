namespace Ui.SDK
{
    #region Using Directive


    #endregion Using Directive

    /// <summary>
    /// Represents HDD detecting status.
    /// </summary>
    public enum HddDetectType
    {
        /// <summary>
        /// Nothing for HDD detecting.
        /// </summary>
        NONE = 0x0,

        /// <summary>
        /// The HDD of DVR is arrival.
        /// </summary>
        ARRIVAL = 0x00000001,

        /// <summary>
        /// The HDD of DVR is removed.
        /// </summary>
        REMOVE = 0x00000002
    }
}
