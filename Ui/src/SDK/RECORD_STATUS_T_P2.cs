namespace Ui.SDK
{
    /// <summary>
    /// What a diskmap period holds (DISKMAP_T_P2.uiRecordStatus). Zero means no recording, so
    /// every value here marks a period with video: plain recording, event or motion recording,
    /// or a period the recorder filled in whole.
    /// </summary>
    public enum RECORD_STATUS_T_P2 : uint
    {
        #region Enumeration

        RECORD_STATUS_PADDING_SPACE = 1,

        RECORD_STATUS_EVENT = 2,

        RECORD_STATUS_MOTION = 3,

        RECORD_STATUS_FILLER = 4

        #endregion Enumeration
    }
}
