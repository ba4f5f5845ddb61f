namespace Ui.Data
{
    #region Using Directive


    #endregion

    /// <summary>
    /// Represents the type for drawing the specific graph.
    /// </summary>
    public enum GraphType
    {
        /// <summary>
        /// The graph for drawing input event.
        /// </summary>
        Inputs,

        /// <summary>
        /// The graph for drawing acceleration value.
        /// </summary>
        Accel = 1,

        /// <summary>
        /// The graph for drawing vehicle speed.
        /// </summary>
        Speed = 2,

        /// <summary>
        /// The graph for drawing power.
        /// </summary>
        SysVolt = 3,

        /// <summary>
        /// The graph for drawing temperature.
        /// </summary>
        Temperature = 4
    }
}
