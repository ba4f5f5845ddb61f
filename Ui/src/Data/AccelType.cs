namespace Ui.Data
{
    #region Using Directive


    #endregion

    /// <summary>
    /// Represents the type of the specific 3-axis graph.
    /// </summary>
    public enum AccelType
    {
        /// <summary>
        /// The x-axis graph.
        /// </summary>
        X,

        /// <summary>
        /// The y-axis graph.
        /// </summary>
        Y,

        /// <summary>
        /// The z-axis graph.
        /// </summary>
        Z,
    }
}
