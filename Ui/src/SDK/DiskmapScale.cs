namespace Ui.SDK
{
    #region Using Directive


    #endregion

    /// <summary>
    /// Represents the scale of the disk map.
    /// </summary>
    public enum DiskmapScale : uint
    {
        #region Enumeration

        /// <summary>
        /// Ordered from coarsest to finest, so a higher value means a finer scale.
        /// </summary>
        YEAR = 0,
        MONTH = 1,
        DAY = 2,
        HOUR = 3

        #endregion Enumeration
    }
}
