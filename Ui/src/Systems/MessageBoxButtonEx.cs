/*
 * Lists message box button sets, each pinned to an explicit integer value from 0 to 5.
 */
namespace Ui.Systems
{
    public enum MessageBoxButtonEx
    {
        OK = 0,
        OKCancel = 1,
        AbortRetryIgnore = 2,
        YesNoCancel = 3,
        YesNo = 4,
        RetryCancel = 5,
    }
}
