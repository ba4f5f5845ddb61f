namespace Ui.SDK
{
    #region Using Directive


    #endregion

    /// <summary>
    /// Represents the media type tha the SDK supported.
    /// </summary>
    public enum MediaType : uint
    {
        #region Enumeration

        /// <summary>
        /// The engine type device.
        /// </summary>
        MEDIA_EDR = 0x00000001,

        /// <summary>
        /// The P2 type device.
        /// </summary>
        MEDIA_P2 = 0x00000002,

        /// <summary>
        /// The luke type device.
        /// </summary>
        MEDIA_LUKE = 0x00000004,

        /// <summary>
        /// The media type : AVI media file.
        /// </summary>
        MEDIA_AVI = 0x00000100,

        /// <summary>
        /// The media type : XML media file.
        /// </summary>
        MEDIA_XML = 0x00000110,

        /// <summary>
        /// The media type : MP4 media file.
        /// </summary>
        MEDIA_MP4 = 0x00000200

        #endregion Enumeration
    }
}
