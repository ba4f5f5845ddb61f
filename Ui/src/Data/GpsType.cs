namespace Ui.Data
{
    #region Using Directive


    #endregion
    
    /// <summary>
    /// Represents the data type of GPS.
    /// </summary>
    public enum GpsType
    {
        /// <summary>
        /// Longitude.
        /// </summary>
        Lon,
        
        /// <summary>
        /// latitude.
        /// </summary>
        Lat
    }
}
