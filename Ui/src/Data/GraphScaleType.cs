namespace Ui.Data
{
    #region Using Directive


    #endregion

    /// <summary>
    /// Represents the graph scale type.
    /// </summary>
    public enum GraphScaleType : uint
    {
        /// <summary>
        /// 2 minutes (2 min)
        /// </summary>
        MIN_2 = 2,

        /// <summary>
        /// 6 minutes (6 min)
        /// </summary>
        MIN_6 = 6,

        /// <summary>
        /// 20 minutes (20 min)
        /// </summary>
        MIN_20 = 20,

        /// <summary>
        /// 60 minutes (60 min)
        /// </summary>
        MIN_60 = 60
    }
}
