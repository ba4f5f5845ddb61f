namespace Ui.Data
{
    #region Using Directive


    #endregion

    /// <summary>
    /// Represent the type of temperature.
    /// </summary>
    public enum TemperatureType
    {
        /// <summary>
        /// The temperature of system.
        /// </summary>
        System,

        /// <summary>
        /// The temperature of HDD.
        /// </summary>
        HDD
    }
}
