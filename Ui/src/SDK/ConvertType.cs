namespace Ui.SDK
{
    #region Using Directive


    #endregion 

    /// <summary>
    /// Represents the type of converted media.
    /// </summary>
    public enum ConvertType
    {
        #region Enumeration

        /// <summary>
        /// The media type : .avi
        /// </summary>
        AVI = 0,

        /// <summary>
        /// The media type : .mp4
        /// </summary>
        MP4 = 1,

        /// <summary>
        /// The media type : .xml
        /// </summary>
        XML = 2

        #endregion Enumeration
    }
}
