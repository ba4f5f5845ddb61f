namespace Ui.Systems
{
    /// <summary>
    /// The button a MessageBoxEx was closed with. The values are the Win32 dialog box command
    /// IDs (IDOK 1 … IDNO 7); None means no button was chosen yet.
    /// </summary>
    public enum MessageBoxResultEx
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Abort = 3,
        Retry = 4,
        Ignore = 5,
        Yes = 6,
        No = 7,
    }
}
